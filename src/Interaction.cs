using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A tap and drop zone whose reactions are wired in the inspector: Click on a tap, Drop with the
/// element let go on it. A disabled zone takes no drops.
/// </summary>
public class Interaction : Element
{
    public UnityEvent Click = new UnityEvent();

    public UnityEvent<Element> Drop = new UnityEvent<Element>();

    public override void OnClick(Vector2 position)
    {
        base.OnClick(position);
        Click.Invoke();
    }

    public override void OnDrop(Element element)
    {
        base.OnDrop(element);
        if (enabled)
        {
            Drop.Invoke(element);
        }
    }

    /// <summary>
    /// Acts as if the zone were tapped.
    /// </summary>
    public void FakeClick()
    {
        OnClick(transform.position);
    }
}
