/// <summary>
/// Told when an item is created in the scene, either from the bar or from a save.
/// </summary>
public interface IOnRestore
{
    void OnRestore(bool isRestoredFromSaveGame, ItemConfig itemConfig = null);
}
