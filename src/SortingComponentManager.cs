/*
 * While this object's Level is the active level, drops destroyed entries from SortingComponents
 * each frame and gives each remaining one an OffsetByManager in order of descending PivotY.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class SortingComponentManager : MonoBehaviour
{

    public List<SortingComponent> SortingComponents = new List<SortingComponent>();

    public List<SortingComponent> Sorted = new List<SortingComponent>();

    

    

    void Awake()
    {
        SortingComponents.Clear();
        Sorted.Clear();
    }

    bool IsActive
    {
        get
        {
            Level level = GetComponent<Level>();
            if (GameManager.Instance != null && GameManager.Instance.LevelManger.ActiveLevel == level)
                return true;
            else
                return false;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (IsActive)
        {
            Sorted.Clear();
            List<SortingComponent> actualSortingComponents = new List<SortingComponent>();
            foreach (var item in SortingComponents)
            {
                // Unity's null check also drops components that have been destroyed.
                if (item != null)
                {
                    actualSortingComponents.Add(item);
                }
            }

            SortingComponents.Clear();

            foreach (var item in actualSortingComponents)
            {
                SortingComponents.Add(item);

            }


            Sorted = SortingComponents.OrderByDescending(x => x.PivotY).ToList();

            int offset = 0;
            foreach (var item in Sorted)
            {
                // Offsets start at 100 and step by 1 plus the previous item's MaxOffsetForManager.
                // With max offsets 2, 0, 0 the items get 100, 103 and 104.
                item.OffsetByManager = offset + 100;
                offset += 1 + item.MaxOffsetForManager;
            }
        }
    }
}
