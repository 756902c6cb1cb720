/*
 * Turns a UI button into a show/hide toggle for one target object. Start hooks OnBtn and caches
 * the Text on the button's first child. Each click flips the target's own active flag. The label
 * reads "back" while the target is shown and returns to the text saved at the first click when it
 * is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAP_DebugSwitchActive : MonoBehaviour
{
    [SerializeField] GameObject objectToSetActive;
    [SerializeField] Button btn;
    Text _btnText = null;
    string _originalBtnText;
    bool _originalBtnTextSaved = false;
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
        btn.onClick.AddListener(OnBtn);
        _btnText = btn.gameObject.transform.GetChild(0).GetComponent<Text>();
    }

    void OnBtn()
    {
        if (_originalBtnTextSaved == false)
        {
            _originalBtnTextSaved = true;
            _originalBtnText = _btnText.text;
        }

        // activeSelf is the object's own flag, so a target under an inactive parent still counts
        // as active here.
        if (objectToSetActive.activeSelf)
        {
            objectToSetActive.SetActive(false);
            _btnText.text = _originalBtnText;
        }
        else
        {
            objectToSetActive.SetActive(true);
            _btnText.text = "back";
     
        }
    }
}
