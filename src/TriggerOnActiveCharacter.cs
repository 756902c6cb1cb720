/*
 * Pushes configured bool, trigger and float parameters to the animator of the active character of
 * the Level above this object, optionally inverted. Apply resolves the Level through GetLevel
 * before each parameter write and stops with a warning when none is found.
 */
using System;
using UnityEngine;
using TMPro;

public class TriggerOnActiveCharacter : MonoBehaviour
{
    [System.Serializable]
    public class BoolSetup
    {
        /// <summary>
        /// Animator parameter name and the value set when not inverted.
        /// </summary>
        public string name;
        public bool value;
    }

    [Header("bool flags")]
    [Tooltip("keep empty to ignore")]
    [SerializeField] private BoolSetup[] boolSetups;

    [System.Serializable]
    public class TriggerSetup
    {
        /// <summary>
        /// Trigger parameter name; setOn chooses SetTrigger over ResetTrigger.
        /// </summary>
        public string name;
        public bool setOn;

    }
    [Header("trigger flags")]
    [Tooltip("keep empty to ignore")]
    [SerializeField] private TriggerSetup[] triggerSetups;

    [System.Serializable]
    public class FloatSetup
    {
        public string name;
        public float value;

    }
    [Header("trigger floats")]
    [Tooltip("keep empty to ignore")]
    [SerializeField] private FloatSetup[] floatSetups;

    private Level level;


    /// <summary>
    /// Walks up from this transform, asking each step for a Level in its parents. When none exists
    /// the walk reaches a null parent, the resulting exception is caught and the warning logged,
    /// and the level field is returned instead.
    /// </summary>
    private Level GetLevel()
    {
        if (level == null)
        {

            Level lvl = null;
            Transform parent = transform;
            try
            {
                do
                {
                    lvl = parent.GetComponentInParent<Level>();
                    if (lvl == null)
                    {
                        parent = parent.parent;
                    }
                }
                while (lvl == null);
                return lvl;
            }
            catch
            {
                Debug.LogWarning(gameObject.name+ "no level script found");
            }
        }
        return level;
    }

    public void ApplyInverted()
    {
        Apply(true);
    }

    public void Apply()
    {
        Apply(false);
    }

    /// <summary>
    /// invert negates bools and floats and turns every trigger into a reset; empty or unset arrays
    /// are skipped.
    /// </summary>
    public void Apply(bool invert)
    {
        
        if (GetLevel() == null)
        {
            Debug.LogWarning("level could not be detected, can't found character to apply animator commands");
            return;
        }

        //here we set all setup bools
        if (boolSetups != null && boolSetups.Length > 0)
        {
            for (int i = 0; i < boolSetups.Length; i++)
            {
                GetLevel().ActiveCharacter.CharacterModel.Animator.SetBool(boolSetups[i].name, invert ? !boolSetups[i].value : boolSetups[i].value);
            }
        }

        //here we set all trigger on or off setups
        if (triggerSetups != null && triggerSetups.Length > 0)
        {
            for (int i = 0; i < triggerSetups.Length; i++)
            {
                // A trigger fires only when setOn is true and the call is not inverted; every
                // other case resets it, clearing any pending firing.
                if (triggerSetups[i].setOn && !invert)
                {
                    GetLevel().ActiveCharacter.CharacterModel.Animator.SetTrigger(triggerSetups[i].name);
                }
                else
                {
                    GetLevel().ActiveCharacter.CharacterModel.Animator.ResetTrigger(triggerSetups[i].name);
                }
            }
        }

        if (floatSetups != null && floatSetups.Length > 0)
        {
            float value = 0f;
            for (int i = 0; i < floatSetups.Length; i++)
            {
                value = floatSetups[i].value;
                if (invert)
                {
                    // For example, 0.5 becomes -0.5, and 0 stays 0.
                    value *= -1;
                }
                GetLevel().ActiveCharacter.CharacterModel.Animator.SetFloat(floatSetups[i].name, value);
            }
        }
    }
}
