/*
 * Repeatedly marks sorting dirty, every pivotUpdateFrequency seconds, from Start onward. It
 * targets either the PivotPoint on the same object or the assigned SortingComponent. The coroutine
 * loops until it is stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This component updates the sortingcomponent - if exsits
/// </summary>
public class UpdateSortComponent : MonoBehaviour
{
    [Tooltip("the sorting component to set dirty and recalculate layers")]
    [SerializeField]
    SortingComponent sortingComponent;

    [Tooltip("if set, the pivot point on the gameobject will be searched and used to set dirty. Component must exist or update will fail.")]
    [SerializeField]
    bool usePivotPointInstead = false;

    [Tooltip("provide how exact/often layer order is checked")]
    [SerializeField]
    float pivotUpdateFrequency = 0.5f;

    void Start()
    {
        StartCoroutine(UpdatePivotCoroutine());
    }

    IEnumerator UpdatePivotCoroutine()
    {
        // The target is chosen once, at start. A missing PivotPoint logs a warning and ends the
        // coroutine, so no updates happen at all.
        if (usePivotPointInstead == true)
        {
            //we don't know where it is , so we need to search for it
            var pivotPoint = GetComponent<PivotPoint>();
            if (pivotPoint == null)
            {
                Debug.LogWarning("object is missing pivotPoint, can't update pivot point " + (this.gameObject == null ? " no gameobject " : " gameObject: " + this.gameObject.name));
                yield break;
            }

            while (true)
            {
                // The wait comes before the first SetDirty, so with 0.5 the first update happens
                // half a second after Start.
                yield return new WaitForSeconds(pivotUpdateFrequency);

                pivotPoint.SetDirty();
            }
        }
        else
        {
            while (true)
            {
                yield return new WaitForSeconds(pivotUpdateFrequency);

                sortingComponent.SetDirty();
            }
        }
    }
}
