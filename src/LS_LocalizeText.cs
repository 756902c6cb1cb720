using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localised UI text: sets the Text on the same object (it needs one) to the current language's
/// text of its key, on start (if a key is given in the inspector) and whenever a new key is set.
/// </summary>
public class LS_LocalizeText : MonoBehaviour
{
    [Tooltip("language key of the text, f.ex. 'parent_area_shop_purchased'")]
    [SerializeField]
    private string m_Key;

    public void Start()
    {
        if (!string.IsNullOrEmpty(m_Key))
        {
            Localize();
        }
    }

    /// <summary>
    /// stores the key and shows its text at once
    /// </summary>
    public void SetKey(string key)
    {
        m_Key = key;
        Localize();
    }

    private void Localize()
    {
        GetComponent<Text>().text = LS_LocalizationManager.Instance().GetText(m_Key);
    }
}
