/// <summary>
/// The products of the shop. The member name is the product id in the store, so a name must not
/// change.
/// </summary>
public enum SyteraProductTag
{
    Doody,
    Citty,
    Bundle
}
