using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps which tutorial steps are used, on a level (or on an animal with its own steps). A used
/// step is saved, so it is not shown again after a restart.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// A step the tutorial bubble over the character shows, with the icons it can show for it
    /// (picked by the sprite id, e.g. the food that the bar slot shows).
    /// </summary>
    [Serializable]
    public class CharacterTutorialElement
    {
        public TutorialConfig.TutorialType Type;
        public List<Sprite> Sprites = new List<Sprite>();
    }

    private const string PREF_KEY = "Tutorial_";

    [Tooltip("steps of the tutorial bubble, in the order they are shown")]
    public List<CharacterTutorialElement> CharacterTutorialElements = new List<CharacterTutorialElement>();

    /// <summary>
    /// Raised with the step that has just been used.
    /// </summary>
    public event Action<TutorialConfig.TutorialType> OnTutorialElementUsed;

    private List<TutorialConfig.TutorialType> usedTypes = new List<TutorialConfig.TutorialType>();

    public bool IsUsed(TutorialConfig.TutorialType type)
    {
        return usedTypes.Contains(type) || PlayerPrefs.GetInt(PREF_KEY + type, 0) == 1;
    }

    /// <summary>
    /// Marks the step as used; save keeps it over a restart. Nothing and an already used step
    /// change nothing.
    /// </summary>
    public void UseTutorialElement(TutorialConfig.TutorialType type, bool save = true)
    {
        if (type == TutorialConfig.TutorialType.Nothing)
        {
            return;
        }

        if (save)
        {
            PlayerPrefs.SetInt(PREF_KEY + type, 1);
            PlayerPrefs.Save();
        }

        if (usedTypes.Contains(type))
        {
            return;
        }
        usedTypes.Add(type);

        if (OnTutorialElementUsed != null)
        {
            OnTutorialElementUsed(type);
        }
    }
}
