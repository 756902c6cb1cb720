using UnityEngine;
using UnityEngine.Events;

public class PlaceAnchor : MonoBehaviour
{
    public SortingComponent sortingComponent;
    public string achorGroupName;
    public int anchorID;
    public UnityEvent OnObjectAnchored;


    void Awake()
    {
        // Makes sure listeners can be added even if the event was never assigned.
        if (OnObjectAnchored == null) OnObjectAnchored = new UnityEvent();
    }


    /// <summary>
    /// Will place this object on the anchor. And use this anchor as 'parent' game object
    /// </summary>
    /// <param name="gameObjectToAnchor"></param>
    /// <param name="useAsParent"></param>
    public void SetAnchored(GameObject gameObjectToAnchor, bool useAsParent = true)
    {
        // Position is set before parenting, and SetParent keeps world position, so the object
        // stays on the anchor.
        gameObjectToAnchor.transform.position = this.transform.position;

        if (useAsParent)
        {
            gameObjectToAnchor.transform.SetParent(this.transform);
        }

        // Listeners run only after the move and the sorting refresh.
        UpdateSortingComponent();

        if (OnObjectAnchored != null) OnObjectAnchored.Invoke();
    }

    public void UpdateSortingComponent()
    {
        if (sortingComponent != null)
        {
            sortingComponent.SetDirty();
        }
    }
}
