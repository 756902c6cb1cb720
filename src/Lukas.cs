/*
 * A placeable game onto which a character is dropped, parented to an anchor, given hammer
 * accessories and made to strike on each click. Start wires the drop zone to CharacterDropOnLukas
 * and the click zone to OnLukasClick and hides the click zone. SetCharacter and RemoveCharacter
 * are a pair guarded by HasCharacter: the first disables the drop zone, subscribes to
 * Level.CleanUp and the character's drag start, shows the hammer and click zone; the second undoes
 * these. BeatCoroutine triggers the character's hit animation, waits lukasBeatAnimationDelay, then
 * fires the game's strong reaction plus gong for the pool's CharacterDoody, or the normal reaction
 * for anyone else.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Comp for the "Lukas"-game, drop doody on lukas to play a very short beat game :)
/// </summary>
public class Lukas : PLaceableItem
{
	#region inspector fields
	/// <summary>
	/// When left empty, Start fills it with this GameObject's Animator.
	/// </summary>
	[Tooltip("to trigger effect animation for beat feedback, can be left empty if animator is on same gameobject (component will be fetched automatically)")]
	[SerializeField]
	private Animator lukasAnimator;

	[Tooltip("define position where character is placed after dragged on the 'Lukas'-game")]
	[Header("character interaction")]
	[SerializeField]
	private Transform Anchor;

	[Tooltip("provide area where character can be dropped to hop on 'Lukas' game")]
	[SerializeField]
	private Interaction dragOnZoneInteraction;

	[Tooltip("provide area reacting to click, which is layered above character anchor, so clicks will trigger 'Lukas' beat effect instead of drag out character, the referenced gameobject will be disabled until character is within lucas game")]
	[SerializeField]
	private Interaction clickOnZoneForBeatInteraction;

	[Tooltip("currently only doody is strong enough to trigger bell/gong")]
	[SerializeField]
	private AudioClip gongSoundForMaxHit;

	[Tooltip("normal beat feedback when not so strong characters hitting on the game")]
	[SerializeField]
	private string triggerHitNormal = "normal";

	[Tooltip("higher upscale beat feedback when strong characters hitting on the game")]
	[SerializeField]
	private string triggerHitStrong = "strong";

	[Tooltip("character need some time to swing hammer around, just when hammer hits down the 'Lukas'-game must play it's hit animation (react to hit)")]
	[SerializeField]
	private float lukasBeatAnimationDelay = 0.4f;

	[Tooltip("within character animator a bool with that name must exist to bring animator into 'lucas-wait'-state")]
	[SerializeField]
	private string characterAnimatorUsingLukasIdleFlag = "Lukas";

	[Tooltip("within character animator a trigger with that name must exist to show transition form 'lucas-wait' to 'lucas-beat' state")]
	[SerializeField]
	private string characterAnimatorLukasHitTrigger = "LukasBeat";

	/// <summary>
	/// Accessory names switched on the character model while it sits on the game and off when it
	/// leaves.
	/// </summary>
	[SerializeField]
	private string[] hammerAccesoirs = new string[] { "HammerTeil1", "HammerTeil2" };

	[Tooltip("when character is dragged into 'Lukas'-game, scale must be adjusted, since character is parentd below game-transform")]
	[SerializeField]
	private float overrideCharacterScale = 7.38f;

	[Tooltip("to stop idle sound triggered by character state machine, in case of scene change idle sound would stay forever")]
	[SerializeField]
	private string idleSoundId = "LukasIdle";
	#endregion


	void Start()
	{
		if (lukasAnimator == null)
		{
			lukasAnimator = GetComponent<Animator>();
		}

		if (dragOnZoneInteraction == null)
		{
			Debug.LogWarning("no dragOnZoneInteraction, please fix inspector setup for " + gameObject.name);
		}
		else
		{
			dragOnZoneInteraction.Drop.AddListener(CharacterDropOnLukas);
		}

		if (clickOnZoneForBeatInteraction == null)
		{
			Debug.LogWarning("no clickOnZoneForBeatInteraction, please fix inspector setup for " + gameObject.name);
		}
		else
		{
			clickOnZoneForBeatInteraction.Click.AddListener(OnLukasClick);
			// The click zone stays hidden until SetCharacter shows it.
			SetClickLucasColliderEnabled(false);
		}

		SetPlaced(true, false);
	}

	void SetClickLucasColliderEnabled(bool on)
	{
		if (clickOnZoneForBeatInteraction != null)
		{
			clickOnZoneForBeatInteraction.gameObject.SetActive(on);
		}
	}

	void CharacterDropOnLukas(Element elementDropped)
	{
		Debug.Log("CharacterDropOnLukas: " + elementDropped);
		// Drops of anything without a Character component are ignored.
		if (elementDropped != null)
		{
			var character = elementDropped.GetComponent<Character>();
			if (character != null)
			{

				SetCharacter(character);
			}
		}
	}


	#region icharacterinteractable

	private bool HasCharacter = false;
	private Character character;
	public void SetCharacter(Character characterTmp)
	{
		// A second character is ignored until RemoveCharacter clears the flag.
		if (HasCharacter)
		{
			Debug.Log("SetCharacter ignored, there already is an character on lukas");
			return;
		}


		HasCharacter = true;
		dragOnZoneInteraction.enabled = false;

		Debug.Log("set character in lukas , character: " + characterTmp.name);

		// RemoveCharacter subtracts the same method group, so this subscription is undone when the
		// character leaves.
		Level.CleanUp += RemoveCharacter;

		character = characterTmp;

		// Cancelling the current action and marking it placed comes before reparenting, which puts
		// the character at the anchor's origin with the anchor's rotation.
		character.CancelAction();
		character.SetPlaced(true, false);
		character.transform.SetParent(Anchor);
		character.gameObject.transform.localPosition = new Vector3(0, 0, 0);
		character.transform.rotation = Anchor.rotation;

		// One sorting order below the game's first child SpriteRenderer, on the same layer, draws
		// the character just behind it.
		character.SetLayer(GetComponentInChildren<SpriteRenderer>().sortingLayerName, GetComponentInChildren<SpriteRenderer>().sortingOrder - 1);
		character.OverrideScaling = overrideCharacterScale;
		GetComponent<SortingComponent>().SetDirty();

		character.CharacterModel.GetComponent<Animator>().SetBool(characterAnimatorUsingLukasIdleFlag, true);
		character.CharacterModel.transform.rotation = Quaternion.Euler(0, 89, 0);
		// Dragging the character away calls RemoveCharacter; removing first keeps a single
		// subscription.
		character.OnDragStartAction.RemoveListener(OnActiveCharacterDragged);
		character.OnDragStartAction.AddListener(OnActiveCharacterDragged);

		SetHammerAccesoirVisible(true);

		SetClickLucasColliderEnabled(true);

		SetTutorialElementUsed();
	}

	private void OnActiveCharacterDragged()
	{
		Debug.Log("OnActiveCharacterDragged");
		RemoveCharacter();
	}

	private void RemoveCharacter()
	{
		RemoveCharacter(false);
	}

	/// <summary>
	/// Returns at once when empty, so the drag-start event and Level.CleanUp can both call this
	/// without doing the work twice.
	/// </summary>
	private void RemoveCharacter(bool senseless)
	{
		if (!HasCharacter)
			return;

		Debug.Log("RemoveCharacter " + character.gameObject.name);
		dragOnZoneInteraction.enabled = true;
		Level.CleanUp -= RemoveCharacter;

		HasCharacter = false;

		character.OverrideScaling = 0;
		character.OnDragStartAction.RemoveListener(OnActiveCharacterDragged);
		character.CharacterModel.GetComponent<Animator>().SetBool(characterAnimatorUsingLukasIdleFlag, false);
		character.GetComponent<SortingComponent>().IsNested = false;

		// Runs before character is nulled, since SetHammerAccesoirVisible returns early without a
		// character.
		SetHammerAccesoirVisible(false);

		SetClickLucasColliderEnabled(false);

		character.ResetMovement();
		character = null;
	}

	private void SetHammerAccesoirVisible(bool visible)
	{
		if (character == null)
		{
			return;
		}

		for (int i = 0; i < hammerAccesoirs.Length; i++)
		{
			EnableCharacterAccessoire.SetAccesoireEnabled(hammerAccesoirs[i], character.CharacterModel, visible, false);
		}
	}

	#endregion

	public void OnLukasClick()
	{
		Debug.Log("OnLukasClick");
		// Stopping by name and restarting means a click during a running beat cancels its pending
		// waits and starts over.
		StopCoroutine("BeatCoroutine");
		StartCoroutine("BeatCoroutine");
	}

	IEnumerator BeatCoroutine()
	{
		if (!HasCharacter)
		{
			Debug.Log("OnLukasClick ignored, no character placed on lukas");
			yield break;
		}

		// HasCharacter is set but the reference is missing, so the beat is abandoned after one
		// frame.
		if (character == null)
		{
			Debug.LogWarning("BeatCoroutine failed, character is null");
			yield return 0;
			yield break;
		}

		// Resetting first clears a trigger still pending from an earlier click, so it fires once.
		character.CharacterModel.Animator.ResetTrigger(characterAnimatorLukasHitTrigger);
		character.CharacterModel.Animator.SetTrigger(characterAnimatorLukasHitTrigger);

		bool strongBeat = false;
		// Strength is decided by comparing this character with the pool's CharacterDoody.
		if (GameManager.Instance.CharacterPool.GetComponent<CharacterPool>().CharacterDoody == character)
		{
			strongBeat = true;
		}

		yield return new WaitForSeconds(lukasBeatAnimationDelay);

		// The character can leave during the wait; then no reaction plays.
		if (!HasCharacter)
			yield break;

		lukasAnimator.SetTrigger(strongBeat ? triggerHitStrong : triggerHitNormal);

		if (strongBeat && gongSoundForMaxHit != null)
		{
			// With the default delay the gong sounds 0.4 + 0.24 = 0.64 s after the click.
			yield return new WaitForSeconds(0.24f);
			AudioEffectManager.Instance.PlayAudioEffect(gongSoundForMaxHit, false, true);
		}

		yield return 0;
	}

	#region mono
	private void OnDestroy()
	{
		AudioEffectManager.Instance.StopIdAudioEffect(idleSoundId);
	}
	#endregion
}
