/// <summary>
/// An object that is written to the room's save and created again from it.
/// </summary>
public interface ISaveableItem
{
    SaveData OnSave();

    bool OnRestored(SaveData saveData, ItemConfig itemConfig);
}
