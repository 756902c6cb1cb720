using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game's touch dispatcher for the objects in the levels (touches on the UI go to the
/// EventSystem). It reads the single finger every frame, finds the topmost Element under it and
/// sends that element OnPointerDown, then OnDrag while the finger moves, and on release
/// OnPointerUp and either OnClick (a tap) or OnDragEnd. A PlaceableElement that was dragged is
/// dropped on the element under the finger (OnDrop) before its OnPointerUp. A vertical swipe that
/// starts on no element raises OnSwipe.
/// </summary>
public class InputHandler : Singleton<InputHandler>
{
    [Tooltip("distance in pixels the finger must move before a touch counts as a drag and not a tap")]
    [SerializeField]
    private float dragThreshold = 10f;

    [Tooltip("vertical distance, as part of the screen height, of a swipe")]
    [SerializeField]
    private float swipeThreshold = 0.15f;

    /// <summary>
    /// Raised for a vertical swipe on empty space; true when the finger moved up.
    /// </summary>
    public event Action<bool> OnSwipe;

    private IInputHandle selectedObject;
    private bool isPressed;
    private bool isDragging;
    private bool pressedOnElement;
    private Vector2 pressScreenPosition;
    private Vector2 lastWorldPosition;

    /// <summary>
    /// The object that holds the touch; setting it to null lets the touch go without telling it.
    /// </summary>
    public IInputHandle SelectedObject
    {
        get
        {
            return selectedObject;
        }
        set
        {
            selectedObject = value;
            isDragging = false;
        }
    }

    /// <summary>
    /// Hands the touch that is down to target, e.g. the item just created from the content bar:
    /// it is pressed at position (a world point) and dragged with the finger from now on.
    /// </summary>
    public void RaisePointerDown(IInputHandle target, Vector2 position)
    {
        selectedObject = target;
        isPressed = true;
        isDragging = true;
        pressedOnElement = true;
        pressScreenPosition = Input.mousePosition;
        lastWorldPosition = position;

        if (target != null)
        {
            target.OnPointerDown(position);
            if (selectedObject == target)
            {
                target.OnDrag(position);
            }
        }
    }

