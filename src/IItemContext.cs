/// <summary>
/// Marker of the state a bar slot shares with the items it creates (selected variant, callbacks).
/// </summary>
public interface IContext
{
}

/// <summary>
/// A bar slot's variant part: set up when the slot is created and handing its context to the
/// scene items.
/// </summary>
public interface IItemContext
{
    IContext Get();

    void Init(ItemUI.InitObj<int> initObj);

    void OnCreate(ItemUI myUIItem);
}
