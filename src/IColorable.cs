/// <summary>
/// An item that carries a colour to paint with (the wall brush). Nothing in the scripts calls a
/// member through this type.
/// </summary>
public interface IColorable
{
}
