/// <summary>
/// An item the bucket takes when it is dropped on it; the bucket removes the element it returns.
/// </summary>
public interface IDropOnBucket
{
    Element GetDropElement();
}
