/*
 * Decides whether one character's call button may place a call by asking the purchase manager
 * about the product named by UnityPurchaseID or the bundle, and shows or hides the lock icon to
 * match. While the character is unpurchased the button listens for product state changes, so a
 * later purchase re-runs the check and unlocks it without a reload. A permitted tap plays the
 * "tab" trigger and hands MyName to MyTelefon.StartCalling.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Call button for one character. Calling works only if the character (or the Bundle) is
/// purchased or alwaysFree; otherwise the tap opens the unlock offer.
/// </summary>
public class TelefonButton : Element {
    #region member

    private bool checkPurchased = true;
    [SerializeField, Tooltip("Use true, when the character is not purchaseable but always given, like Freddy.")]
    private bool alwaysFree = false;
    [Tooltip("Provide unity purchase id of character to be called, so purchase state can be checked")]
    public string UnityPurchaseID = "Citty";
    public Animator SequenzCall;
    public Animator SequenzNotHome;

    public Character.CharacterNames MyName;
    public Telefon MyTelefon;

    public Animator animator;

    [FormerlySerializedAs("PurchasedButton")]
    public GameObject PurchaseLockIcon;

    private bool purchased;

    public bool EnableButton;
    private bool registeredForPurchaseEvent = false;

    #endregion

    /// <summary>
    /// Sets purchased only on the checked path; with checkPurchased false or alwaysFree it stays
    /// false, and OnClick covers that case by testing those flags itself.
    /// </summary>
    void InvalidatePurchaseState() {
        //check if calling is even possible
        if (checkPurchased == false || alwaysFree) {
            PurchaseLockIcon.SetActive(false);
            return;
        }
        //check if purchased already, alone or in the Bundle
        purchased = IAP_Singleton<IAP_PurchaseManager>.Instance().IsProductPurchased(IAP_Singleton<IAP_PurchaseManager>.Instance().GetProduct(UnityPurchaseID)) || SyteraProductTag.Bundle.IsPurchased();
        if (PurchaseLockIcon != null) {
            PurchaseLockIcon.SetActive(!purchased);
        } else {
            Debug.LogWarning("missing purchase btn for " + gameObject.name);
        }
        // The flag keeps this from adding a second handler when the check runs again from the
        // change event.
        if (!purchased && !registeredForPurchaseEvent) {
            IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange += OnProductStatesChange;
            registeredForPurchaseEvent = true;
        }
    }

    void OnDestroy() {
        // Removes the handler only when one was added, which the early return for free or
        // unchecked buttons never does.
        if (Application.isPlaying && registeredForPurchaseEvent && checkPurchased && !alwaysFree) {
            IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange -= OnProductStatesChange;
        }
    }

    
    void Awake() {
        if (Application.isPlaying) {
            InvalidatePurchaseState();
            // Replaces any Animator assigned in the inspector with the one on this object.
            animator = GetComponent<Animator>();
        }
    }

    public override void OnClick(Vector2 position) {
        Debug.Log("OnClick purchased: " + purchased + " checkPurchased: " + checkPurchased);
        if (purchased || checkPurchased == false || alwaysFree) {

            // animation
            animator.SetTrigger("tab");
            //Start Calling
            MyTelefon.StartCalling(this.MyName);

        } else {
            // dialog will be shown, with link to shop
            Debug.Log("telefone call blocked, desired character not purchased.");
            Singleton<UIManager>.Instance.OnUnlockClick();
           
        }

        base.OnClick(position);
    }

    void OnProductStatesChange() {
        InvalidatePurchaseState();
    }
}
