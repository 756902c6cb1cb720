/// <summary>
/// An item the bucket takes when it is dropped on it; the bucket removes it.
/// </summary>
public interface IDropOnBucket
{
}
