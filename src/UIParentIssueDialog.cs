using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// shows dialog with error message and cross-icon button to close dialog
/// </summary>
public class UIParentIssueDialog : MonoBehaviour 
{

    // Use this for initialization
    void Start()
    {
        btnCrossClose.onClick.RemoveAllListeners();
        btnCrossClose.onClick.AddListener(() => Close());

        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(()=>Close());
    }

    private void Close()
    {
        this.SetDialogVisible(false);
    }

    /// <summary>
    /// Shows or hides by activating the whole object, so Start runs only after the dialog is first
    /// shown.
    /// </summary>
    public void SetDialogVisible(bool showDialog)
    {
        this.gameObject.SetActive(showDialog);
    }

    [Tooltip("button with cross icon to close dialog")]
    [SerializeField]
    private Button btnCrossClose;

    [Tooltip("ok - btn to close dialog")]
    [SerializeField]
    private Button btnOk;
}
