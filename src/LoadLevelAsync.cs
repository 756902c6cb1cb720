/*
 * Starts loading the scene at build index 1 asynchronously on Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevelAsync : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadSceneAsync(1);
    }

    void Update()
    {
    }
}
