using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IAP_RestoreBtnIos : MonoBehaviour
{
    public Button btn;
    [Tooltip("to be rotated to indicate something goes on, when user clicked btn")]
    public Image indicatorImage;

    [SerializeField] bool onlyShowOniOS = true;

    void Awake () 
    {

        // With the flag on, the object is deactivated on every platform except iOS players, so
        // Start and the click handler never run there.
        if (onlyShowOniOS && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            this.gameObject.SetActive(false);
            return;
        }
      
	}


    void Start()
    {
        if (btn == null)
        {
            btn = gameObject.GetComponent<Button>();
        }
        if (btn == null)
        {
            Debug.LogWarning("no btn set for restore purchase check");
            return;
        }
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(OnBtnClick);
    }

    void OnBtnClick()
    {
        UIParentAreaShop  dad = GetComponentInParent<UIParentAreaShop>();

        //check internet connection, store init failed when no connection but btn may be disabled after first tryy, was near to impossible to test that upfront, sorry for hacky way
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (dad != null)
            {
                dad.ShowIssueDialog(true); // no -> issue to check is no internet
            }
            return;
        }
        if (dad != null)
        {
            dad.SetListenForPurchaseIssue(true); // yes -> listen for issues
        }


        StartIndicate();

        //step 1, start request to store for purchased / owned content, this will remove possibe cached text data (ios-store getprice raises exceptions), so afterwards UI-screen could be reinitialized again..
        IAP_PurchaseManager.Instance().StartCheckForExistingiOSPurchases();
    }

    void StartIndicate()
    {
        // Stopping by name first keeps repeated clicks from stacking rotations. Stopping by name
        // only works because the coroutine is started by name.
        StopCoroutine("IndicateRunCoroutine");
        if (indicatorImage == null)
        {
            Debug.LogWarning("IndicateRunCoroutine failed, indicatorImage is null, please fix inspector setup");
            return;
        }
        StartCoroutine("IndicateRunCoroutine");
    }

    IEnumerator IndicateRunCoroutine()
    {
        float duration = 1.5f;
        // Runs for about 1.5 seconds and turns 2 degrees per frame, so the total turn depends on
        // frame rate. At 60 fps that is about 90 frames, or 180 degrees.
        for (float t = 0; t <= 1; )
        {
            t += Time.deltaTime * (1f / duration);
            indicatorImage.transform.Rotate(indicatorImage.transform.forward * -1, 2f);
            yield return null;
        }
    }

    private void OnDestroy()
    {
        if (btn != null)
        {
            btn.onClick.RemoveListener(OnBtnClick);
        }
    }
}
