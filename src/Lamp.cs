/*
 * Toggle switches the lamp, firing the "tab" trigger on Birn and swapping DarkArea and LampLight
 * visibility. While Birn's layer 0 is in the "LampeAnim" state the switch is skipped and isOn
 * stays unchanged.
 */
using UnityEngine;

public class Lamp : Element
{
    public Animator Birn;
    public SpriteRenderer DarkArea;
    public GameObject LampLight;
    public AudioClip AudioLamp;
    /// <summary>
    /// Starts on, so the first Toggle turns the light off.
    /// </summary>
    private bool isOn = true;
    public override void OnClick(Vector2 position)
    {
        base.OnClick(position);
    }

    public void Toggle()
    {
        if (isOn)
        {
            DisableLight();

        }
        else
        {
            EnableLight();
        }
    }

    private void EnableLight()
    {
        if (Birn.GetCurrentAnimatorStateInfo(0).IsName("LampeAnim"))
            return;

        Birn.SetTrigger("tab");
        isOn = true;
        DarkArea.gameObject.SetActive(false);
        LampLight.SetActive(true);
    }

    private void DisableLight()
    {
        if (Birn.GetCurrentAnimatorStateInfo(0).IsName("LampeAnim"))
            return;

        Birn.SetTrigger("tab");
        isOn = false;
        DarkArea.gameObject.SetActive(true);
        LampLight.SetActive(false);
    }
}
