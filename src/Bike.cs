/*
 * Turns a dropped character into a bike rider whose pedalling speed the player drives by clicking.
 * Speed stays in 0..1: it rises per click while riding, and after the pointer is released Update
 * lowers it each frame until it reaches 0. Update maps Speed onto the bike, gear, mill and rider
 * animators every frame and keeps the rider pinned to Anchor. The rider is let go when its
 * OnPlacedChanged event fires, when the level raises CleanUp, or through ResetCharacter.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Bike : Element
{

    /// <summary>
    /// Normalised pedalling speed in 0..1. It is a factor for the Lerp calls in Update, not an
    /// animator speed.
    /// </summary>
    public float Speed;
    private bool isRunning;

    public float CountDownMulti;
    public bool callDown;
    public Animator BikeAnim;
    public string Trigger;
    public Animator ZahnradAnim;
    public Animator Muehle;
    public Transform Anchor;
    public Transform ResetAnchor;
    public float MaxSpeedBike;
    public float MaxSpeedMuehle;
    public float MaxSpeedCitty;
    public AnimationCurve SpeedCitty;
    public Character Character;

    public bool HasCharacter;


    public void ClickOnBike()
    {
        if (isRunning)
        {
            // Clamped, so for example 0.95 plus 0.1 gives 1.
            Speed = Mathf.Clamp01(Speed + 0.1f);
        }
    }

    public override void OnDrop(Element element)
    {
        Character character = element as Character;
        if (character != null)
        {
            SetCharacter(character);
        }
        base.OnDrop(element);
    }

    public void SetCharacter(Character character)
    {
        // A second rider is refused while one rides.
        if (HasCharacter)
            return;
        // Subscribed per rider. The removal path unsubscribes it again.
        this.Level.CleanUp += RemoveCharacter;
        character.CancelAction();
        character.SetPlaced(true);
        this.Character = character;
        character.transform.SetParent(Anchor);
        character.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        character.transform.rotation = Anchor.rotation;
        character.OnPlacedChanged += RemoveCharacter;
        // The rider gets a sorting order one below the bike's first child SpriteRenderer, so it
        // draws behind that sprite on the same layer.
        character.SetLayer(GetComponentInChildren<SpriteRenderer>().sortingLayerName, GetComponentInChildren<SpriteRenderer>().sortingOrder - 1);
        character.OverrideScaling = 1.28f;
        GetComponent<SortingComponent>().SetDirty();
        HasCharacter = true;
        isRunning = true;
        character.CharacterModel.GetComponent<Animator>().SetBool("Cicling", true);
        DisableAnim(true);
        SetTutorialElementUsed();
    }

    private void RemoveCharacter()
    {
        RemoveCharacter(false);
    }

    public void ResetCharacter()
    {
        RemoveCharacter(false);
        // The rider goes back to its baseParent at ResetAnchor's world position, after the normal
        // removal has run.
        this.Character.transform.SetParent(this.Character.baseParent);
        this.Character.transform.position = ResetAnchor.position;
        this.Character.GetComponent<SortingComponent>().IsNested = false;
    }

    private void RemoveCharacter(bool isSet)
    {
        // All work happens only when isSet is false, and both callers pass false. The Character
        // field stays set, so Update keeps writing that character's animator speed.
        if (!isSet)
        {
            this.Level.CleanUp -= RemoveCharacter;
            HasCharacter = false;
            this.Character.OverrideScaling = 0f;
            this.Character.CharacterModel.GetComponent<Animator>().SetBool("Cicling", false);
            this.Character.OnPlacedChanged -= RemoveCharacter;
            this.Character.GetComponent<SortingComponent>().IsNested = false;

            isRunning = false;
            DisableAnim(false);
        }

    }


    public override void OnPointerUp(Vector2 position)
    {
        if (isRunning)
        {
            callDown = true;
        }
        base.OnPointerUp(position);
    }

    protected override void Update()
    {
        if (callDown)
        {

            // Each frame lowers Speed by CountDownMulti until it hits 0. Clicks during the
            // countdown still add their 0.1.
            Speed = Mathf.Clamp01(Speed - CountDownMulti);
            if (Speed <= 0)
            {
                callDown = false;
            }
        }

        // Speed 0 keeps the animator at normal rate 1. For example, Speed 0.5 with MaxSpeedBike 3
        // gives 2.
        BikeAnim.SetFloat("Speed", Mathf.Lerp(1f, MaxSpeedBike, Speed));
        Muehle.SetFloat("Speed", Mathf.Lerp(1f, MaxSpeedMuehle, Speed));
        ZahnradAnim.SetFloat("Speed", Mathf.Lerp(1f, MaxSpeedBike, Speed));
        if (this.Character != null)
        {
            // The rider's rate goes through the SpeedCitty curve first, so its response to Speed
            // can differ from the bike's.
            this.Character.CharacterModel.GetComponent<Animator>().SetFloat("Speed", Mathf.Lerp(1f, MaxSpeedCitty, SpeedCitty.Evaluate(Speed)));
        }

      
        if (isRunning)
        {
                // Reset every frame while riding, so nothing can move the rider off Anchor.
                Character.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        base.Update();
    }

    private void DisableAnim(bool on)
    {
        
        BikeAnim.SetBool("on", on);
        ZahnradAnim.SetBool("on", on);
    }
}
