/*
 * Runs one floor: it sets up the main character and any visitor, collects zone colliders for
 * placement checks, and tears everything down again. StartThisLevel or Check(true) activate the
 * object and call InitLevel. InitLevel takes the character from the GameManager pool, fills the
 * collider lists and registers the level with LevelManger and the in-game UI. CleanUpLevel
 * reverses this and returns characters to the pool. GameManager.ActiveCharacter is shared state
 * read and written here, and the StartLevel and CleanUp events let other components follow the
 * level's lifecycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour {
	public LevelConfig Config;
	public int LevelID;
	public Vector3 LevelOffset;
	public Transform CharacterSpawn;
	public GameObject NoGoZones;
	public GameObject PlaceableZones;
	public GameObject ObjectContainer;
	public TreeDoor Door;
	public Element Gift;
	public bool CanUp;
	public bool CanDown;
	public float CharacterBaseScale;
	public Transform VisitorSpawn;
	public Transform VisitorGiftPlace;
	public Character Visitor;
	public PathCreator MoveablePath;

	List<Collider2D> placeableCollider = new List<Collider2D>();
	List<Collider2D> noGoZones = new List<Collider2D>();

	public Character.CharacterNames MainCharacter;
	public Character Character;
	
	public event Action CleanUp;
	public event Action StartLevel;

	public List<SortingComponent> AllComponents = new List<SortingComponent>();

	#region Properties 
	public Character ActiveCharacter => Singleton<GameManager>.Instance.ActiveCharacter;
	#endregion

	/// <summary>
	/// Returns true as soon as any collider contains the point; an empty list gives false.
	/// </summary>
	public bool IsPositionOnCollider(Vector2 position, List<Collider2D> Colliders) {
		foreach (var item in Colliders)
		{
			if(item.OverlapPoint(position)){return true;}
		}
		return false;
	}
	
	public void PlaceItem(PLaceableItem item) {
		item.transform.SetParent(ObjectContainer.transform);
	}
	
	public void ConfirmationEffect() {
		Character.TriggerConfirmation();
	}

	public bool UpdateVisitorsPosition;

	void OnApplicationPause(bool pause) {
	}

	/// <summary>
	/// The swipe handler is only attached when a House exists, and CleanUpLevel detaches it under
	/// the same condition. The object is activated before InitLevel because InitLevel starts a
	/// coroutine, which Unity cannot run on an inactive object.
	/// </summary>
	public void StartThisLevel() {
		if (House.Instance != null)
			Singleton<InputHandler>.Instance.OnSwipe += SwipeUp;

		gameObject.SetActive(true);
		InitLevel();

		var house = GetComponentInParent<House>();
		if(house != null)
			house.ActiveLevel = this;

		StartLevel?.Invoke();

		// A level without a TutorialManager clears the character's tutorial by passing nulls.
		if (GetComponent<TutorialManager>() != null)
			Singleton<GameManager>.Instance.ActiveCharacter.Tutorial.Set(GetComponent<TutorialManager>().CharacterTutorialElements, GetComponent<TutorialManager>());
		else
			Singleton<GameManager>.Instance.ActiveCharacter.Tutorial.Set(null, null);
	}

	/// <summary>
	/// A swipe reported as not up moves the house up, and an up swipe moves it down.
	/// </summary>
	void SwipeUp(bool up) {
		if (!up) {
			House.Instance.Up();
		}
		else {
			House.Instance.Down();
		}
	}

	/// <summary>
	/// Disabling also records this level as GameManager.NextLevel; enabling runs the full InitLevel
	/// setup.
	/// </summary>
	public void Check(bool enable) {
		if (!enable) {
			gameObject.SetActive(false);
			Singleton<GameManager>.Instance.NextLevel = this;
		}
		else {
			gameObject.SetActive(true);
			InitLevel();
		}
	}

	/// <summary>
	/// A null character clears ActiveCharacter. Otherwise the position is set now and again at the
	/// end of the frame in PlaceCharacter, which also turns the sprite renderer on.
	/// </summary>
	public void SetCharacter(Character character) {
		if (character != null) {
			Character = character;
			Character.IsVisitor = false;
			Character.LevelScaleFactor = CharacterBaseScale;
			Character.transform.SetParent(this.transform);
			Character.transform.localRotation = Quaternion.identity;
			Character.baseParent = this.transform;
			Character.Sprite.sortingLayerName = "Placeable";
			Character.SetPosition(CharacterSpawn.position);
			Character.GetComponent<SortingComponent>().enabled = true;
			Character.GetComponent<SortingComponent>().IsNested = false;
			// GetOrAddComponent guarantees the SortingComponentManager exists; VisitorOnDoor and
			// CleanUpLevel fetch it with plain GetComponent and depend on this.
			this.GetOrAddComponent<SortingComponentManager>().SortingComponents.Add(Character.GetComponent<SortingComponent>());
			Character.Level = this;
			Singleton<GameManager>.Instance.ActiveCharacter = Character;

			Character.SetPosition(CharacterSpawn.position);
			StartCoroutine("PlaceCharacter");
		}
		else {
			Singleton<GameManager>.Instance.ActiveCharacter = null;
		}
	}

	/// <summary>
	/// Reads ActiveCharacter, which SetCharacter assigned just before starting this coroutine.
	/// </summary>
	IEnumerator PlaceCharacter() {
		yield return new WaitForEndOfFrame();
		Singleton<GameManager>.Instance.ActiveCharacter.SetPosition(CharacterSpawn.position);
		Singleton<GameManager>.Instance.ActiveCharacter.GetComponent<SpriteRenderer>().enabled = true;
	}

	void Update() {
		if (UpdateVisitorsPosition) {
			UpdateVisitorPosition();
		}
	}

	/// <summary>
	/// The visitor starts under VisitorSpawn on the Background layer with input disabled, and the
	/// door is opened for it. The spawn animator's Config value comes from the main Character's
	/// name, so SetCharacter must have run first.
	/// </summary>
	public void SetVisitor(Character visitingCharacter) {
		if (visitingCharacter != null) { 
			Debug.Log($"visitingCharacter: " + visitingCharacter);

			Visitor = visitingCharacter;

			Visitor.GetComponent<SortingComponent>().enabled = true;
			this.GetOrAddComponent<SortingComponentManager>().SortingComponents.Add(Visitor.GetComponent<SortingComponent>());
			Visitor.GetComponent<SortingComponent>().SortingLayerName = "Background";
			Visitor.GetComponent<SortingComponent>().SetDirty();
			Visitor.LevelScaleFactor = CharacterBaseScale;

			Visitor.DisableInput = true;
			Visitor.transform.SetParent(VisitorSpawn);
			Visitor.SetPosition(VisitorSpawn.position);
			
			Visitor.transform.localRotation = Quaternion.identity;
			Visitor.baseParent = VisitorSpawn;
			VisitorSpawn.GetComponent<SortingComponent>().SetDirty();
			Visitor.gameObject.SetActive(true);

			Visitor.Level = this;
			Visitor.IsVisitor = true;

			if (!Door.DoorIsOpen) {
				Door.ClickOpen();
			}

			VisitorSpawn.GetComponent<Animator>().SetInteger("Config", (int) Character.CharacterName);
			VisitorSpawn.GetComponent<Animator>().SetTrigger("In");
			Visitor.MoveIn();
		}
	}

	/// <summary>
	/// Moves the visitor and its gift to the Placeable layer, registers the gift for sorting, and
	/// closes the door behind them.
	/// </summary>
	public void VisitorOnDoor() {
		// A floor left while its visitor walked in has no visitor any more.
		if (Visitor == null) {
			return;
		}
		Visitor.GetComponent<SortingComponent>().SortingLayerName = "Placeable";
		Visitor.GetComponent<SortingComponent>().SetDirty();
		Visitor.ActiveGifT.GetComponent<SortingComponent>().SortingLayerName = "Placeable";
		Visitor.ActiveGifT.GetComponent<SortingComponent>().OverrideSortingOffset = 0;

		GetComponent<SortingComponentManager>().SortingComponents.Add(Visitor.ActiveGifT.GetComponent<SortingComponent>());
		if (Door.DoorIsOpen) {
			Door.ClickClose();
		}
	}

	/// <summary>
	/// The confirmation effect plays even when there is no visitor to move.
	/// </summary>
	public void ReparentVisitor() {
		ConfirmationEffect();
		if (Visitor == null) {
			return;
		}
		Visitor.transform.SetParent(this.transform);
		Visitor.baseParent = this.transform;
		Visitor.PlaceGift();
	}

	public void LevelStart() {
		Singleton<GameManager>.Instance.LevelManger.ActiveLevel = this;
		Singleton<UIManager>.Instance.InGameUI.Init(this);
	}

	private IEnumerator ResetCharacter(Character character, float time) {
		yield return new WaitForSeconds(time);
		CleanUpCharacter(character);
	}

	private void CleanUpCharacter(Character character) {
		character.Reset();
		character.transform.SetParent(Singleton<GameManager>.Instance.CharacterPool.transform);
		character.transform.position = character.StartPosition;
	}

	/// <summary>
	/// A positive resetCharacter delays the character reset by that many seconds; for example, 1.5
	/// waits 1.5 s. A value of 0 or less resets it immediately.
	/// </summary>
	public void CleanUpLevel(float resetCharacter = 0) {
		Debug.Log("Level: CleanUpLevel");
		if (House.Instance != null)
			Singleton<InputHandler>.Instance.OnSwipe -= SwipeUp;

		CleanUp?.Invoke();
		
		if (Gift != null) {
			Destroy(Gift.gameObject);
		}

		Singleton<InputHandler>.Instance.SelectedObject = null;
		if (Singleton<GameManager>.Instance.ActiveCharacter != null) {
			if (resetCharacter > 0) {
				StartCoroutine(ResetCharacter(Singleton<GameManager>.Instance.ActiveCharacter, resetCharacter));
			}
			else {
				CleanUpCharacter(Singleton<GameManager>.Instance.ActiveCharacter);
			}
		}

		if (Character != null) {
			GetComponent<SortingComponentManager>().SortingComponents.Remove(Character.GetComponent<SortingComponent>());
		}

		if (Visitor != null) {
			Debug.Log($"Remove Visitor");
			Visitor.Reset();
			Visitor.transform.SetParent(Singleton<GameManager>.Instance.CharacterPool.transform);
			Visitor.transform.position = Visitor.StartPosition;
			GetComponent<SortingComponentManager>().SortingComponents.Remove(Visitor.GetComponent<SortingComponent>());
			// Clearing Visitor makes a later VisitorOnDoor or ReparentVisitor return early.
			Visitor = null;
		}
	}

	/// <summary>
	/// LevelStart runs after SetCharacter, so the UI is initialised with the new ActiveCharacter in
	/// place.
	/// </summary>
	public void InitLevel() {
		Singleton<GameManager>.Instance.PlayMainSound(true, Config.MainVolumne);
		SetCharacter(Singleton<GameManager>.Instance.GetCharacterFromPool(MainCharacter));
		InitNoGoZones();
		InitPlaceableZones();
		LevelStart();

		if (Singleton<GameManager>.Instance.ActiveCharacter != null) {
			Singleton<GameManager>.Instance.ActiveCharacter.gameObject.SetActive(true);
		}

		// With a World present, the greeting waits until the level transition completes. The
		// handler unsubscribes itself, so it fires once per InitLevel.
		if (World.Instance != null) {
			World.Instance.OnLevelTransitionComplete += Instance_OnLevelTransition;
		}
		else if (Character != null)
			Character.SayHey();
	}

	private void Instance_OnLevelTransition() {
		World.Instance.OnLevelTransitionComplete -= Instance_OnLevelTransition;

		if (Character != null)
			Character.SayHey();
	}

	/// <summary>
	/// Only direct children with an enabled collider count as no-go zones, whereas
	/// InitPlaceableZones also accepts disabled colliders.
	/// </summary>
	void InitNoGoZones() {
		if (NoGoZones != null) {
			foreach (Transform child in NoGoZones.transform) {
				var childCollider = child.GetComponent<Collider2D>();
				if (childCollider != null && childCollider.enabled) {
					noGoZones.Add(childCollider);
				}
			}
		}
	}

	void InitPlaceableZones() {
		if (PlaceableZones != null) {
			foreach (Transform child in PlaceableZones.transform) {
				var childCollider = child.GetComponent<Collider2D>();
				if (childCollider != null) {
					placeableCollider.Add(childCollider);
				}
			}
		}
	}

	/// <summary>
	/// Steps down 0.05 units until a spot is placeable; fails at the bottom edge of the camera view
	/// and returns the input point. The result is the first free spot found.
	/// </summary>
	public bool FindFreeSpot(Vector2 point, out Vector2 result) {
		Vector2 resultPoint = point;

		while (!CanPlaceObjAtPos(resultPoint)) {
			resultPoint = resultPoint + Vector2.down * .05f;
			// The bottom edge is the camera's y minus half the orthographic view height. For
			// example, a camera at y=0 with a height of 10 gives -5, so a search from y=0 takes at
			// most 100 steps.
			if (resultPoint.y <= Camera.main.transform.position.y - Camera.main.OrthographicBounds().size.y / 2) {
				result = point;
				return false;
			}
		}

		result = resultPoint;
		return true;
	}

	public ParticleSystem GetConfirmationParticle() {
		return Config.ConfirmationParticle;
	}

	/// <summary>
	/// A spot is placeable only if it lies inside at least one placeable collider and outside every
	/// no-go collider.
	/// </summary>
	public bool CanPlaceObjAtPos(Vector2 position) {
		if (!IsPositionOnCollider(position, noGoZones) && IsPositionOnCollider(position, placeableCollider)) {
			return true;
		}

		return false;
	}

	public void BuildNavMesh() {
	}

	public void SetUpdateVisitorsPosition(bool update) {
		UpdateVisitorsPosition = update;
	}

	/// <summary>
	/// While UpdateVisitorsPosition is set, Update calls this every frame to pin the visitor to
	/// VisitorSpawn.
	/// </summary>
	public void UpdateVisitorPosition() {
		if (Visitor != null) {
			Visitor.SetPosition(VisitorSpawn.position);
		}
	}
}