    private void Update()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }

        Vector2 screenPosition = Input.mousePosition;
        Vector2 worldPosition = camera.ScreenToWorldPoint(screenPosition);

        if (IsHeldObjectGone())
        {
            selectedObject = null;
        }

        if (Input.GetMouseButtonDown(0) && !isPressed)
        {
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            PointerDown(screenPosition, worldPosition);
        }
        else if (Input.GetMouseButton(0) && isPressed)
        {
            PointerMove(screenPosition, worldPosition);
        }
        else if (!Input.GetMouseButton(0) && isPressed)
        {
            PointerUp(screenPosition);
        }
    }

    private void PointerDown(Vector2 screenPosition, Vector2 worldPosition)
    {
        isPressed = true;
        isDragging = false;
        pressScreenPosition = screenPosition;
        lastWorldPosition = worldPosition;

        Element element = FindElementAt(worldPosition, null);
        selectedObject = element;
        pressedOnElement = element != null;
        if (element != null)
        {
            // The element may hand the touch on (RaisePointerDown) while it handles the press.
            element.OnPointerDown(worldPosition);
        }
    }

    private void PointerMove(Vector2 screenPosition, Vector2 worldPosition)
    {
        if (selectedObject == null)
        {
            return;
        }

        bool moved = worldPosition != lastWorldPosition;
        lastWorldPosition = worldPosition;

        if (!isDragging && Vector2.Distance(screenPosition, pressScreenPosition) > dragThreshold)
        {
            isDragging = true;
            selectedObject.OnDrag(worldPosition);
        }
        else if (isDragging && moved)
        {
            selectedObject.OnDrag(worldPosition);
        }
    }

    /// <summary>
    /// The held object is let go where the finger was last seen down.
    /// </summary>
    private void PointerUp(Vector2 screenPosition)
    {
        Vector2 worldPosition = lastWorldPosition;
        IInputHandle handle = selectedObject;
        bool wasDragging = isDragging;
        isPressed = false;
        isDragging = false;
        selectedObject = null;

        if (handle == null)
        {
            if (pressedOnElement)
            {
                return;
            }
            Vector2 move = screenPosition - pressScreenPosition;
            if (Mathf.Abs(move.y) > swipeThreshold * Screen.height && Mathf.Abs(move.y) > Mathf.Abs(move.x) && OnSwipe != null)
            {
                OnSwipe(move.y > 0f);
            }
            return;
        }

        if (wasDragging)
        {
            handle.OnDragEnd(worldPosition);

            PlaceableElement dragged = handle as PlaceableElement;
            if (dragged != null && dragged.IsDragging)
            {
                Element target = FindElementAt(worldPosition, dragged);
                if (target != null)
                {
                    target.OnDrop(dragged);
                }
            }

            handle.OnPointerUp(worldPosition);
        }
        else
        {
            handle.OnPointerUp(worldPosition);
            handle.OnClick(worldPosition);
        }
    }

    /// <summary>
    /// The topmost element under the point that takes input, by sorting layer and order of its
    /// sprite (an element without a sprite of its own, like a touch zone, counts with the sprite
    /// above it); at equal order a child before its parent, else the one nearest the camera. The
    /// element exclude and its children are passed over.
    /// </summary>
    private Element FindElementAt(Vector2 worldPosition, Element exclude)
    {
        Element best = null;
        int bestLayer = 0;
        int bestOrder = 0;

        foreach (Collider2D hit in Physics2D.OverlapPointAll(worldPosition))
        {
            Element element = ElementOf(hit.transform);
            if (element == null)
            {
                continue;
            }
            if (exclude != null && (element == exclude || element.transform.IsChildOf(exclude.transform)))
            {
                continue;
            }

            SpriteRenderer renderer = RendererOf(hit, element);
            int layer = renderer != null ? SortingLayer.GetLayerValueFromName(renderer.sortingLayerName) : int.MinValue;
            int order = renderer != null ? renderer.sortingOrder : int.MinValue;

            bool drawnOver = layer > bestLayer || (layer == bestLayer && order > bestOrder);
            bool childOfBest = best != null && layer == bestLayer && order == bestOrder && element != best && element.transform.IsChildOf(best.transform);
            if (best == null || drawnOver || childOfBest)
            {
                best = element;
                bestLayer = layer;
                bestOrder = order;
            }
        }

        return best;
    }

    /// <summary>
    /// The element a collider belongs to: on its own object, else on the nearest parent that has
    /// elements. Of several elements on one object the first that takes input wins, a specific
    /// element before a plain Interaction (which it can forward to).
    /// </summary>
    private static Element ElementOf(Transform colliderTransform)
    {
        for (Transform current = colliderTransform; current != null; current = current.parent)
        {
            Element[] elements = current.GetComponents<Element>();
            if (elements.Length == 0)
            {
                continue;
            }

            Element interaction = null;
            foreach (Element element in elements)
            {
                if (!element.isActiveAndEnabled || element.DisableInput)
                {
                    continue;
                }
                if (!(element is Interaction))
                {
                    return element;
                }
                if (interaction == null)
                {
                    interaction = element;
                }
            }
            return interaction;
        }
        return null;
    }

    private static SpriteRenderer RendererOf(Collider2D hit, Element element)
    {
        SpriteRenderer renderer = hit.GetComponent<SpriteRenderer>();
        if (renderer == null)
        {
            renderer = element.Sprite;
        }
        if (renderer == null)
        {
            renderer = element.GetComponentInParent<SpriteRenderer>();
        }
        if (renderer == null)
        {
            renderer = element.GetComponentInChildren<SpriteRenderer>();
        }
        return renderer;
    }

    /// <summary>
    /// True when the held object has been destroyed meanwhile (e.g. scissors that were used up).
    /// </summary>
    private bool IsHeldObjectGone()
    {
        UnityEngine.Object heldObject = selectedObject as UnityEngine.Object;
        return selectedObject != null && heldObject == null;
    }
}
