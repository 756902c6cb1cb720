using UnityEngine;

//dedicated to testing and developing
[ExecuteInEditMode]
public class OverrideSorting : MonoBehaviour
{
    public int AddSorting = 0;

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    public SpriteRenderer SpriteRenderer
    {
        get
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            return spriteRenderer;
        }

        set
        {
            spriteRenderer = value;
        }
    }

    [SerializeField]
    private string layerName;
    public string LayerName
    {
        get
        {
            return layerName;
        }

        set
        {
            layerName = value;
        }
    }

    [SerializeField]
    private int setSorting;
    public int SetSorting
    {
        get
        {
            return setSorting;
        }

        set
        {
            setSorting = value;
        }
    }

    [SerializeField]
    public bool OverrideSortingComponent = false;

    /// <summary>
    /// Runs in edit mode too, so the layer is applied in the editor each frame.
    /// </summary>
    private void Update()
    {
        UpdateLayerName();
        UpdateSorting();

    }

    void UpdateLayerName()
    {
        // An empty layer name leaves the renderer's layer alone.
        if (layerName != string.Empty && SpriteRenderer != null && SpriteRenderer.sortingLayerName != this.layerName)
        {
            SpriteRenderer.sortingLayerName = this.layerName;
        }
    }

    void UpdateSorting()
    {
        if (OverrideSortingComponent)

        {
            var sorting = GetComponent<SortingComponent>();
            if (sorting != null)
            {
                // Only the layer name is pushed to the sorting component; order and the dirty flag
                // are left untouched.
                sorting.SortingLayerName = LayerName;

                // not set dirty because this has been probably called by sorting layerwatcher anyway right here so it might be to much of a performance issue
                // also messing with the sortingOrder would be bad because of the unity inspector
            }
        }
    }
}
