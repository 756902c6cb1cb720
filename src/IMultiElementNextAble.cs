/// <summary>
/// A slot or its context that switches to its next variant.
/// </summary>
public interface IMultiElementNextAble
{
    void NextVariant();
}
