/*
 * Clears save slots 0 to 99 on Awake unless the serialized flag is off.
 */
using UnityEngine;

public class DeleteSaves : MonoBehaviour
{
    [SerializeField]
    private bool _deleteAllSavedItemsOnAwake = true;


    void Awake()
    {
        if (_deleteAllSavedItemsOnAwake)
        {
            Singleton<SaveManager>.Instance.DeleteSaves();
        }
    }




}
