/*
 * Loads rooms as additive scenes next to the main scene at build index 0, and tracks them through
 * HouseSceneInfo entries. A house ID and LevelPosition are resolved to a build index through
 * Levels. If another room is active, it is saved (when ActiveLevel is set), cleaned up and
 * unloaded before the new room loads. When a load completes, the room's SceneID is flagged active,
 * Level components on its root objects get Check(true) and SaveManager loads its saved state; only
 * then is the loading screen hidden. The sceneLoaded handler makes each newly loaded scene the
 * active one, and pausing the application saves the active scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Groups the scenes of one house: each SceneID in Scenes maps a LevelPosition to a build index and
/// carries that scene's flags.
/// </summary>
[System.Serializable]
public class HouseSceneInfo
{
    public int HouseID;
    public List<SceneID> Scenes = new List<SceneID>();

    public SceneID NextScene()
    {
        int index = -1;

        GetActive(out index);

        return null;
    }

    /// <summary>
    /// Finds the first SceneID flagged active and gives its position in Scenes; with none active it
    /// gives -1 and false.
    /// </summary>
    private bool GetActive(out int index)
    {
        foreach (var item in Scenes)
        {
            if (item.IsActive)
            {
                index = Scenes.IndexOf(item);
                return true;
            }
        }
        index = -1;
        return false;
    }

    /// <summary>
    /// Scene holds a build index and is compared against Scene.buildIndex; LevelManger sets
    /// IsActive when the scene finishes loading and clears it when unloading starts.
    /// </summary>
    [System.Serializable]
    public class SceneID
    {
        public LevelPosition LevelPosition;
        public int Scene;
        public bool IsActive;
        public bool IsPrepared;
    }
}

public class LevelManger : MonoBehaviour
{
    /// <summary>
    /// When set, the room is saved and CleanUpLevel is called on it before its scene is unloaded.
    /// </summary>
    [SerializeField] private Level activeLevel;
    public Level ActiveLevel { get => activeLevel; set => activeLevel = value; }
    public List<HouseSceneInfo> Levels = new List<HouseSceneInfo>();

    private void Awake()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

        Singleton<UIManager>.Instance.EnableLoadingScreen(true);
    }

    private void SceneManager_sceneUnloaded(Scene scene)
    {
    }

    private void Start()
    {
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Every scene that finishes loading becomes the active scene, the main scene included at
        // startup.
        SceneManager.SetActiveScene(scene);

        if (scene.name != "_Main_")
        {
            Debug.Log("LoadLevel: " + scene.name);
        }
    }

    /// <summary>
    /// Each loaded scene other than build index 0 is made active in turn, so the last one wins;
    /// with only the main scene loaded nothing changes.
    /// </summary>
    private void CheckActiveScene()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).buildIndex != 0)
            {
                Scene sceneAt = SceneManager.GetSceneAt(i);

                if (sceneAt.isLoaded)
                {
                    SceneManager.SetActiveScene(sceneAt);
                }
            }
        }
    }

    public void LoadLevel(int HouseID, LevelPosition levelPosition)
    {
        Debug.Log("LoadLevel HouseID: " + HouseID + " levelPosition " + levelPosition);

        Singleton<UIManager>.Instance.EnableLoadingScreen(true);

        LoadLevelAsync(HouseID, levelPosition);
    }

    public void LoadGameIntro()
    {

    }

    /// <summary>
    /// Only the first entry with a matching HouseID is searched, and inside it the first scene with
    /// the position wins. Both kinds of miss fall back to build index 1; for example, an absent
    /// house 3 gives 1 and a warning.
    /// </summary>
    public int GetSceneID(int HouseID, LevelPosition levelPosition)
    {
        foreach (var item in Levels)
        {
            if (item.HouseID == HouseID)
            {
                for (int i = 0; i < item.Scenes.Count; i++)
                {
                    if (item.Scenes[i].LevelPosition == levelPosition)
                    {
                        return item.Scenes[i].Scene;
                    }
                }
                Debug.LogWarning("No Scene Found, Load First LevelToLoad");
                return 1;
            }
        }
        Debug.LogWarning("No HouseID found");
        return 1;
    }

    /// <summary>
    /// Maps a build index back to its SceneID across all houses; the first match wins, and null
    /// means the scene is not listed in Levels.
    /// </summary>
    private HouseSceneInfo.SceneID GetSceneInfoByScene(Scene scene)
    {
        int scenenID = scene.buildIndex;

        foreach (var item in Levels)
        {
            foreach (var houseItem in item.Scenes)
            {
                if (houseItem.Scene == scenenID)
                {
                    return houseItem;
                }
            }
        }
        return null;
    }

    public void PrepareLevels(LevelPosition levelPosition)
    {

    }

    /// <summary>
    /// Hold the latest load and unload operations; each new load or unload replaces them.
    /// </summary>
    public AsyncOperation AsyncOperation, AsyncOperationUnload;

    void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
            // Saves under the active scene's build index; nothing waits for the save to finish.
            Singleton<SaveManager>.Instance.Save(SceneManager.GetActiveScene().buildIndex, () =>
            {
            });
        }
    }

    public void LoadLevelAsync(int Level)
    {
        // Runs first so that, when a room is loaded, the room and not the main scene counts as
        // active.
        CheckActiveScene();
        Scene active = SceneManager.GetActiveScene();

        if (active != SceneManager.GetSceneByBuildIndex(0))
        {
            // Asking for the room that is already active loads nothing; only the loading screen
            // goes (the start screen's play shows it, and no restore will hide it).
            if (active != SceneManager.GetSceneByBuildIndex(Level))
            {
                if (ActiveLevel != null)
                {
                    // Cleanup and unloading run inside the save callback, so the room is saved
                    // before CleanUpLevel runs and before its unload starts.
                    Singleton<SaveManager>.Instance.Save(active.buildIndex, () =>
                   {
                       ActiveLevel.CleanUpLevel();

                       // The new room starts loading only after the unload operation has
                       // completed.
                       StartCoroutine(UnLoadAsync(SceneManager.GetActiveScene(), () =>
                        {
                            StartCoroutine(LoadNewLeveAsync(Level));
                        }));
                   });

                }
                else
                {
                    StartCoroutine(UnLoadAsync(SceneManager.GetActiveScene(), () =>
                    {
                        StartCoroutine(LoadNewLeveAsync(Level));
                    }));
                }
            }
            else
            {
                Singleton<UIManager>.Instance.EnableLoadingScreen(false);
            }
        }
        else
        {
            // Only the main scene is active, so there is nothing to save or unload first.
            StartCoroutine(LoadNewLeveAsync(Level));
            CheckActiveScene();
        }
    }

    public void LoadLevelAsync(int HouseID, LevelPosition levelPosition)
    {
        // Unknown houses or positions load build index 1 through the fallback in GetSceneID.
        int sceneID = GetSceneID(HouseID, levelPosition);
        LoadLevelAsync(sceneID);
    }

    /// <summary>
    /// The SceneID flag is cleared right away, before the unload finishes, and the coroutine ends
    /// after one frame; OnFinish runs from the operation's completed event.
    /// </summary>
    IEnumerator UnLoadAsync(Scene scene, System.Action OnFinish)
    {
        AsyncOperationUnload = SceneManager.UnloadSceneAsync(scene);
        AsyncOperationUnload.completed += (a) =>
        {
            if (OnFinish != null)
            {
                OnFinish();
            }
        };

        var houseInfo = GetSceneInfoByScene(scene);
        if (houseInfo != null)
        {
            houseInfo.IsActive = false;
        }
        yield return null;
    }

    public void AddLevelAsync(int Level)
    {
    }

    /// <summary>
    /// Loads a scene additively without switching to it: the previously active scene is made active
    /// again, and the new scene's Level components get Check(false). SceneID flags are not changed.
    /// </summary>
    IEnumerator AddLeveAsync(int Level)
    {
        Scene active = SceneManager.GetActiveScene();
        AddAsyncOperation = SceneManager.LoadSceneAsync(Level, LoadSceneMode.Additive);
        AddAsyncOperation.allowSceneActivation = true;
        AddAsyncOperation.completed += (a) =>
        {
            SceneManager.SetActiveScene(active);

            List<GameObject> gameObjects = new List<GameObject>();
            SceneManager.GetSceneByBuildIndex(Level).GetRootGameObjects(gameObjects);

            foreach (var item in gameObjects)
            {
                if (item.GetComponent<Level>() != null)
                {
                    item.GetComponent<Level>().Check(false);
                }
            }
        };


        while (!AddAsyncOperation.isDone)
        {
            yield return null;
        }
    }


    private AsyncOperation AddAsyncOperation;

    public bool IsLevelActive(int houseID, LevelPosition levelPosition)
    {
        // The house is picked by list position, with house 1 at index 0, not by comparing HouseID.
        // A position missing from that house yields no SceneID to read.
        return Levels[houseID - 1].Scenes.Find(x => x.LevelPosition == levelPosition).IsActive;
    }

    IEnumerator LoadNewLeveAsync(int Level)
    {
        // Loaded additively, so the main scene at build index 0 stays loaded.
        AsyncOperation = SceneManager.LoadSceneAsync(Level, LoadSceneMode.Additive);

        AsyncOperation.completed += (a) =>
        {
            // Makes the newly loaded room the active scene before its Level components are
            // checked.
            CheckActiveScene();

            // Scenes not listed in Levels skip the flag and Check(true), but still load their
            // saved state and hide the loading screen.
            var houseInfo = GetSceneInfoByScene(SceneManager.GetSceneByBuildIndex(Level));

            if (houseInfo != null)
            {
                houseInfo.IsActive = true;
                PrepareLevels(houseInfo.LevelPosition);

                List<GameObject> gameObjects = new List<GameObject>();
                SceneManager.GetSceneByBuildIndex(Level).GetRootGameObjects(gameObjects);

                foreach (var item in gameObjects)
                {
                    if (item.GetComponent<Level>() != null)
                    {
                        item.GetComponent<Level>().Check(true);
                    }
                }
            }


            // The loading screen stays up until SaveManager reports that the room's saved state
            // has been loaded.
            Singleton<SaveManager>.Instance.Load(Level, () =>
            {

               Singleton<UIManager>.Instance.EnableLoadingScreen(false);

            });

        };

        while (!AsyncOperation.isDone)
        {
            // Shown every frame while loading.
            Singleton<UIManager>.Instance.EnableLoadingScreen(true);

            yield return null;
        }
    }
}
