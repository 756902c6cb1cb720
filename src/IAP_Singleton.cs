using UnityEngine;

public class IAP_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    const string ParentGrouptName = "Manager";

    /// <summary>
    /// one or more common objects could store the created game scripts object
    /// </summary>
    static T _instance;
    static bool _destroyed = false;

    /// <summary>
    /// look if the instance exits already, if creates the an new managed instance and parent object, if no instance exists
    /// </summary>
    /// <returns>instance of gScript for use in app</returns>
    public static T Instance()
    {
        // The flag is static per T. After an instance is destroyed, Instance() returns null until
        // the Awake of a new instance clears it.
        if (_destroyed)
        {
            return null;
        }

        if (_instance != null)
        {
            return _instance;
        }

        // An instance already in a scene is used before a new one is created.
        _instance = (T)FindObjectOfType(typeof(T));
        if (_instance != null)
        {
            return _instance;
        }


        GameObject parent = GameObject.Find(ParentGrouptName);
        if (!parent)
        {
            parent = new GameObject(ParentGrouptName);

            // Only the parent survives scene loads, and only in play mode; the instance object
            // lives under it.
            if (Application.isPlaying)
            {
                DontDestroyOnLoad(parent); //do not have to be destroyed during game
            }
        }

        GameObject go = new GameObject();
        go.transform.parent = parent.transform;
        go.name = typeof(T).ToString();
        _instance = go.AddComponent<T>();

        var castedScript = _instance as IAP_Singleton<T>;
        if (castedScript != null)
        {
            // OnCreate runs only for instances created here, never for one found in a scene. It
            // runs after AddComponent, so after Awake.
            castedScript.OnCreate();
        }

        return _instance;
    }

    public virtual void OnCreate()
    {

    }

    public virtual void Awake()
    {

        _destroyed = false;
    }

    public virtual void OnDestroy()
    {

        _destroyed = true;
    }

}
