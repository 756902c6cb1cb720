/*
 * Mirrors the content bar's expand state onto the Hammer object's animator "open" flag, starting
 * closed and updating whenever ContentBar raises OnContentBarExpand.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))] //The script requires a Button component to work
public class ContentBarButton : MonoBehaviour
{
    public ContentBar ContentBar;
    public GameObject Hammer;
    public GameObject X;

    private void Start()
    {
        ContentBar.OnContentBarExpand += SetSprite;
        SetSprite(false);
    }

    private void SetSprite(bool isExpand)
    {
        Hammer.GetComponent<Animator>().SetBool("open",isExpand);
    }
}
