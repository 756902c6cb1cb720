/*
 * Turns a UI button into a toggle between the scene that was active at the first click and the
 * scene at build index sceneNrToLoad. Start hooks OnBtn to the button and caches the Text on its
 * first child. The first click records the starting scene index and the label. Each click then
 * loads whichever of the two scenes is not active and swaps the label between "back" and the saved
 * text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IAP_DebugLoadScene : MonoBehaviour
{
    /// <summary>
    /// waring: in file File->build settings, scene nr to use here sould be visible 
    /// </summary>
    [SerializeField] int sceneNrToLoad;
    [SerializeField] Button btn;
    /// <summary>
    /// Taken from the button's first child in Start, and OnBtn reads and writes it on every click.
    /// </summary>
    Text _btnText=null;
    bool _originalSceneSaved=false;
    int _originalSceneId;
    string _originalBtnText;

    // Use this for initialization
    void Start()
    {
        if (btn == null)
        {
            btn = gameObject.GetComponent<Button>();
        }
        if (btn == null)
        {
            Debug.LogWarning("IAP_DebugLoadScene prepare failed, no btn");
            return;
        }
        btn.onClick.RemoveAllListeners();
        // The listeners are cleared first, so after Start this OnBtn is the one listener the
        // script has added.
        btn.onClick.AddListener(OnBtn);
        _btnText = btn.gameObject.transform.GetChild(0).GetComponent<Text>();
    }
    void OnBtn()
    {
     
          // Example: the app starts in scene 0 with sceneNrToLoad 2. The first click saves 0 and
          // the label, loads 2 and shows "back". A click while 2 is active loads 0 and restores
          // the label.
          if (_originalSceneSaved == false)
        {
            _originalSceneSaved =true;
            _originalSceneId = SceneManager.GetActiveScene().buildIndex;
            Debug.Log("_originalScene: " + _originalSceneId);
            _originalBtnText= _btnText.text;
         }

        int currentScene = SceneManager.GetActiveScene().buildIndex;
        if (currentScene == sceneNrToLoad)
        {
            SceneManager.LoadScene(_originalSceneId);
            _btnText.text = _originalBtnText;
        }
        else
        {
            

            SceneManager.LoadScene(sceneNrToLoad);
            _btnText.text = "back";

        }

    }

  
}
