using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This component will change the given anchors given with a time delay
/// </summary>
public class HelperSwitchAnchors : MonoBehaviour
{
    [Tooltip("provide some optional description for inspector about usage of component - for debugging")]
    [TextArea]
    [SerializeField]
    string description;
    public SortingComponent sortingComponentToUpdate;

    [System.Serializable]
    public class PlaceSetup
    {
        public Transform place;
        public float delay = 1.0f;
    }

    public PlaceAnchor anchorToListenTo;

    public PlaceSetup[] places;


    /// <summary>
    /// Removing first keeps this handler from being registered twice.
    /// </summary>
    void Start()
    {
        anchorToListenTo.OnObjectAnchored.RemoveListener(OnAchored);
        anchorToListenTo.OnObjectAnchored.AddListener(OnAchored);
    }

    private void OnAchored()
    {
        // Started by name so it can be stopped by that name; each anchoring starts another run.
        StartCoroutine("PlaceCoroutine");
    }

    IEnumerator PlaceCoroutine()
    {
        // The anchored object is taken as the anchor's last child, the one SetAnchored has just
        // parented; with no child GetChild throws. Each run keeps its own object, so a later
        // anchoring does not take over an earlier run.
        Transform transformToMove = anchorToListenTo.transform.GetChild(anchorToListenTo.transform.childCount - 1);

        for (int i = 0; i < places.Length; i++)
        {
            // Delays add up: delays of 1 and 2 move the object 1 and 3 seconds after anchoring.
            yield return new WaitForSeconds(places[i].delay);

            // Moves are skipped if the object was destroyed in the meantime.
            if (transformToMove != null)
            {
                transformToMove.parent = places[i].place;
                sortingComponentToUpdate.SetDirty();
            }
        }
    }
}
