using UnityEngine;

/// <summary>
/// In forward mode depth texture is off by default, enable it on start
/// This could hurt performance! Use only if it's really needed
/// </summary>
[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start()
    {
        Set();
    }

    void Set()
    {
        // Switches depth on only when no mode is set, so an existing mode is kept.
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
