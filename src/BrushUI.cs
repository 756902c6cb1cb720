/*
 * Content-bar slot for a brush whose colour comes from Color.Colors. When a Wallpaper exists,
 * Awake picks a start colour that differs from the wall's current colour. It also subscribes
 * NextColor to Color.NewColor, so a Brush can advance the slot after painting. Clicks cycle the
 * colour, and the dragged icon copy is set to the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

public class BrushUI : ItemUIChild, IPointerClickHandler, IDraggable
{
    [System.Serializable]
    public class ItemBrushColor : IContext
    {
        public Color ActiveColor;
        public List<Color> Colors = new List<Color>();
        public Action NewColor;
    }

    public Image BrushTop;
    public ItemBrushColor Color;
    private int activeIndex;
    public override IContext Get()
    {
        return Color;
    }

    private void Awake()
    {
        Wallpaper wallPaper = FindObjectOfType<Wallpaper>();
        if (wallPaper != null)
        {
            // Index 1 needs at least two entries in Colors.
            activeIndex = 1;
            if (Color.Colors != null && Color.Colors.Count <= 0)
            {
                Debug.LogWarning("no colors prepared for brush ui " + gameObject.name + " , please fix inspector setup");
            }
            else
            {
                List<int> possibleindex = new List<int>();
                for (int i = 0; i < Color.Colors.Count; i++)
                {
                    if (Color.Colors[i] != wallPaper.Wall.color)
                    {
                        possibleindex.Add(i);
                    }
                }
                // Every colour differs from the wall, so the wall's own colour cannot be found in
                // the list.
                if (possibleindex.Count == Color.Colors.Count)
                {
                    Debug.LogWarning("no color in brush ui matches current wall color, please fix wall color or brush color setup, so start color can be detected");
                }

                // Picks a start colour different from the current wall, e.g. colours A,B,C with
                // wall B gives A or C; when every colour is the wall's, the first.
                activeIndex = possibleindex.Count > 0 ? possibleindex[Random.Range(0, possibleindex.Count)] : 0;
            }
        }
        else
        {
            // Without a wallpaper the start colour is fixed at index 1, which again needs two or
            // more colours.
            activeIndex = 1;
        }
        SetColor(activeIndex);
        Color.NewColor += NextColor;
    }

    private void Start()
    {

    }

    private void NextColor()
    {
        Debug.Log("NextColor");
        activeIndex++;
        // Wraps to 0 after the last colour, e.g. four colours go 3 and then 0.
        if (activeIndex >= Color.Colors.Count)
        {
            activeIndex = 0;
        }
        this.SetColor(activeIndex);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        NextColor();
    }

    public void SetColor(int index)
    {
        Debug.Log("SetColor  to index: " + index);

        Color.ActiveColor = Color.Colors[index];
        this.BrushTop.color = Color.ActiveColor;
    }

    public GameObject CreateDraggable(ItemConfig config)
    {
        GameObject draggable = Instantiate(config.PrefabIcon, transform);
        // Gives the icon copy the slot's index so the dragged brush shows the same colour.
        draggable.GetComponentInChildren<BrushUI>().SetColor(activeIndex);
        return draggable;
    }
}
