/*
 * A comb item that turns pointer movement over the active character into a swipe direction and
 * sets the hair style mapped to it. Awake subscribes to the active character's drag-start event
 * and OnDestroy unsubscribes. OnPointerDown seeds lastDragPos, and each OnDrag adds the movement
 * since the last call to swipePower. Off the character's collider, the sum is reset only after a
 * grace window. Once either axis passes reactOnSwipePowerLevel, ApplyEffect picks the dominant
 * axis, applies the first matching HairStyle and clears the sum. Ending the drag, falling down or
 * snapping back removes the item from its UI slot and destroys the comb.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
/// <summary>
/// Comp for "Kamm" prefab, comb the hair to make a nice style :)
/// </summary>
public class Kamm : PLaceableItem
{
	#region models
	/// <summary>
	/// ApplyEffect takes the first entry whose swipeDir matches, so a later entry with the same
	/// direction is never used.
	/// </summary>
	[System.Serializable]
	public class HairStyle
	{
		[Tooltip("style name to match style name defined on character model , so correct style can be triggered")]
		public string styleName;
		[Tooltip("define for which swipe input the style shall be shown")]
		public SwipeDir swipeDir;

	}

	/// <summary>
	/// ApplyEffect always resolves to one of the four real directions, so an entry set to NONE
	/// never matches.
	/// </summary>
	public enum SwipeDir
	{
		NONE = 0,
		UP = 1,
		DOWN = 2,
		LEFT = 3,
		RIGHT = 4
	}
	#endregion

	#region inspector fields
	[Header("Kamm Setup")]
	[Tooltip("setup which swipe direction shall trigger hair style")]
	[SerializeField]
	private HairStyle[] hairStyles;

	[SerializeField]
	private bool useForegroundLayerUntilPlaced = true;

	[Tooltip("provide one or more audios to play when doody is combed/ a new hairstyles is triggered")]
	[SerializeField]
	private AudioClip[] combSounds;

	#endregion

	#region fields
	/// <summary>
	/// lastDragPos lets each OnDrag add only the delta since the previous pointer event; swipePower
	/// is the running sum since the last reset.
	/// </summary>
	private Vector2 lastDragPos;
	private Vector2 swipePower;

	private Character characterForEffect;
	/// <summary>
	/// charcterHit says the current swipe counts as touching the character; lastCharacterHitTime is
	/// the Time.time of the last drag step over it.
	/// </summary>
	private bool charcterHit = false;
	private float lastCharacterHitTime = 0;

	/// <summary>
	/// Compared per axis in the units of the positions passed to OnDrag, so deltas of 0.3, 0.3 and
	/// 0.3 on x trigger on the third step (0.9 &gt; 0.76).
	/// </summary>
	private float reactOnSwipePowerLevel = 0.76f;
	private float maxOffHitCharacterTime = 0.5f;

	private string lastHairstyleName = string.Empty;
	#endregion

	#region mono

	void Awake()
	{
		// Cached so OnDestroy unsubscribes from the same character it subscribed to.
		characterForEffect = GameManager.Instance.ActiveCharacter;
		if (characterForEffect == null)
		{
			Debug.LogWarning(gameObject.name + " no characterForEffect found");
		}
		else
		{
			// Removing before adding keeps this handler registered at most once.
			characterForEffect.OnDragStartAction.RemoveListener(OnCharacterDraggStart);
			characterForEffect.OnDragStartAction.AddListener(OnCharacterDraggStart);
		}
	}

	private void OnCharacterDraggStart()
	{
		swipePower = Vector2.zero;

		if (IsActiveCharactrHit())
		{
			charcterHit = true;
		}
	}

	protected override void BeginFallDown()
	{
		base.BeginFallDown();
		SnapBack();
	}
	public override void SnapBack()
	{
		Kill();
	}

	public override void OnPointerDown(Vector2 position)
	{
		base.OnPointerDown(position);
		lastDragPos = position;
	}

	public override void OnDrag(Vector2 position)
	{
		base.OnDrag(position);

		if (IsActiveCharactrHit())
		{
			lastCharacterHitTime = Time.time;
			// Arriving on the character after being off it discards movement gathered outside, so
			// only motion over the character counts.
			if (!charcterHit)
			{
				swipePower = Vector2.zero;
			}

			charcterHit = true;
		}
		else
		{
			//after inital hit do not require hit character all the time, it is sufficient if character hit does not happen 
			//in sime time window 
			if (Time.time > lastCharacterHitTime + maxOffHitCharacterTime)
			{
				// With the last hit at t=2.0, a step off the collider at 2.4 keeps the sum, while
				// one at 2.6 resets it.
				swipePower = Vector2.zero;
				charcterHit = false;
			}
		}

		// This runs after any reset, so a fresh sum starts with the current step's delta.
		swipePower += position - lastDragPos;
		lastDragPos = position;


		// When charcterHit is false ApplyEffect returns without clearing, so the sum keeps growing
		// until OnDrag resets it.
		if (Mathf.Abs(swipePower.x) > reactOnSwipePowerLevel || Mathf.Abs(swipePower.y) > reactOnSwipePowerLevel)
		{
			ApplyEffect();
		}
	}

	public override void OnDragEnd(Vector2 position)
	{
		base.OnDragEnd(position);
		charcterHit = false;
		Kill();
	}

	/// <summary>
	/// Nulling MyUIItem after RemoveItem makes a repeated call skip the UI removal and only repeat
	/// the Destroy calls.
	/// </summary>
	private void Kill()
	{
		// released once: the pointer-up that follows the drag end places the comb and comes here again
		if (MyUIItem != null)
		{
			MyUIItem.RemoveItem();
			MyUIItem = null;
		}
		Destroy(gameObject);
		Destroy(this);
	}

	private void ApplyEffect()
	{

		if (!charcterHit)
			return;

		var swipeDir = SwipeDir.NONE;
		// Equal magnitudes go to the vertical branch, and y of exactly 0 counts as DOWN; e.g.
		// (-0.9, 0.4) gives LEFT and (0.5, -0.8) gives DOWN.
		if (Mathf.Abs(swipePower.x) > Mathf.Abs(swipePower.y))
		{
			swipeDir = swipePower.x > 0 ? SwipeDir.RIGHT : SwipeDir.LEFT;
		}
		else
		{
			swipeDir = swipePower.y > 0 ? SwipeDir.UP : SwipeDir.DOWN;
		}

		if (swipeDir != SwipeDir.NONE)
		{
			var style = hairStyles.Where(s => s.swipeDir == swipeDir).FirstOrDefault();
			if (style == null)
			{
				Debug.LogWarning(gameObject.name + " no style defined for swipe driection " + swipeDir);
			}
			else
			{
				SetHairStyle(style);
			}
		}
		swipePower = Vector2.zero;

	}

	protected bool IsActiveCharactrHit()
	{
		// Only the comb's pivot point is tested against the collider's world bounds, using
		// whichever character GameManager reports as active at this moment.
		if (GameManager.Instance.ActiveCharacter.GetComponent<BoxCollider2D>().bounds.Contains(transform.position))
			return true;

		return false;
	}

	public void SetHairStyle(HairStyle style)
	{
		Level.ActiveCharacter.CharacterModel.SetHairStyle(style.styleName);

		// The style is reapplied on every trigger, but the sound plays only when the name changes.
		if (lastHairstyleName != style.styleName && combSounds != null && combSounds.Length > 0)
		{
			AudioEffectManager.Instance.PlayAudioEffectRnd(combSounds, false, false);
		}
		lastHairstyleName = style.styleName;

	}

	public override string GetSortingLayer(bool overlapsUI)
	{
		if (useForegroundLayerUntilPlaced && (!IsPlaced))
		{
			return FOREGROUND;
		}
		return base.GetSortingLayer(overlapsUI);
	}

	void OnDestroy()
	{
		if (characterForEffect != null)
		{ 
			characterForEffect.OnDragStartAction.RemoveListener(OnCharacterDraggStart);
		}
	}
	#endregion
}
