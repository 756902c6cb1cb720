/*
 * Relays a Level's StartLevel and CleanUp events to inspector UnityEvents. Start takes the level
 * from the inspector, or else from a FindLevel component, which it adds if missing. Each relay is
 * gated by up to two optional checks: an OnOff toggle state and an animator bool. OnDestroy
 * removes both handlers again.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Can be used to listen to changes of level states
/// </summary>
public class OnLevelChange : MonoBehaviour
{
    [Tooltip("provide level to listen to")]
    [SerializeField]
    Level levelToListenTo;
    public UnityEvent OnLevelStart = new UnityEvent();
    public UnityEvent OnLevelCleanUp = new UnityEvent();

    [Header("Extra toogle state")]
    [Tooltip("only trigger if toogle state is set")]
    public bool useExtraCondition = false;
    public OnOff optionalOnOffCondition;
    public bool conditionToogleMustBeOn = true;

    [Header("Extra bool state")]
    [Tooltip("only trigger if bool animator state is set")]
    public bool useExtraConditionBoolState = false;
    public string optionalAnimatorBoolName = "on";
    public Animator optionalAnimatorWithCondition;
    public bool optionalBoolStateMusteBeTrue = true;


    /// <summary>
    /// Every enabled check must pass, and with both flags off the result is true. Example: the
    /// toggle is required on and IsOn is true, but the animator bool "on" is false while true is
    /// required, so the result is false.
    /// </summary>
    bool IsExtraConditionOk()
    {
        if (useExtraCondition == false && useExtraConditionBoolState == false)
        {
            return true;
        }
        bool fail = false;

        if (useExtraCondition == true)
        {
            if (optionalOnOffCondition == null)
            {
                Debug.LogWarning("IsExtraConditionOk check failed, optionalOnOffCondition is null, please fix inspector setup  , " + this.gameObject.name);
                fail = true;
            }
            else if (optionalOnOffCondition.IsOn != conditionToogleMustBeOn)
            {
                fail = true;
            }

            // A failed toggle check returns at once, so the animator check cannot reset fail to
            // false.
            if (fail == true) return false;
        }

        if (useExtraConditionBoolState == true)
        {
            if (optionalAnimatorWithCondition == null)
            {
                Debug.LogWarning("useExtraConditionBoolState failed , given animator is null");
                fail = true;
            }
            else
            {
                bool boolState = optionalAnimatorWithCondition.GetBool(optionalAnimatorBoolName);
                if (boolState == optionalBoolStateMusteBeTrue)
                {
                    fail = false;
                }
                else
                {
                    fail = true;
                }
            }
        }
        return !fail;
    }

    void Start()
    {
        // If that Get gives null, nothing is subscribed and neither event is ever relayed.
        if (levelToListenTo == null)
        {
            var findLevel = GetComponent<FindLevel>();
            if (findLevel == null) findLevel = gameObject.AddComponent<FindLevel>();

            levelToListenTo = findLevel.Get;
        }

        if (levelToListenTo != null)
        {
            // Removing the handler first keeps StartLevel subscribed at most once from this
            // component.
            levelToListenTo.StartLevel -= LevelStarts;
            levelToListenTo.StartLevel += LevelStarts;

            levelToListenTo.CleanUp += LevelCleanUp;
        }
    }

    /// <summary>
    /// Takes the same gated path as a real start, so the extra conditions still apply.
    /// </summary>
    public void FakeLevelStartEvent()
    {
        LevelStarts();
    }

    void LevelStarts()
    {
        if (!IsExtraConditionOk()) return;

        if (OnLevelStart != null)
        {
            OnLevelStart.Invoke();
        }
    }

    void LevelCleanUp()
    {
        if (!IsExtraConditionOk()) return;

        if (OnLevelCleanUp != null)
        {
            OnLevelCleanUp.Invoke();
        }
    }

    void OnDestroy()
    {
        if (levelToListenTo != null)
        {
            levelToListenTo.StartLevel -= LevelStarts;
            levelToListenTo.CleanUp -= LevelCleanUp;
        }
    }
}
