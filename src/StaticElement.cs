/// <summary>
/// A fixed piece of a room (a seat, a piece of furniture): it takes taps and the elements dropped
/// on it, and is never dragged itself.
/// </summary>
public class StaticElement : Element
{
}
