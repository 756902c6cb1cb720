/*
 * Every frame, in edit mode too, copies one serialized alpha onto every SpriteRenderer on this
 * object and its children, keeping each renderer's RGB unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ControlAlpha : MonoBehaviour
{
    [SerializeField]
    private float alpha = 0;

    public float Alpha
    {
        get { return alpha; }
        set { alpha = value; }
    }

    void Update()
    {
        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }
    }
}
