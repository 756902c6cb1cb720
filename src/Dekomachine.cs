using UnityEngine;

/// <summary>
/// No behaviour yet; Unity still calls both empty methods.
/// </summary>
public class Dekomachine : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
