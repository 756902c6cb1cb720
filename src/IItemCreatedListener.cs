using UnityEngine;

/// <summary>
/// A drag icon that prepares the scene item created from it.
/// </summary>
public interface IItemCreatedListener
{
    void OnItemInSceneCreated(GameObject createdItem);
}
