using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(SpriteRenderer), typeof(Animator))]
[ExecuteInEditMode]
public class Plant : Element, IWaterable, IMowing {
	/// <summary>
	/// The trigger is skipped while the grass animation is already playing, so repeated taps do not
	/// queue it again.
	/// </summary>
	private void Play() {
		var animator = GetComponent<Animator>();
		if (!animator.GetCurrentAnimatorStateInfo(0).IsName("anim_gras")) {
			animator.SetTrigger("Tab");
		}
	}
	void SetSprite() {
		if (MySprite != null) {
			Sprite.sprite = MySprite;
		}
		// Always placed on the Placeable layer so it sorts with other placed items.
		Sprite.sortingLayerName = "Placeable";
	}
	void Awake() {
		SetSprite();

		if (GetComponent<Interaction>() != null)
			GetComponent<Interaction>().Click.AddListener(Play);
	}

	public bool isCut;

	public override void OnPointerDown(Vector2 position) {
		Play();
		base.OnPointerDown(position);
		if(playTapSound)
			Singleton<AudioEffectManager>.Instance.PlayMiscAudio(SoundKeyTap);
	}

	private bool growSoundEnabled;
	public Sprite MySprite;

	/// <summary>
	/// Only the first cut has an effect; isCut blocks repeats until Grow clears it. The renderer is
	/// hidden but the object is never destroyed.
	/// </summary>
	public void Crush(ParticleSystem leafs = null, AudioClip deleteClip = null) {
		if (!isCut) {
			EnableElements(false);
			if (leafs != null) {
				var newLeafs = Instantiate(leafs, transform.position, Quaternion.identity, transform);

				newLeafs.transform.localScale = transform.localScale;
				newLeafs.transform.position = transform.position;
				newLeafs.Play();

				// The leaves get half a second to play before they are destroyed.
				var timer = new Timer()
				{
					TimeInSeconds = 0.5f
				};
				timer.OnTimerFinish += () => {
					Destroy(newLeafs.gameObject);
				};
				timer.Start();
			}

			PlayCutSound();
			isCut = true;
		}
	}
	public const string SoundKeyCut = "outside_lawnmower_delete";
	public const string SoundKeyGrow = "interaction_confirmation";
	public const string SoundKeyTap = "plant_tap";

	void PlayCutSound() {
		Singleton<AudioEffectManager>.Instance.PlayMiscAudio(SoundKeyCut);
	}

	private void EnableElements(bool enable) {
		GetComponent<SpriteRenderer>().enabled = enable;
	}

	private bool _growDoneByRestore;

	public void SetGowDoneByRestore() {
		_growDoneByRestore = true;
	}

	[HideInInspector]
	public int spriteIdFromLawn;
	bool growDone;
	private bool playTapSound = true;

	/// <summary>
	/// Runs once per instance, and again after each cut.
	/// </summary>
	internal void Grow() {
		if (!growDone || isCut) {
			isCut = false;

			// The grow sound plays only for player-placed plants, not preset or restored ones, and
			// only if growSoundEnabled is set.
			if (GetSaveableItem() != null && !GetSaveableItem().isPresetInScene && !_growDoneByRestore && growSoundEnabled) {
				Singleton<AudioEffectManager>.Instance.PlayMiscAudio(SoundKeyGrow);
			}
			
			EnableElements(true);
			growDone = true;
		}
	}

	private SaveableItem saveableItem;

	/// <summary>
	/// Caches the component lookup; stays null and retried each call if there is none.
	/// </summary>
	SaveableItem GetSaveableItem() {
		if (saveableItem == null) {
			this.saveableItem = GetComponent<SaveableItem>();
		}
		return saveableItem;
	}

	public void WaterEnter() {
		Grow();
	}

	public void WaterExit() {
	}

	public void WaterStay() {
	}
}
