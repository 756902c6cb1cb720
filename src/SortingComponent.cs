/*
 * Assigns sorting orders and sorting layer names down a transform hierarchy and registers with the
 * SortingComponentManager on the nearest ancestor Level. Each Update or SetDirty walks the
 * hierarchy depth first. It numbers renderers, particle renderers, canvases and Element components
 * by visit order plus offsets, and records them in SortingChilds. A SortingComponent found below
 * is handled as one block: it receives a SortingOffset, is marked nested and numbers its own
 * subtree. Non-static, non-nested components on the Placeable layer take their offset from
 * OffsetByManager.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SortingComponent : MonoBehaviour
{
    public int OverrideSortingOffset = 0;
    public int OverrideMinSorting = 0;
    public SortingLayerInfo layer;
    public bool IsDirty = false;
    private string SaveLayerName;
    [SerializeField]
    private string sortingLayerName;
    [SerializeField]
    private int sortingOffset = 0;
    public PivotPoint Pivot;
    public int OffsetByManager = 0;
    public int MinSorting = 0;
    public int MaxSorting = 0;
    [SerializeField]
    private float myYPos = float.NaN;
    [SerializeField]
    private bool isNested = false;
    private int layerIndex = 0;
    private SortingComponentManager manager;
    public Level level;
    public List<SortingComponentChild> SortingChilds = new List<SortingComponentChild>();

    public string SortingLayerName 
    {
        get { return sortingLayerName; }
        set
        {
            sortingLayerName = value;
            UpdateSortingLayerName();
        }
    }
    public int SortingOffset 
    {
        get { return sortingOffset; }
        set
        {
            sortingOffset = value;
            UpdateSorting();
        }
    }

    /// <summary>
    /// Width of the range this subtree occupies, as of the last recomputation.
    /// </summary>
    public int MaxOffsetForManager
    {
        get { return MaxSorting - MinSorting; }
    }

    public bool IsNested
    {
        get { return isNested; }
        // Clearing the flag restores the saved layer name and recomputes; setting it only stores
        // the flag.
        set
        {
            isNested = value;

            if (value == false)
            {
                Reset();
            }
        }
    }





    /// <summary>
    /// Found lazily through the ancestor Level and cached once it is non-null. Any exception during
    /// the lookup, such as when no Level is found, yields null, and the lookup is tried again on
    /// the next access.
    /// </summary>
    public SortingComponentManager Manager
    {
        get
        {
            try
            {
                if (manager == null)
                {
                    if (level == null)
                    {
                        level = FindParent();
                    }

                    manager = level.GetComponent<SortingComponentManager>();
                }


                return manager;
            }
            catch
            {
                return null;
            }
        }

    }

    /// <summary>
    /// GetComponentInParent already searches upward; when it finds nothing, the loop climbs until
    /// parent is null, and the exception that follows is caught and turned into null. As a side
    /// effect, it caches the Level's y in myYPos.
    /// </summary>
    private Level FindParent()
    {
        Level level = null;
        var parent = transform;

        try
        {
            while (level == null)
            {
                level = parent.GetComponentInParent<Level>();
                if (level == null)
                {
                    parent = parent.parent;
                }
            }
            myYPos = level.transform.position.y;

            return level;
        }
        catch
        {
            return null;
        }
    }

    void OnEnable()
    {
        AddToManager();
    }

    void OnDisable()
    {
        RemoveFromManager();
    }

    /// <summary>
    /// Registration is tried in OnEnable, Awake and Start; the Contains check keeps a single entry.
    /// SaveLayerName records the starting layer for Reset.
    /// </summary>
    void Awake()
    {
        AddToManager();

        SaveLayerName = SortingLayerName;
        enabled = true;
    }

    private void Start()
    {
        AddToManager();

        SaveLayerName = SortingLayerName;
        enabled = true;

    }

    public void Reset()
    {
        SortingLayerName = SaveLayerName;
        SetDirty();
    }

    public void AddToManager()
    {
        if(Manager == null)
        {
            return;
        }

        // RemoveFromManager uses the same conditions, so nested components and the Background
        // layer are never added or removed.
        if (!IsNested && SortingLayerName != "Background" && !Manager.SortingComponents.Contains(this))
        {
            Manager.SortingComponents.Add(this);
        }
    }

    public void RemoveFromManager()
    {
        if(Manager == null)
        {
            return;
        }

        if (!IsNested && SortingLayerName != "Background" && Manager.SortingComponents.Contains(this))
        {
            Manager.SortingComponents.Remove(this);
        }

    }

    /// <summary>
    /// Recomputes from scratch each frame: it clears the record, restarts the index at 0 and walks
    /// the tree. With all offsets at 0, a root sprite and two leaf child sprites get orders 0, 1
    /// and 2, so MinSorting is 0 and MaxSorting is 2.
    /// </summary>
    void Update()
    {
        SortingChilds.Clear();
        layerIndex = 0;
        AddChild(transform);

        MinSorting = SortingOffset + OverrideMinSorting;
        MaxSorting = layerIndex + SortingOffset + OverrideSortingOffset;

        IsDirty = false;

        UpdateSorting();
    }

    /// <summary>
    /// Same recomputation as Update, followed by pushing the layer name to everything just
    /// recorded, which relies on SortingChilds being current.
    /// </summary>
    public void SetDirty()
    {
        IsDirty = true;
        SortingChilds.Clear();
        layerIndex = 0;
        AddChild(transform);

        MinSorting = SortingOffset + OverrideMinSorting;
        MaxSorting = layerIndex + SortingOffset + OverrideSortingOffset;

        IsDirty = false;

        UpdateSorting();

        UpdateSortingLayerName();
    }

    void AddChild(Transform root)
    {
        // An OverrideSorting here adds AddSorting to this node's order and to each step between
        // its children: with AddSorting 2 on a root at index 0, the root gets 2 and its two leaf
        // children get 3 and 6.
        int extrasorting = 0;

        var sortingOverride = root.GetComponent<OverrideSorting>();
        if (sortingOverride != null)
        {
            extrasorting = sortingOverride.AddSorting;
        }

        // The object carrying this component is walked normally, but any other SortingComponent is
        // a boundary: its subtree is not visited, and layerIndex skips ahead by that component's
        // MaxSorting minus MinSorting from its last computation.
        if ( root.GetComponent<SortingComponent>() != null && root.gameObject != gameObject)
        {
            SortingChilds.Add(new SortingComponentChild(root.GetComponent<SortingComponent>(), layerIndex));
            root.GetComponent<SortingComponent>().SortingOffset = SortingOffset + layerIndex + OverrideSortingOffset + extrasorting;
            root.GetComponent<SortingComponent>().IsNested = true;
            layerIndex += root.GetComponent<SortingComponent>().MaxSorting - root.GetComponent<SortingComponent>().MinSorting;
            return;
        }

        if (root.GetComponent<SpriteRenderer>() != null)
        {
            SortingChilds.Add(new SortingComponentChild(root.GetComponent<SpriteRenderer>(), layerIndex));
            root.GetComponent<SpriteRenderer>().sortingOrder = SortingOffset + layerIndex + OverrideSortingOffset + extrasorting;

        }

        if (root.GetComponent<ParticleSystem>() != null)
        {
            SortingChilds.Add(new SortingComponentChild(root.GetComponent<ParticleSystem>(), layerIndex));
            ParticleSystemRenderer renderer = root.GetComponent<ParticleSystemRenderer>();
            renderer.sortingOrder = SortingOffset + layerIndex + OverrideSortingOffset + extrasorting;
        }

        if (root.GetComponent<Canvas>() != null)
        {
            SortingChilds.Add(new SortingComponentChild(root.GetComponent<Canvas>(), layerIndex));
            Canvas canvas = root.GetComponent<Canvas>();
            canvas.sortingOrder = SortingOffset + layerIndex + OverrideSortingOffset + extrasorting;
        }

        if (root.GetComponent<Element>() != null)
        {
            root.GetComponent<Element>().SortingOrder = SortingOffset + layerIndex + OverrideSortingOffset + extrasorting;
        }

        foreach (Transform child in root)
        {
            layerIndex = layerIndex + 1 + extrasorting;
            AddChild(child);
        }

    }

    /// <summary>
    /// An OverrideSorting on this object wins over the assigned name. Nested components get the
    /// field written directly, bypassing their setter, and then SetDirty, so they rebuild and pass
    /// the name further down.
    /// </summary>
    private void UpdateSortingLayerName()
    {
        if (GetComponent<OverrideSorting>() != null)
        {
            sortingLayerName = GetComponent<OverrideSorting>().LayerName;
        }


        foreach (SortingComponentChild child in SortingChilds)
        {
            if (child.RenderComponent != null)
            {
                child.RenderComponent.sortingLayerName = sortingLayerName;
            }

            if (child.SortingComponent != null)
            {
                child.SortingComponent.sortingLayerName = sortingLayerName;
                child.SortingComponent.SetDirty();
            }

            if (child.ParticleSystem != null)
            {
                child.ParticleSystem.GetComponent<ParticleSystemRenderer>().sortingLayerName = sortingLayerName;
            }

            if (child.Canvas != null)
            {
                child.Canvas.sortingLayerName = sortingLayerName;
            }
        }


    }

    public float MyYPos
    {
        get
        {
            try
            {
                if (float.IsNaN(myYPos))
                {
                    Level level = null;
                    var parent = transform;
                    while (level == null)
                    {
                        level = parent.GetComponentInParent<Level>();

                        if (level == null)
                        {
                            parent = parent.parent;
                        }
                    }
                    myYPos = level.transform.position.y;
                }
                return myYPos;
            }
            catch
            {
                // The 0 is not cached, so the lookup is tried again on the next read.
                return 0;
            }
        }

    }

    void OnDestroy()
    {
        RemoveFromManager();
    }

    /// <summary>
    /// Prefers a component implementing IPivotPoint, such as PivotPoint, then Element's pivot, then
    /// the transform's own y.
    /// </summary>
    public float PivotY
    {
        get
        {
            if (GetComponent<IPivotPoint>() != null)
            {
                return GetComponent<IPivotPoint>().PivotPoint.y;
            }
            else if (GetComponent<Element>() != null)
            {
                return GetComponent<Element>().PivotPoint.y;
            }
            else
            {
                return transform.position.y;
            }

        }

    }

    /// <summary>
    /// Writes the field, not the SortingOffset property, because the setter calls back into this
    /// method; other components keep the offset they were given.
    /// </summary>
    public void UpdateSorting()
    {
        if (!gameObject.isStatic && !IsNested && SortingLayerName == "Placeable")
        {
            sortingOffset = OffsetByManager;
            return;
        }

    }

    public void DestroyGameObject()
    {
        // Unity destroys the object at the end of the current frame, not immediately.
        Destroy(gameObject);
    }
    /// <summary>
    /// Records one visited node and the layerIndex it got; each constructor sets exactly one of the
    /// four references.
    /// </summary>
    [System.Serializable]
    public class SortingComponentChild
    {
        public SpriteRenderer RenderComponent;
        public SortingComponent SortingComponent;
        public ParticleSystem ParticleSystem;
        public Canvas Canvas;
        public int SortingOffset;

        public SortingComponentChild(SpriteRenderer RenderComponent, int SortingOffset)
        {
            this.RenderComponent = RenderComponent;
            this.SortingOffset = SortingOffset;
        }
        public SortingComponentChild(SortingComponent SortingComponent, int SortingOffset)
        {
            this.SortingComponent = SortingComponent;
            this.SortingOffset = SortingOffset;
        }
        public SortingComponentChild(ParticleSystem ParticleSystem, int SortingOffset)
        {
            this.ParticleSystem = ParticleSystem;
            this.SortingOffset = SortingOffset;
        }
        public SortingComponentChild(Canvas WorldCanvas, int SortingOffset)
        {
            Canvas = WorldCanvas;
            this.SortingOffset = SortingOffset;
        }
    }
}
