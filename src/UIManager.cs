/*
 * Switches the game's canvases and locked-state controls. Awake ties ParentArea's active state to
 * the in-game canvas render mode. SetLocked shows either the unlock controls or the content bar
 * and home button, and when locking it can flip the back-to-Freddy button and place it next to the
 * Freddy sign marker closest to the main camera. LoadIntro returns every character to the pool and
 * loads the build scene named Intro behind the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UIManager : Singleton<UIManager>
{
    public InGameUI InGameUI;
    public RectTransform LoadingPanel;
    public Canvas StartMenuCanvas;
    public Canvas InGameCanvas;
    public Transform UnlockGroup;

    public Button ButtonHome;
    [Tooltip("back to the left")]
    public Button ButtonBack;
    [Tooltip("back to the right")]
    public Button ButtonBackRight;
    [Tooltip("for character lock in world scene")]
    public Button ButtonBackToFreddy;
    private Transform ButtonBackToFreddyTransform;

    public Button ButtonFakePurchase;

    /// <summary>
    /// Uses activeInHierarchy, so an inactive parent of the unlock group also reads as unlocked.
    /// </summary>
    public bool IsLocked { get { return UnlockGroup.gameObject.activeInHierarchy; } }
    public UIParentArea ParentArea;

    protected override void Awake()
    {
        base.Awake();
        ParentArea.Init();
        ParentArea.OnActiveStateChanged += OnParentAreaActiveStateChanged;
    }

    public void OnBackClick()
    {
        World.Instance.Back();
    }

    public void OnUnlockClick()
    {
        ParentArea.ShowShop();
    }

    public void OnFakePurchaseClick()
    {
        // Marks both products purchased, notifies whichever of World and House exists, then
        // unlocks the UI.
        SyteraProductTag.Citty.GetProduct().SetPurchased(true);
        SyteraProductTag.Doody.GetProduct().SetPurchased(true);

        if (World.Instance != null)
        {
            World.Instance.OnFakePurchased();
        }
        if (House.Instance != null)
        {
            House.Instance.OnFakePurchased();
        }

        SetLocked(false, true, true);
    }

    public void OnParentAreaActiveStateChanged(bool active)
    {
        // An active parent area puts the in-game canvas in overlay mode; otherwise it renders
        // through a camera.
        InGameCanvas.renderMode = active ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
    }

    public void EnableInGameMenu()
    {
    }

    public void EnableStartMenu()
    {
        StartMenuCanvas.gameObject.SetActive(true);
    }

    public void EnableLoadingScreen(bool enable)
    {
        LoadingPanel.gameObject.SetActive(enable);
    }

    public void LoadIntro()
    {
        // Hides the in-game UI through a CanvasGroup alpha of 0 and clears ShowIntroScene before
        // loading.
        InGameUI.GetOrAddComponent<CanvasGroup>().alpha = 0;
        Singleton<GameManager>.Instance.ShowIntroScene = false;

        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            Debug.Log("SceneManager.GetSceneByBuildIndex: " + SceneManager.GetSceneByBuildIndex(i).name);
            // Scenes are matched by file name without extension from their build-settings path;
            // each match resets the characters, cleans the active level and starts an async load.
            if (Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) == "Intro")
            {
                foreach (Character.CharacterNames chara in Enum.GetValues(typeof(Character.CharacterNames)))
                {
                    Character c = Singleton<GameManager>.Instance.Pool.GetCharacterSprite(chara, false);
                    c.transform.SetParent(Singleton<GameManager>.Instance.CharacterPool.transform);
                    c.transform.position = c.StartPosition;
                }
                Singleton<GameManager>.Instance.LevelManger.ActiveLevel.CleanUpLevel(0);
                Singleton<GameManager>.Instance.LevelManger.LoadLevelAsync(i);
                EnableLoadingScreen(true);
            }
        }
    }


    private IEnumerator ResetCharacterAndLoadIntro(int i)
    {
        foreach (Character.CharacterNames chara in Enum.GetValues(typeof(Character.CharacterNames)))
        {
            Character c = Singleton<GameManager>.Instance.Pool.GetCharacterSprite(chara, false);
            c.transform.SetParent(Singleton<GameManager>.Instance.CharacterPool.transform);
            c.transform.position = c.StartPosition;
            c.gameObject.SetActive(false);
        }

        Singleton<GameManager>.Instance.LevelManger.ActiveLevel.CleanUpLevel(0);
        Singleton<GameManager>.Instance.LevelManger.LoadLevelAsync(i);
        EnableLoadingScreen(true);

        yield return null;
    }

    public void SetLocked(bool locked, bool backTargetLeft = true, bool placeBackBtnFreddyToSignsInWorld = true)
    {
        // Locking shows the unlock group, the Freddy back button and the fake purchase button, and
        // hides the content bar and home button; unlocking does the reverse, while both plain back
        // buttons are hidden in every case.
        UnlockGroup.gameObject.SetActive(locked);
        InGameUI.ContentBar.gameObject.SetActive(!locked);
        ButtonHome.gameObject.SetActive(!locked);
        ButtonBack.gameObject.SetActive(false);
        ButtonBackRight.gameObject.SetActive(false);
        if (ButtonBackToFreddy != null)
            ButtonBackToFreddy.gameObject.SetActive(locked);

        // Placement runs only when locking with a Freddy button present and placement requested.
        if (ButtonBackToFreddy != null && locked && placeBackBtnFreddyToSignsInWorld)
        {
            if (ButtonBackToFreddyTransform == null)
                ButtonBackToFreddyTransform = ButtonBackToFreddy.transform;

            Vector3 newPos = ButtonBackToFreddyTransform.position;

            // Direction is stored in the sign of localScale.x, where negative means the button
            // points left; flipping x only on a mismatch with backTargetLeft keeps repeated calls
            // stable.
            bool _isBackTargetLeft = ButtonBackToFreddyTransform.localScale.x < 0;
            if (backTargetLeft != _isBackTargetLeft)
            {
                ButtonBackToFreddyTransform.localScale = new Vector3(ButtonBackToFreddyTransform.localScale.x * -1, ButtonBackToFreddyTransform.localScale.y, ButtonBackToFreddy.transform.localScale.z);
            }

            Transform _markerTransform = GetClosestToFreddyInWoldSign(Camera.main.transform);

            if (_markerTransform == null)
            {
                Debug.LogWarning("no marker for back btn freddy found");
            }
            else
            {
                RectTransform rt = ButtonBackToFreddy.GetComponent<RectTransform>();
                // The marker's world position goes to screen space and back onto the plane of the
                // button's parent; if that conversion fails, the button keeps its position.
                Vector3 _screenPos = Camera.main.WorldToScreenPoint(_markerTransform.position);

                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt.parent.GetComponent<RectTransform>(), _screenPos, Camera.main, out newPos))
                {
                    ButtonBackToFreddyTransform.position = newPos;
                    // The button then shifts half its width toward the back direction and half its
                    // height up, e.g. an 80 by 40 button pointing left moves by -40 and +20.
                    rt.anchoredPosition = new Vector3(rt.anchoredPosition.x + ((backTargetLeft ? -1 : 1) * rt.rect.width / 2f), rt.anchoredPosition.y + (rt.rect.height / 2f));
                }
            }
        }

        if (ButtonFakePurchase != null)
        {
            ButtonFakePurchase.gameObject.SetActive(locked);
        }
    }

    /// <summary>
    /// Keeps markers in the FREDDY_SIGN group and returns the one nearest target by linear scan, or
    /// null when there are none; on equal distances the earlier marker wins, because only a
    /// strictly smaller distance replaces it.
    /// </summary>
    private Transform GetClosestToFreddyInWoldSign(Transform target)
    {
        PlaceMarker[] FreddySigns = FindObjectsOfType<PlaceMarker>();
        if (FreddySigns == null || FreddySigns.Length <= 0)
        {
            return null;
        }

        PlaceMarker[] FreddySignsOnly = FreddySigns.Where(m => m.Group == PlaceMarker.GroupID.FREDDY_SIGN).ToArray();

        int closestIndex = 0;
        float distance = 0;
        float tempDistance = 0;
        if (FreddySignsOnly != null && FreddySignsOnly.Length > 0)
        {
            for (int i = 0; i < FreddySignsOnly.Length; i++)
            {
                tempDistance = Vector3.Distance(FreddySignsOnly[i].transform.position, target.position);
                if (i == 0)
                {
                    closestIndex = 0;
                    distance = tempDistance;
                }
                if (tempDistance < distance)
                {
                    distance = tempDistance;
                    closestIndex = i;
                }
            }
            return FreddySignsOnly[closestIndex].transform;
        }
        return null;
    }

}
