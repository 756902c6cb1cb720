/*
 * Drives the game through its start screen, promotion button, rooms, floors and save files, then
 * asserts what the scene, UI, files on disk and player prefs show. Each test starts the program,
 * either directly or through the base class's Play and ToHouse helpers. It then sends taps, drags
 * and pause as text commands and runs the engine for fixed spans of time before checking, so every
 * asserted moment depends on those run lengths. Tests that pause and then start again read back
 * files written into DataDir earlier in the same test, with the outside in slot 1 and the house in
 * slot 2.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs A2, A3, A5, A6 and B1–B12: the start-screen menu, the promotion button, rooms, floors, placement and saves.</summary>
	public class RoomsAndSavesTests : GameTest
	{
		/// <summary>
		/// Reads the level manager through the GameManager singleton on every use, so after a
		/// second start within one test it follows the new instance.
		/// </summary>
		static LevelManger Levels { get { return Singleton<GameManager>.Instance.LevelManger; } }
		/// <summary>
		/// GameObject.Find only returns active objects, so this is false both for a missing object
		/// and for one that exists but is inactive.
		/// </summary>
		static bool Active(string name) { return GameObject.Find(name) != null; }
		/// <summary>
		/// Looks at the child named Content rather than the button, because the promotion tests
		/// need the content hidden while the button root itself is still active and found.
		/// </summary>
		static bool Content(GameObject button) { return button.transform.Find("Content").gameObject.activeInHierarchy; }

		/// <summary>
		/// Leaves out disabled food, and the order follows GetComponentsInChildren, which is why
		/// callers sort their strings before comparing two starts.
		/// </summary>
		static Food[] Foods(string level) { return Find(level).GetComponentsInChildren<Food>().Where(f => f.gameObject.activeInHierarchy).ToArray(); }

		[Fact]
		public void PlayPopsOutZoomsAndLoadsTheOutsideRoom()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			// Right after the tap, before any time runs, the play sound is recorded and layer 1 of
			// the start screen animator is already in ZoomIn.
			Assert.Contains("play", AudioSource.Played);
			Assert.Equal("ZoomIn", Find("StartScreen").GetComponent<Animator>().CurrentStateName(1));
			// Three seconds covers the zoom and the load: the start screen is gone, build index 1
			// is the active outside scene and Garden is the active level.
			Engine.Run(3f);
			Assert.False(Active("StartScreen"));
			Assert.True(SceneManager.GetSceneByBuildIndex(1).isLoaded);
			Assert.Equal(Scenes.Outside, SceneManager.GetActiveScene().name);
			Assert.Equal("Garden", Levels.ActiveLevel.name);
			Assert.False(Active("LoadingPanel"));
		}

		[Fact]
		public void PromotionButtonPopsInBeforeTheIntroEndsAndSlidesAway()
		{
			Program.Start();
			var button = Find("ButtonStoerer");
			// The position before the intro is the rest position the slide-in ends on and the
			// slide-out leaves from.
			var rest = button.transform.position;
			Assert.False(Content(button));
			// At 1.7 s the content is shown while the button is still below rest, mid slide, with
			// its animator in the effect state.
			Engine.Run(1.7f);
			Assert.True(Content(button));
			Assert.True(button.transform.position.y < rest.y);
			Assert.Equal("effect", Find("ButtonStoerer/Content").GetComponent<Animator>().CurrentStateName());
			// Worked times: 1.7 + 2.5 = 4.2 s at rest, + 6 = 10.2 s sliding down again, + 2 = 12.2
			// s with the root disabled.
			Engine.Run(2.5f);
			Assert.Equal(rest, button.transform.position);
			Engine.Run(6f);
			Assert.True(button.transform.position.y < rest.y);
			Engine.Run(2f);
			Assert.False(button.activeSelf);
		}

		[Fact]
		public void SkippingTheIntroShowsThePromotionButtonAtOnce()
		{
			Program.Start();
			// Skipping hides the skip button and shows the content at once instead of after 1.7 s.
			Commands.Execute("tap ButtonSkip");
			Assert.False(Active("ButtonSkip"));
			Assert.True(Content(Find("ButtonStoerer")));
			// Counted from the skip, the button is still active at 7.5 s and gone by 10.5 s.
			Engine.Run(7.5f);
			Assert.True(Find("ButtonStoerer").activeSelf);
			Engine.Run(3f);
			Assert.False(Active("ButtonStoerer"));
		}

		[Fact]
		public void PromotionButtonLeadsToTheShopBehindTheGate()
		{
			Program.Start();
			// Four seconds puts the tap after the content has popped in, which the intro test
			// shows by 1.7 s.
			Engine.Run(4f);
			Commands.Execute("tap ButtonStoerer");
			Assert.False(Active("StartScreen"));
			Assert.True(Active("Lock"));
			// The lock covers the shop until AnswerGate passes it, and the shop is checked only
			// one second later.
			AnswerGate();
			Engine.Run(1f);
			Assert.True(Active("Shop"));
		}

		[Fact]
		public void TimerRunsOnTheActiveLevelUntilItsTimeOrStop()
		{
			Play();
			var elapsed = new List<float>();
			int finished = 0;
			// With a 0.5 s limit nothing fires by 0.3 s, and by 0.7 s OnTimerFinish has fired
			// exactly once.
			var timer = new Timer { TimeInSeconds = 0.5f };
			timer.ElapsedTime += elapsed.Add;
			timer.OnTimerFinish += () => finished++;
			timer.Start();
			Engine.Run(0.3f);
			Assert.Equal(0, finished);
			Engine.Run(0.4f);
			Assert.Equal(1, finished);
			// The last value sent to ElapsedTime lies between 0.4 and 0.5, so the reported time
			// stays within the limit.
			Assert.InRange(elapsed.Last(), 0.4f, 0.5f);

			// A timer stopped at 0.2 s must not finish even a second later, so finished stays at
			// the 1 left by the first timer.
			var stopped = new Timer { TimeInSeconds = 0.5f };
			stopped.OnTimerFinish += () => finished++;
			stopped.Start();
			Engine.Run(0.2f);
			stopped.Stop();
			Engine.Run(1f);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void AnchoredObjectIsSteppedThroughTheBathPlaces()
		{
			Play();
			ToHouse();
			var anchor = Find("Bathroom/BathAnchor").GetComponent<PlaceAnchor>();
			var duck = Scenes.NewSprite("Duck", Find("Bathroom").transform, Vector3.zero);
			// SetAnchored moves the object onto the anchor and parents it there at once; after 0.6
			// s it has stepped on to TubEdge.
			anchor.SetAnchored(duck);
			Assert.Equal(anchor.transform.position, duck.transform.position);
			Assert.Same(anchor.transform, duck.transform.parent);
			Engine.Run(0.6f);
			Assert.Equal("TubEdge", duck.transform.parent.name);
			var frog = Scenes.NewSprite("Frog", Find("Bathroom").transform, Vector3.zero);
			// The frog is anchored while the duck is still stepping, and the duck must carry on:
			// at 1.6 s the duck is in TubWater and the frog on TubEdge, and one second later the
			// frog is in TubWater too.
			anchor.SetAnchored(frog);   // while the duck's steps still run
			Engine.Run(1f);
			Assert.Equal("TubWater", duck.transform.parent.name);
			Assert.Equal("TubEdge", frog.transform.parent.name);
			Engine.Run(1f);
			Assert.Equal("TubWater", frog.transform.parent.name);

			var crab = Scenes.NewSprite("Crab", Find("Bathroom").transform, Vector3.zero);
			// The crab is anchored only 0.2 s after the duck is put back, while the duck still
			// sits on the anchor; after 3 s both must still reach TubWater.
			anchor.SetAnchored(duck);
			Engine.Run(0.2f);
			anchor.SetAnchored(crab);   // while the duck still sits on the anchor
			Engine.Run(3f);
			Assert.Equal("TubWater", duck.transform.parent.name);
			Assert.Equal("TubWater", crab.transform.parent.name);
		}

		[Fact]
		public void DoorSavesTheOutsideLoadsTheHouseAndBack()
		{
			Play();
			ToHouse();
			// Entering the house unloads build index 1, writes slot 1 for the outside and drops
			// World, with the Kitchen active and the camera at (0, 0, -10).
			Assert.False(SceneManager.GetSceneByBuildIndex(1).isLoaded);
			Assert.Equal(Scenes.Inside, SceneManager.GetActiveScene().name);
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_1.json")));
			Assert.Equal("Kitchen", Levels.ActiveLevel.name);
			Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.position);
			Assert.False(Active("LoadingPanel"));
			Assert.Null(World.Instance);

			// The loading panel shows as soon as the garden door is tapped. After 3 s slot 2 holds
			// the house, Garden is active, House is gone and the panel is hidden.
			Commands.Execute("tap GardenDoor");
			Assert.True(Active("LoadingPanel"));
			Engine.Run(3f);
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_2.json")));
			Assert.Equal("Garden", Levels.ActiveLevel.name);
			Assert.Null(House.Instance);
			Assert.False(Active("LoadingPanel"));
		}

		[Fact]
		public void LoadingScreenStaysUpUntilTheRoomIsRestored()
		{
			Play();
			bool shown = false;
			// Records whether the loading panel is visible at the moment restoring starts; the
			// panel must be up then and hidden once ToHouse returns.
			Singleton<SaveManager>.Instance.OnRestoreStarts += () => shown = Active("LoadingPanel");
			ToHouse();
			Assert.True(shown);
			Assert.False(Active("LoadingPanel"));
		}

		[Fact]
		public void FloorsChangeBySwipeFloorButtonOrDroppedCharacter()
		{
			Play();
			ToHouse();
			var starts = new List<string>();
			var cleanUps = new List<string>();
			// Listeners on the two lower floors record start and clean-up by floor name, so the
			// lists show which floor changes fired.
			foreach (var name in new[] { "Kitchen", "LivingRoom" })
			{
				var listener = Scenes.New("Listener", Find(name).transform, typeof(OnLevelChange)).GetComponent<OnLevelChange>();
				listener.OnLevelStart.AddListener(() => starts.Add(name));
				listener.OnLevelCleanUp.AddListener(() => cleanUps.Add(name));
			}
			Engine.Step();

			// A positive drag moves down a floor and a negative one moves up, so +5 on the kitchen
			// changes nothing. The -5 drag starts the living room, cleans up the kitchen and lifts
			// the camera to FloorHeight.
			Commands.Execute("drag Kitchen/Objects 0 5");
			Assert.Equal("Kitchen", House.Instance.ActiveLevel.name);
			Commands.Execute("drag Kitchen/Objects 0 -5");
			Assert.Equal("LivingRoom", House.Instance.ActiveLevel.name);
			Assert.Same(House.Instance.ActiveLevel, Levels.ActiveLevel);
			Assert.Equal(Scenes.FloorHeight, Camera.main.transform.position.y);
			Assert.Equal(new[] { "LivingRoom" }, starts);
			Assert.Equal(new[] { "Kitchen" }, cleanUps);

			Assert.Same(Find("LivingRoom/Freddy").GetComponent<Character>(), Singleton<GameManager>.Instance.ActiveCharacter);
			Assert.Equal(new Vector3(-2f, Scenes.FloorHeight - 2f, 0f), Find("LivingRoom/Freddy").transform.position);
			// Freddy, the active character, starts at (-2, FloorHeight - 2). Dropping him 15 up
			// brings the view to the bathroom and reparents him under it.
			Commands.Execute("drag LivingRoom/Freddy 8 15");
			Assert.Equal("Bathroom", House.Instance.ActiveLevel.name);
			Assert.NotNull(Find("Bathroom/Freddy"));
			// Down then up ends back in the bathroom and adds a second living-room start.
			Commands.Execute("tap Bathroom/ButtonDown");
			Commands.Execute("tap LivingRoom/ButtonUp");
			Assert.Equal("Bathroom", House.Instance.ActiveLevel.name);
			// Even a 30-unit drag changes only one floor, down to the living room, which is the
			// third living-room start.
			Commands.Execute("drag Bathroom/Objects 0 30");
			Assert.Equal("LivingRoom", House.Instance.ActiveLevel.name);
			Commands.Execute("tap LivingRoom/ButtonDown");
			Assert.Equal("Kitchen", Levels.ActiveLevel.name);
			// Trace: swipe up, button down, 30-unit drag and the final button down give three
			// living-room starts and then the kitchen's. The bathroom has no listener, so it is
			// not recorded.
			Assert.Equal(new[] { "LivingRoom", "LivingRoom", "LivingRoom", "Kitchen" }, starts);
		}

		[Fact]
		public void B4_VisitorComesThroughTheDoorAndPutsItsGiftDown()
		{
			Play();
			ToHouse();
			var kitchen = Levels.ActiveLevel;
			var citty = Singleton<GameManager>.Instance.GetCharacterFromPool(Character.CharacterNames.Citty);
			// SetVisitor puts Citty under VisitorSpawn with the door open, and draws both Citty
			// and the gift on the Background layer behind the door.
			kitchen.SetVisitor(citty);
			var door = citty.transform.position;
			Assert.True(citty.Sprite.enabled);
			Assert.True(kitchen.Door.DoorIsOpen);
			Assert.True(citty.IsVisitor);
			Assert.Same(kitchen.VisitorSpawn, citty.transform.parent);
			Assert.Equal("Background", citty.GetComponent<SortingComponent>().SortingLayerName);
			var gift = citty.ActiveGifT;
			Assert.Equal("Background", gift.GetComponent<SpriteRenderer>().sortingLayerName);   // behind the door with the visitor
			// Worked times: at 1.6 s the door is shut, Citty is drawn on Placeable and is more
			// than 0.9 below the door; at 2.4 s more than 1.2 to its right; at 3.6 s parented to
			// the kitchen with the gift handed over at VisitorGiftPlace.
			Engine.Run(1.6f);
			Assert.False(kitchen.Door.DoorIsOpen);
			Assert.Equal("Placeable", citty.GetComponent<SortingComponent>().SortingLayerName);
			Assert.True(citty.transform.position.y < door.y - 0.9f);   // steps out of the door
			Engine.Run(0.8f);
			Assert.True(citty.transform.position.x > door.x + 1.2f);   // and walks into the room
			Engine.Run(1.2f);
			Assert.Same(kitchen.transform, citty.transform.parent);
			Assert.Null(citty.ActiveGifT);
			Assert.Same(gift.GetComponent<Gift>(), kitchen.Gift);
			Assert.Equal(kitchen.VisitorGiftPlace.position, gift.transform.position);

			// Leaving the floor clears the visitor, returns Citty to the pool and destroys the
			// gift; gift == null uses Unity's equality, which treats destroyed objects as null.
			Commands.Execute("drag Kitchen/Objects 0 -5");
			Assert.Null(kitchen.Visitor);
			Assert.Same(Singleton<GameManager>.Instance.CharacterPool.transform, citty.transform.parent);
			Assert.True(gift == null);

			// The visitor is still walking in after 0.5 s when the floor is left, and no exception
			// may be logged.
			var room = Levels.ActiveLevel;
			room.SetVisitor(citty);
			Engine.Run(0.5f);
			Assert.DoesNotContain("Exception", Logged(() => { Tap(room.name + "/ButtonUp"); Engine.Run(2f); }));   // left while the visitor walks in
		}

		[Fact]
		public void PlacementNeedsThePlaceableZoneOutsideTheNoGoZones()
		{
			Play();
			var garden = Levels.ActiveLevel;
			// Worked zone: a 2 by 3 box centred on (4, -2.5) becomes a no-go pond, and a second
			// collider is added disabled and must not block anything.
			var noGo = Scenes.New("Pond", garden.NoGoZones.transform, typeof(BoxCollider2D));
			noGo.transform.localPosition = new Vector3(4f, -2.5f, 0f);
			noGo.GetComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
			Scenes.New("Off", garden.NoGoZones.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().enabled = false;
			// The level is cleaned up and started again after the zones are added, before any
			// placement check.
			garden.CleanUpLevel();
			garden.StartThisLevel();
			// The placeable area is 18 by 3 centred on y -2.5, so it spans y -4 to -1. Point (0,
			// -2.5) is inside it, (0, 0) lies above it, and (4, -2.5) lies in the pond.
			Assert.True(garden.CanPlaceObjAtPos(new Vector2(0f, -2.5f)));
			Assert.False(garden.CanPlaceObjAtPos(new Vector2(0f, 0f)));
			Assert.False(garden.CanPlaceObjAtPos(new Vector2(4f, -2.5f)));

			// From (-3, 2) the free spot lands at y of about -1, the area's top edge (-2.5 + 3/2).
			// Over the pond it fails and hands back the starting point unchanged.
			Assert.True(garden.FindFreeSpot(new Vector2(-3f, 2f), out var spot));
			Assert.InRange(spot.y, -1.01f, -0.99f);
			Assert.False(garden.FindFreeSpot(new Vector2(4f, 2f), out var none));
			Assert.Equal(new Vector2(4f, 2f), none);

			var area = garden.PlaceableZones.GetComponent<PlaceableArea>();
			Assert.Equal(new Vector3(0f, -2.5f, 0f), area.bounds.center);
			Assert.Equal(new Vector3(18f, 3f, 0f), area.bounds.size);
			Assert.Equal(PrefabReference.KEY_DEFAULT_CONFIRMATION_PARTICLES, garden.GetConfirmationParticle().name);
		}

		[Fact]
		public void LockedMeadowShowsTheLockWithTheBackButtonOnFreddysSign()
		{
			Play();
			Commands.Execute("tap SignToMeadow");
			// After 1.5 s Garden is still the active level while the UI is locked. The content
			// bar, home button and fake-purchase button are absent, and the back button is
			// mirrored and placed 0.1 to 1 unit from the meadow's sign.
			Engine.Run(1.5f);
			var ui = Singleton<UIManager>.Instance;
			Assert.True(ui.IsLocked);
			Assert.False(Active("ContentBar"));
			Assert.False(Active("ButtonHome"));
			Assert.Null(ui.ButtonFakePurchase);
			Assert.True(ui.ButtonBackToFreddy.transform.localScale.x < 0);   // points back to the left, to the garden
			var sign = Find("Meadow/SignToFreddy").transform.position;
			Assert.InRange(Vector2.Distance(sign, ui.ButtonBackToFreddy.transform.position), 0.1f, 1f);
			Assert.Equal("Garden", Levels.ActiveLevel.name);

			Commands.Execute("tap ButtonUnlock");
			Assert.True(Active("Lock"));
			// The in-game canvas is a screen overlay while the lock is up and returns to
			// screen-space camera after leaving the shop, with the UI still locked.
			Assert.Equal(RenderMode.ScreenSpaceOverlay, ui.InGameCanvas.renderMode);
			AnswerGate();
			Engine.Run(1f);
			Assert.True(Active("Shop"));
			Commands.Execute("tap Shop/BtnBack");
			Engine.Run(1f);
			Assert.False(Active("ParentArea"));
			Assert.Equal(RenderMode.ScreenSpaceCamera, ui.InGameCanvas.renderMode);
			Assert.True(ui.IsLocked);

			// Going back lifts the lock, brings back the content bar and returns the camera to x
			// 0.
			Commands.Execute("tap ButtonBackToFreddy");
			Engine.Run(1.5f);
			Assert.False(ui.IsLocked);
			Assert.True(Active("ContentBar"));
			Assert.Equal(0f, Camera.main.transform.position.x);
			Assert.Equal("Garden", Levels.ActiveLevel.name);
		}

		[Fact]
		public void LockWithoutTheBackToFreddyButtonShowsAndLifts()
		{
			Play();
			var ui = Singleton<UIManager>.Instance;
			// With the back button cleared, the lock must still show without engine errors and
			// OnBackClick must still lift it.
			ui.ButtonBackToFreddy = null;
			Commands.Execute("tap SignToMeadow");
			Engine.Run(1.5f);
			Assert.True(ui.IsLocked);
			Assert.Empty(Engine.Errors);
			ui.OnBackClick();
			Engine.Run(1.5f);
			Assert.False(ui.IsLocked);
			Assert.True(Active("ContentBar"));
			Assert.Equal(0f, Camera.main.transform.position.x);
		}

		[Fact]
		public void PausingSavesTheRoomAndANewStartRestoresItsItems()
		{
			Play();
			ToHouse();
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1f);
			// The food is tapped and then dragged twice, so two foods are expected in the kitchen.
			// Each is described by its type, table flag and spot id.
			Commands.Execute("tap Essen");
			Commands.Execute("drag Essen 2 -1.5");
			Commands.Execute("drag Essen -3 -2");
			Engine.Run(2f);
			var placed = Foods("Kitchen").Select(f => f.MyFoodType + " " + f.IsOnTable + " " + f.GetSpotOntableId()).OrderBy(x => x).ToArray();
			Assert.Equal(2, placed.Length);
			// Pausing writes slot 2, the house's save.
			Commands.Execute("pause");
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_2.json")));

			// The second start restores from that file: the same foods, the table one named Essen
			// at exactly its table spot, and a bar count of 2.
			Play();
			ToHouse();
			Assert.False(Active("LoadingPanel"));
			var foods = Foods("Kitchen");
			Assert.Equal(placed, foods.Select(f => f.MyFoodType + " " + f.IsOnTable + " " + f.GetSpotOntableId()).OrderBy(x => x).ToArray());
			var onTable = foods.Single(f => f.IsOnTable);
			Assert.Equal("Essen", onTable.name);
			Assert.Equal(Find("Tisch").GetComponent<Table>().Spots[onTable.GetSpotOntableId()].position, onTable.transform.position);
			Assert.Equal(2, Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(Scenes.Essen).NumberOfItems);
			// Going down to the kitchen and back up must keep the count at 2, so restored items
			// are not counted again.
			Commands.Execute("drag Kitchen/Objects 0 -5");
			Commands.Execute("drag LivingRoom/Objects 0 20");
			Assert.Equal(2, Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(Scenes.Essen).NumberOfItems);
		}

		/// <summary>A start where the food is on the living room's bar only (not on the kitchen's, the floor the house starts on).</summary>
		static void StartWithFoodUpstairs()
		{
			Program.Start();
			// The handler stays subscribed and acts on every load of the inside scene. It switches
			// off the kitchen's first bar item and adds Essen to the living room's bar.
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name != Scenes.Inside) return;
				Find("Kitchen").GetComponent<Level>().Config.EnableItem[0] = false;
				Scenes.AddToBar(Find("LivingRoom").GetComponent<Level>(), Scenes.Essen);
			};
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3f);
			ToHouse();
			// This ends on the living room, one floor up.
			Commands.Execute("drag Kitchen/Objects 0 -5");
		}

		[Fact]
		public void ItemRestoredOnAnotherFloorCountsOnItsSlotOnceThePlayerIsThere()
		{
			StartWithFoodUpstairs();
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1f);
			// A 10-unit upward drag from the bar places the food on the living room.
			Commands.Execute("drag Essen -3 10");
			Engine.Run(2f);
			Assert.Single(Foods("LivingRoom"));
			Commands.Execute("pause");

			// After the second start the restored food is linked to the same bar slot and counted
			// once; going to the kitchen and back keeps it at 1.
			StartWithFoodUpstairs();
			var food = Foods("LivingRoom").Single();
			var slot = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(Scenes.Essen);
			Assert.Same(slot, food.MyUIItem);
			Assert.Equal(1, slot.NumberOfItems);
			Commands.Execute("drag LivingRoom/Objects 0 20");
			Commands.Execute("drag Kitchen/Objects 0 -5");
			Assert.Equal(1, slot.NumberOfItems);
		}

		[Fact]
		public void WallColourAndPatternAreKeptForTheNextStart()
		{
			Play();
			ToHouse();
			// ButtonUp on the kitchen brings the living room into view, whose wall is changed.
			Commands.Execute("tap Kitchen/ButtonUp");
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1f);
			// Two taps on the stamp icon leave the dotted pattern, saved as pattern index 1.
			Commands.Execute("tap StempelIcon(Clone)");
			Commands.Execute("tap StempelIcon(Clone)");
			var wall = Find("LivingRoom/Wand");
			Assert.Equal("TapetePunkte", wall.GetComponent<SpriteRenderer>().sprite.name);
			// Worked colour: 0.5 × 255 = 127.5, which is saved as 7F (127), so after the restart
			// the green channel is 127/255, not 0.5.
			wall.GetComponent<SpriteRenderer>().color = new Color(1f, 0.5f, 0f);
			Commands.Execute("pause");
			Assert.Equal("#FF7F00", PlayerPrefs.GetString("W_SimpleSave_WandColorWallFreddy", ""));
			Assert.Equal(1, PlayerPrefs.GetInt("W_SimpleSave_WandPatternStyleWallFreddy", -1));

			Play();
			ToHouse();
			wall = Find("LivingRoom/Wand");
			Assert.Equal(new Color(1f, 127f / 255f, 0f), wall.GetComponent<SpriteRenderer>().color);
			Assert.Equal("TapetePunkte", wall.GetComponent<SpriteRenderer>().sprite.name);
		}

		[Fact]
		public void SaveWithATypeThatHasNoReferenceIsSkippedAndTheRoomStillShows()
		{
			Play();
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1f);
			// This places a sand hill in the garden, and pausing writes slot 1.
			Commands.Execute("drag SandHill 1 -3");
			Engine.Run(2f);
			Commands.Execute("pause");
			var list = SaveManagerHelper.Load(1);
			// Each loaded element is applied again with its own type and position. Then an element
			// of type 99, for which no prefab exists, is put first.
			foreach (var e in list.elements) e.Apply(e.GetEnumType(), e.GetPosition());
			var unknown = new SaveData { levelId = "Garden" };
			unknown.Apply((SaveData.DataType)99, Vector3.zero);
			list.elements.Insert(0, unknown);
			SaveManagerHelper.Save(1, list);

			// The restart logs the missing-prefab message but still hides the loading panel and
			// restores the sand hill after the bad entry.
			string log = Logged(Play);
			Assert.Contains("type: 99 not possible, no prefab found", log);
			Assert.False(Active("LoadingPanel"));
			Assert.NotNull(Find("Garden/SandHill").GetComponent<SandHill>());
		}

		/// <summary>A save-data class the game does not have, as a changed save file could name.</summary>
		[System.Serializable]
		class ForeignSaveData : SaveData { }

		[Fact]
		public void SaveFileNamingAnotherTypeIsRefused()
		{
			Play();
			Commands.Execute("pause");
			Assert.NotEmpty(SaveManagerHelper.Load(1).elements);
			var foreign = new ForeignSaveData { levelId = "Garden" };
			foreign.Apply(SaveData.DataType.SandHill, Vector3.zero);
			SaveManagerHelper.Save(1, new SaveDataList { elements = new List<SaveData> { foreign } });
			// An element of this derived class in the file makes loading throw
			// SerializationException instead of returning a list.
			Assert.Throws<SerializationException>(() => SaveManagerHelper.Load(1));
		}

		[Fact]
		public void SharedPrefabsSpritesAndSoundsAreFoundByKey()
		{
			Program.Start();
			Assert.Equal("ParticleStars", PrefabReference.GetDefaultConformationParticles().name);
			Assert.Equal("IconLocked", SpriteReference.GetMiscReferences().GetSprite("IconLocked").name);
			Assert.Equal("outside_clouds_tab", AudioReference.GetMiscReferences().GetAudioClip("outside_clouds_tab").name);
			Assert.Equal("Citty_clap", AudioReference.GetCharacterReferences(Character.CharacterNames.Citty).GetAudioClip("clap").name);
			Assert.Equal("button_tap", AudioReference.GetDefaultIconBtnSound().name);
			// Key lookup is case sensitive: "iconlocked" returns null and logs the missing key,
			// while a character clip is found by "clap" and named with the character prefix.
			string log = Logged(() => Assert.Null(SpriteReference.GetMiscReferences().GetSprite("iconlocked")));
			Assert.Contains("no references found for 'iconlocked'", log);
		}

		[Fact]
		public void DeleteSavesRemovesSlotsZeroToNinetyNine()
		{
			Play();
			ToHouse();
			// Slots 99 and 100 get empty files to test the edges of the range.
			File.WriteAllText(Path.Combine(DataDir, "WoodySceneSave_99.json"), "");
			File.WriteAllText(Path.Combine(DataDir, "WoodySceneSave_100.json"), "");
			// Creating the DeleteSaves object removes slots 1 and 99 at once but leaves 100, so
			// only slots 0 to 99 are covered.
			Scenes.New("DeleteSaves", null, typeof(DeleteSaves));
			Assert.False(File.Exists(Path.Combine(DataDir, "WoodySceneSave_1.json")));
			Assert.False(File.Exists(Path.Combine(DataDir, "WoodySceneSave_99.json")));
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_100.json")));
		}
	}
}
