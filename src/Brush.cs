/*
 * Scene brush that takes its colour from the BrushUI context it is placed with and tints BrushPin
 * with it. Releasing it paints the scene's Wallpaper, plays the colour particle and sound, hides
 * its sprites, advances the slot's colour and removes itself 1.5 seconds later. With no wallpaper
 * it is removed at once.
 */
using UnityEngine;

public class Brush : PLaceableItem, IColorable
{
    public SpriteRenderer BrushPin;
    public ParticleSystem ColorParticle;
    public AudioClip clip;

    private Color ActiveColor;

    public Color GetColor()
    {
        return this.ActiveColor;
    }

    private void OnEnable()
    {


    }

    private BrushUI.ItemBrushColor context;

    public override void AddItemContext(IItemContext context)
    {
        // Keeps the context so Colorize can call its NewColor action later.
        this.context = context.Get() as BrushUI.ItemBrushColor;
        this.ActiveColor = ((BrushUI.ItemBrushColor)context.Get()).ActiveColor;
        this.BrushPin.color = this.ActiveColor;
        base.AddItemContext(context);
    }

    private void Start()
    {
        Sprite.sortingLayerName = FOREGROUND;
    }

    public override void OnPointerUp(Vector2 position)
    {
        // isColoring stops a second release from painting again during the 1.5 second wait.
        if (!this.isColoring)
        {

            var wallPaper = FindObjectOfType<Wallpaper>();
            if (wallPaper != null)
            {
                wallPaper.Wall.color = GetColor();
                this.Colorize();
            }
            else
            {
                this.DestroyAll();
            }

        }
    }

    private bool isColoring;
    public void Colorize()
    {
        this.isColoring = true;
        {
            var m = ColorParticle.main;
            m.startColor = ActiveColor;
            GetComponent<PlayAudio>().AudioPlay();
            ColorParticle.gameObject.transform.localPosition = Vector3.zero;
            foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>())
            {
                r.enabled = false;
            }
            // Moves the slot on to its next colour through the action BrushUI subscribed.
            context.NewColor();
            this.Invoke("DestroyAll", 1.5f);
            ColorParticle.Play();
        }
    }

    private void DestroyAll()
    {
        // Frees the item's place in the content bar before the objects are destroyed.
        MyUIItem.RemoveItem();
        Destroy(gameObject);
        Destroy(ColorParticle.gameObject);
    }
}
