/*
 * Applies one entry of Values to a component of type T through the subclass's Set. Setting Index
 * applies it at once and passes the same index to every linked SetS in Additional, which Start
 * fills from AdditionalGO. Update reapplies while index differs from lastIndex, and with Random
 * on, Start picks a random entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;

/// <summary>
/// Update also runs in the editor, so editing index in the inspector applies the value outside play
/// mode.
/// </summary>
[ExecuteInEditMode]
public abstract class SetS<T, U> : MonoBehaviour where T : Component
{
    public bool Random;
    public int lastIndex;

    [SerializeField]
    private int index;

    [SerializeField]
    private T component;

    public List<U> Values = new List<U>();
    
    public List<SetS<T, U>> Additional = new List<SetS<T, U>>();
    public List<GameObject> AdditionalGO = new List<GameObject>();
   
    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            SetInternal(index);
        }
    }
    public T Component
    {
        get
        {
            // The first call looks up the T on this object and caches it.
            if (component == null) {
                component = GetComponent<T>();
            }
            return component;
        }
        set => component = value;
    }
    public abstract void Set(int index);

    void Update()
    {
        // lastIndex is written only by GetRandom, so after Index is set another way this reapplies
        // on every frame.
        if (index != lastIndex)
        {
            SetInternal(index);
        }
    }

    void Start ()
    {
        try {
            foreach (var go in AdditionalGO) {
                if (go.GetComponent<SetS<T, U>>() != null) {
                    // A linked SetS with no values of its own is given this same list, not a copy.
                    if (go.GetComponent<SetS<T, U>>().Values.Count == 0) {
                        go.GetComponent<SetS<T, U>>().Values = Values;
                    }
                    Additional.Add(go.GetComponent<SetS<T, U>>());
                }
            }
        } catch (System.ArgumentOutOfRangeException e) {
            Debug.Log("e " + e.Data + " " + e.StackTrace + " " + e.Message + " value: " + e.ActualValue);
        }
        if (Random) {
            Index = GetRandom();
        }
    }

    public void SetRandom()
    {
        try {
            Index = GetRandom();
        } catch (System.ArgumentOutOfRangeException e) {
            Debug.Log("e " + e.Data + " " + e.StackTrace + " " + e.Message + " value: " + e.ActualValue);
        }
    }

    int GetRandom()
    {
        // An empty list yields -1, so Set then hits an ArgumentOutOfRangeException, which the
        // subclasses log.
        if (Values.Count == 0) return -1;
        int r = -1;
        do
        {
            try {
                r = UnityEngine.Random.Range(0, Values.Count);
            } catch (System.ArgumentOutOfRangeException e) {
                Debug.Log("e " + e.Data + " " + e.StackTrace + " " + e.Message + " value: " + e.ActualValue);
            }
        } while (r == Index && Values.Count > 1);
        lastIndex = r;
        return r;
    }

    protected void SetInternal(int index)
    {
        if (Additional.Count > 0)
        {
            foreach (var setS in Additional)
            {
                // Each linked SetS goes through its own Index setter, so it also forwards to its
                // own Additional list before applying.
                setS.Index = index;
            }
        }
        Set(index);
    }
}
