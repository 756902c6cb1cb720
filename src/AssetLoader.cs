using UnityEngine;

/// <summary>
/// Has no behaviour; adding it to an object does nothing.
/// </summary>
public class AssetLoader : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
