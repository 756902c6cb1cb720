/*
 * Drives an Animator parameter when clicked, when called by other scripts, or on a random timer.
 * Awake wires up the click source and records the starting state hash as the idle reference. When
 * auto-play is limited to an active level, Awake also subscribes to that Level's StartLevel and
 * CleanUp events. Play picks the parameter name, possibly at random, applies the idle gate, then
 * sets a bool or fires a trigger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayAnimation : MonoBehaviour {
	public enum AnimationType {
		BOOL,
		TRIGGER
	}
	public enum BoolMode {
		MIRROR_VALUE,
		SET_TRUE,
		SET_FALSE
	}
	public AnimationType Type;
	public BoolMode boolMode;

	[SerializeField]
	Animator animator;
	public string AnimationName;
	public bool waitForFinish;
	public string PlayOnlyInState;

	[Header("Extended Setup - RND")]
	public bool useRandomAnimation;
	public string[] animationNames;


	[Header("Only accept clicks when idle")]
	public bool PlayOnlyInIdleState;



	[Header("Auto-Play")]
	public bool AutoPlayAfterTime;

	public bool onlyIfLevelIsActive;
	public Level autoPlayLevelToListenTo;
	bool autoPlayLevelActive;
	[Tooltip("allow aborting animation when level is switched, so when level is opened again the animation is back to idle")][SerializeField]
	bool cancelAnimationOnLevelCleanup;
	[Tooltip("allow canceling sound given by id, when level is switched")][SerializeField]
	bool cancelAudioWithIdOnLevelCleanup;

	public string idleStateName = "idle";
	public Vector2 timeMinMaxDelay = new Vector2(4, 10);
	public bool loopAutoPlay = true;
	[SerializeField]
	string cancelTriggerName = "cancel";
	[SerializeField]
	string audioId = "x_sound";

	/// <summary>
	/// Hash of the state active at Awake; Stop, the idle gate in Play and waitForFinish all compare
	/// against it.
	/// </summary>
	int animNameStartState;

	[Tooltip("if true, scritp will search for interaction component and listen to clicks to trigger effect. Turn off to start effect manuel/by other scripts.")][SerializeField]
	private bool listenToClicks = true;

	void AutoPlayLevelCleanup()
	{
		Debug.Log("AutoPlayLevelCleanup cancelAudioWithIdOnLevelCleanup: " + cancelAudioWithIdOnLevelCleanup + " audioId: '" + audioId + "'");
		autoPlayLevelActive = false;
		if (cancelAudioWithIdOnLevelCleanup)
		{
			Singleton<AudioEffectManager>.Instance.StopIdAudioEffect(audioId);
		}
		if (cancelAnimationOnLevelCleanup)
		{
			animator.ResetTrigger(cancelTriggerName);
			animator.SetTrigger(cancelTriggerName);
		}
	}
	/// <summary>
	/// Resetting the cancel trigger stops a cancel left over from the last cleanup from firing when
	/// the level opens again.
	/// </summary>
	void AutoPlayLevelStart()
	{
		animator.ResetTrigger(cancelTriggerName);
		autoPlayLevelActive = true;
	}

	/// <summary>
	/// Removing each handler before adding it keeps at most one subscription per handler.
	/// </summary>
	void Awake() {
		if (AutoPlayAfterTime && onlyIfLevelIsActive && autoPlayLevelToListenTo != null) 
		{
			autoPlayLevelToListenTo.CleanUp -= AutoPlayLevelCleanup;
			autoPlayLevelToListenTo.CleanUp += AutoPlayLevelCleanup;
			autoPlayLevelToListenTo.StartLevel -= AutoPlayLevelStart;
			autoPlayLevelToListenTo.StartLevel += AutoPlayLevelStart;			
		}
		
		// An Interaction component takes precedence over an Element's ClickAction.
		if(listenToClicks)
		{
			var interaction = GetComponent<Interaction>();
			if (interaction != null)
				GetComponent<Interaction>().Click.AddListener(Play);
			else if(GetComponent<Element>() != null)
				GetComponent<Element>().ClickAction.AddListener(Play);
		}

		if (animator == null)
			animator = GetComponent<Animator>();

		animNameStartState = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

		if (AutoPlayAfterTime) {
			SetAutoPlay(true);
		}
	}

	void OnDestroy() {
		if (autoPlayLevelToListenTo != null) {
			autoPlayLevelToListenTo.CleanUp -= AutoPlayLevelCleanup;
			autoPlayLevelToListenTo.StartLevel -= AutoPlayLevelStart;
		}
	}

	/// <summary>
	/// Stopping by name first ensures only one auto-play loop runs.
	/// </summary>
	void SetAutoPlay(bool on) {
		StopCoroutine("AutoPlayCoroutine");
		if (on) 
			StartCoroutine("AutoPlayCoroutine");
	}

	/// <summary>
	/// With the default range, each wait lasts between 4 and 10 seconds. autoPlayLevelActive starts
	/// false, so a level-gated object plays nothing until StartLevel fires. Looping is done by
	/// starting a fresh coroutine.
	/// </summary>
	IEnumerator AutoPlayCoroutine() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(timeMinMaxDelay.x, timeMinMaxDelay.y));
		bool playAllowed = true;
		if (onlyIfLevelIsActive) {
			Debug.Log("autoPlayLevelActive: "+ autoPlayLevelActive);
			playAllowed = autoPlayLevelActive;
		} 

		if (playAllowed) 
			Play();
		
		if (loopAutoPlay)
			SetAutoPlay(true);
	}

	/// <summary>
	/// Calls Play only when the animator is away from its starting state. For a mirrored bool this
	/// toggles the value back.
	/// </summary>
	public void Stop() {
		if (this.animator.GetCurrentAnimatorStateInfo(0).shortNameHash != animNameStartState) 
			Play();		
	}

	public void Play() {
		string animName = AnimationName;
		// If the randomly picked entry is empty, it logs a warning and falls back to
		// AnimationName.
		if (useRandomAnimation && animationNames != null && animationNames.Length > 0) {
			int id = UnityEngine.Random.Range(0, animationNames.Length);
			if (string.IsNullOrEmpty(animationNames[id])) {
				Debug.LogWarning("extended setup for random animation corrupt, string for animation name at " + id + " is null or empty");
			}
			else {
				animName = animationNames[id];
			}
		}

		if (PlayOnlyInIdleState) {
			var state = animator.GetCurrentAnimatorStateInfo(0);
			if (state.shortNameHash != animNameStartState) {
				Debug.Log("ignore play ani , not in idle state");
				return;
			}
		}

		switch (Type) {
			case AnimationType.BOOL:
				
				if (boolMode == BoolMode.MIRROR_VALUE) {
					bool value = animator.GetBool(animName);
					animator.SetBool(animName, !value);
				}
				else {
					animator.SetBool(animName, boolMode == BoolMode.SET_TRUE);
				}
				
				break;
			case AnimationType.TRIGGER:

				// Every random trigger is reset first, so an unconsumed trigger from an earlier
				// pick cannot fire alongside the new one.
				if (useRandomAnimation && animationNames != null && animationNames.Length > 0) {
					for (int i = 0; i < animationNames.Length; i++) {
						animator.ResetTrigger(animationNames[i]);
					}
				}

				// With PlayOnlyInState empty, the trigger fires only in the starting state;
				// otherwise it fires only in the named state.
				if (waitForFinish) {
					if (PlayOnlyInState == string.Empty) {
						if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animNameStartState)
							animator.SetTrigger(animName);
					} else {
						if (animator.GetCurrentAnimatorStateInfo(0).IsName(PlayOnlyInState))
							animator.SetTrigger(animName);
					}
				}
				else {
					animator.SetTrigger(animName);
				}
				break;
			default:
				break;
		}


	}
}
