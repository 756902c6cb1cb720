using UnityEngine;

/// <summary>
/// The soap foam on a character. It foams up when the character sits down in the bathtub, the rain
/// of the barrel washes it off, and it goes when the character leaves the tub. The foam is the
/// special accessory of the character's model (the parts named "Schaum..."), shown and blended
/// through CharacterModel.SetSpecialAccesoirAktive/Alpha. The bathtub finds this component on the
/// character or its children.
/// </summary>
public class Seifenschaum : MonoBehaviour
{
    [Tooltip("key of the special accesoir of the character model that is the foam")]
    [SerializeField]
    private string specialAccesoirKey = "Schaum";

    [Tooltip("seconds the foam needs to come up when the character sits down in the bathtub")]
    [SerializeField]
    private float foamUpDuration = 1.5f;

    [Tooltip("seconds of rain that wash the whole foam off")]
    [SerializeField]
    private float washOffDuration = 2f;

    [Tooltip("seconds the foam needs to vanish when the character leaves the bathtub")]
    [SerializeField]
    private float vanishDuration = 0.5f;

    private bool inRain;

    // how much foam there is now (the alpha of the parts) and where it goes, and how fast
    private float foam;
    private float targetFoam;
    private float foamSpeed;
    private bool partsShown;

    private CharacterModel model;
    private bool modelSearched;

    /// <summary>
    /// The character sits down in the tub (true) or leaves it (false). Sitting down the foam comes
    /// up, unless the rain already falls on the character; leaving, the foam vanishes.
    /// </summary>
    public void OnSitInBathTube(bool sitting)
    {
        if (sitting)
        {
            if (!inRain)
            {
                MoveFoam(1f, foamUpDuration);
            }
        }
        else
        {
            MoveFoam(0f, vanishDuration);
        }
    }

    /// <summary>
    /// The barrel's rain falls on the character (true) or stops (false). The bathtub repeats the
    /// call about every 1.2 s, so only a change does something: the rain washes the foam off, and
    /// when it stops the foam that is left stays.
    /// </summary>
    public void SetInRain(bool washOff)
    {
        if (inRain == washOff)
        {
            return;
        }
        inRain = washOff;
        if (washOff)
        {
            MoveFoam(0f, washOffDuration);
        }
        else
        {
            MoveFoam(foam, 0f);
        }
    }

    private void MoveFoam(float target, float duration)
    {
        targetFoam = target;
        foamSpeed = duration > 0f ? 1f / duration : float.MaxValue;
    }

    void Update()
    {
        if (Mathf.Approximately(foam, targetFoam) && partsShown == (foam > 0f))
        {
            return;
        }

        foam = Mathf.MoveTowards(foam, targetFoam, foamSpeed * Time.deltaTime);
        CharacterModel characterModel = GetModel();
        if (characterModel == null)
        {
            partsShown = foam > 0f;
            return;
        }

        if (foam > 0f && !partsShown)
        {
            characterModel.SetSpecialAccesoirAktive(specialAccesoirKey, true);
        }
        characterModel.SetSpecialAccesoirAlpha(specialAccesoirKey, foam);
        if (foam <= 0f && partsShown)
        {
            characterModel.SetSpecialAccesoirAktive(specialAccesoirKey, false);
        }
        partsShown = foam > 0f;
    }

    /// <summary>
    /// The model of the character this foam sits on, null when there is none or it has no foam.
    /// </summary>
    private CharacterModel GetModel()
    {
        if (!modelSearched)
        {
            // The model comes from the pool once the GameManager is there; until then it is looked
            // for again.
            Character character = GetComponentInParent<Character>();
            if (character != null && character.CharacterModel != null)
            {
                modelSearched = true;
                if (character.CharacterModel.GetSpecialAccesoir(specialAccesoirKey) != null)
                {
                    model = character.CharacterModel;
                }
            }
        }
        return model;
    }
}
