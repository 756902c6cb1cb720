/*
 * Requires a BoxCollider2D on its object; Start does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SortingOrder : MonoBehaviour
{
    void Start()
    {

    }
}
