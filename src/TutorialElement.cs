using UnityEngine;

/// <summary>
/// Marks an object in a level as the one that completes a tutorial step when it is used.
/// </summary>
public class TutorialElement : MonoBehaviour
{
    public TutorialConfig.TutorialType Type;

    /// <summary>
    /// Tells the tutorial manager of the object's level (or of the active level) that the step is
    /// done.
    /// </summary>
    public void ElementIsUsed()
    {
        TutorialManager manager = GetComponentInParent<TutorialManager>();
        if (manager == null && Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.LevelManger.ActiveLevel != null)
        {
            manager = Singleton<GameManager>.Instance.LevelManger.ActiveLevel.GetComponent<TutorialManager>();
        }

        if (manager == null)
        {
            Debug.LogWarning("no tutorial manager for " + gameObject.name + " , can't save tutorial used");
            return;
        }

        manager.UseTutorialElement(Type, true);
    }
}
