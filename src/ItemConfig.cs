using System;
using UnityEngine;

/// <summary>
/// Definition of one content-bar item: the object placed in the scene, the slot icon and the rules
/// for how often it can be placed.
/// </summary>
[CreateAssetMenu(fileName = "ItemConfig", menuName = "Item/Create ItemConfig")]
public class ItemConfig : ScriptableObject
{
    [Serializable]
    public class CompletTutorial
    {
        public enum CompleteOnEvent
        {
            DRAG_START,
            DRAG_END
        }

        [Tooltip("tutorial step that is used when the item is dragged, Nothing for none")]
        public TutorialConfig.TutorialType tutorialType;
        public CompleteOnEvent triggerEvent;
    }

    [Tooltip("object that is created in the scene when the item is dragged out of the bar; a slot variant may replace it")]
    public GameObject Prefab;
    [Tooltip("slot icon (an ItemUIChild like FoodUI) used when there is no ItemSprite, also the drag icon")]
    public GameObject PrefabIcon;
    [Tooltip("simple slot image; when set the slot shows it and PrefabIcon is not used")]
    public Sprite ItemSprite;
    public float BaseScale = 1f;
    [Tooltip("how many can be in the scene at once, 0 = unlimited")]
    public int MaxPlaceable;
    [Tooltip("false = the slot locks after one item is placed")]
    public bool MultiPlaceable;
    public CompletTutorial completesTutorial;
}
