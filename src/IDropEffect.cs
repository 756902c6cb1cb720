/// <summary>
/// An item that does something to a character it is dropped on (drink, marble, pyjama).
/// </summary>
public interface IDropEffect
{
    void Effect(Character character);
}
