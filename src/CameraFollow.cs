using UnityEngine;

public class CameraFollow : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // Keeps the main camera on this object's position, including z.
        if (isActiveAndEnabled)
            Camera.main.transform.position = transform.position;
    }
}
