using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outdoor world of a room scene: several areas side by side, each a Level below this object,
/// from left to right. All areas stay active, so their items are saved and restored with the
/// scene; the camera scrolls to the area that is played. The LevelManger only starts the Levels at
/// the scene root, so the world starts its first area itself.
/// An area whose main character belongs to a product that is not bought (Citty, Doody) is not
/// started: once the camera is there, the UIManager's lock overlay is shown, whose back button
/// leads back to the area the player came from.
/// </summary>
public class World : MonoBehaviour
{
    /// <summary>
    /// Seconds the camera takes to scroll from one area to another.
    /// </summary>
    private const float TRANSITION_TIME = 1f;

    /// <summary>
    /// The world of the loaded room, null when the room has none.
    /// </summary>
    public static World Instance { get; private set; }

    /// <summary>
    /// Raised when the camera has arrived at an area; the area's level greets then.
    /// </summary>
    public event Action OnLevelTransitionComplete;

    [Tooltip("the areas from left to right, each a Level below the world")]
    public List<Level> Worlds = new List<Level>();

    private int activeIndex = -1;
    private int previousIndex = -1;
    private bool activeIsLocked;
    private IEnumerator transition;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs after the scene has loaded and before its saved items are restored, so the content bar
    /// of the first area is there when they are.
    /// </summary>
    void Start()
    {
        if (Worlds.Count <= 0)
        {
            Debug.LogWarning("World " + name + " has no areas, please fix inspector setup");
            return;
        }
        ShowArea(0, false);
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange += OnFakePurchased;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange -= OnFakePurchased;
    }

    /// <summary>
    /// Scrolls back to the area the player came from (the first area when there is none).
    /// </summary>
    public void Back()
    {
        int target = previousIndex >= 0 ? previousIndex : 0;
        if (target == activeIndex || target >= Worlds.Count)
        {
            return;
        }
        ShowArea(target, true);
    }

    /// <summary>
    /// Scrolls to the area with that index, e.g. from a signpost that points there.
    /// </summary>
    public void ShowArea(int index)
    {
        if (index < 0 || index >= Worlds.Count || index == activeIndex)
        {
            return;
        }
        ShowArea(index, true);
    }

    /// <summary>
    /// Called when a purchase (a real or the fake one) has been stored: a locked area that is now
    /// unlocked is started and the lock overlay hidden.
    /// </summary>
    public void OnFakePurchased()
    {
        if (activeIndex < 0 || !activeIsLocked || !IsUnlocked(Worlds[activeIndex]))
        {
            return;
        }

        activeIsLocked = false;
        Singleton<UIManager>.Instance.SetLocked(false);
        Worlds[activeIndex].StartThisLevel();
        // While the camera still scrolls there, the transition raises the event when it arrives.
        if (transition == null)
        {
            RaiseTransitionComplete();
        }
    }

    /// <summary>
    /// Cleans up the area that is played, starts the new one (unless it is locked) and moves the
    /// camera there, scrolling or at once.
    /// </summary>
    private void ShowArea(int index, bool scroll)
    {
        if (transition != null)
        {
            // The interrupted transition is completed first, so the old area's listeners are
            // released before it is cleaned up.
            StopCoroutine(transition);
            transition = null;
            RaiseTransitionComplete();
        }

        bool wasLocked = activeIsLocked;
        if (activeIndex >= 0 && !activeIsLocked)
        {
            Worlds[activeIndex].CleanUpLevel();
        }

        previousIndex = activeIndex;
        activeIndex = index;
        Level area = Worlds[index];
        activeIsLocked = !IsUnlocked(area);

        if (wasLocked && !activeIsLocked)
        {
            Singleton<UIManager>.Instance.SetLocked(false);
        }
        if (!activeIsLocked)
        {
            area.StartThisLevel();
        }

        // The area the player came from lies to the left when its index is lower.
        bool backTargetLeft = previousIndex < index;
        transition = Transition(area, scroll, backTargetLeft);
        StartCoroutine(transition);
    }

    private IEnumerator Transition(Level area, bool scroll, bool backTargetLeft)
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            Vector3 start = camera.transform.position;
            Vector3 target = area.transform.position + area.LevelOffset;
            target.z = start.z;

            if (scroll)
            {
                float time = 0f;
                while (time < TRANSITION_TIME)
                {
                    time += Time.deltaTime;
                    camera.transform.position = Vector3.Lerp(start, target, Mathf.SmoothStep(0f, 1f, time / TRANSITION_TIME));
                    yield return null;
                }
            }
            camera.transform.position = target;
        }

        transition = null;

        // The back button is placed on the sign nearest to the camera, so the lock waits for the
        // camera to arrive.
        if (activeIsLocked)
        {
            Singleton<UIManager>.Instance.SetLocked(true, backTargetLeft, true);
        }
        RaiseTransitionComplete();
    }

    private void RaiseTransitionComplete()
    {
        // Listeners unsubscribe themselves while the event runs.
        Action handler = OnLevelTransitionComplete;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// The areas of Citty and Doody need their product (or the bundle); all others are free.
    /// </summary>
    private static bool IsUnlocked(Level area)
    {
        switch (area.MainCharacter)
        {
            case Character.CharacterNames.Citty:
                return SyteraProducts.IsKittyUnlocked();
            case Character.CharacterNames.Doody:
                return SyteraProducts.IsDoodyUnlocked();
            default:
                return true;
        }
    }
}
