using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs A2, A3, A5, A6 and B1–B12: the start-screen menu, the promotion button, rooms, floors, placement and saves.</summary>
	public class RoomsAndSavesTests : GameTest
	{
		static void Play()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3f);
		}

		static void ToHouse()
		{
			Commands.Execute("tap HouseDoor");
			Engine.Run(3f);
		}

		static GameObject Find(string path) { return Commands.Find(path); }
		static LevelManger Levels { get { return Singleton<GameManager>.Instance.LevelManger; } }
		static bool Active(string name) { return GameObject.Find(name) != null; }
		static bool Content(GameObject button) { return button.transform.Find("Content").gameObject.activeInHierarchy; }

		/// <summary>Runs the action and returns what it printed (warnings included).</summary>
		static string Log(Action action)
		{
			var old = Console.Out;
			var sw = new StringWriter();
			Console.SetOut(sw);
			try { action(); } finally { Console.SetOut(old); }
			return sw.ToString();
		}

		[Fact]
		public void PlayPopsOutZoomsAndLoadsTheOutsideRoom()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Assert.Contains("play", AudioSource.Played);
			Assert.Equal("ZoomIn", Find("StartScreen").GetComponent<Animator>().CurrentStateName(1));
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
			var rest = button.transform.position;
			Assert.False(Content(button));
			Engine.Run(1.7f);
			Assert.True(Content(button));
			Assert.True(button.transform.position.y < rest.y);
			Assert.Equal("effect", Find("ButtonStoerer/Content").GetComponent<Animator>().CurrentStateName());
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
			Commands.Execute("tap ButtonSkip");
			Assert.False(Active("ButtonSkip"));
			Assert.True(Content(Find("ButtonStoerer")));
			Engine.Run(7.5f);
			Assert.True(Find("ButtonStoerer").activeSelf);
			Engine.Run(3f);
			Assert.False(Active("ButtonStoerer"));
		}

		[Fact]
		public void TimerRunsOnTheActiveLevelUntilItsTimeOrStop()
		{
			Play();
			var elapsed = new List<float>();
			int finished = 0;
			var timer = new Timer { TimeInMilliseconds = 0.5f };
			timer.ElapsedTime += elapsed.Add;
			timer.OnTimerFinish += () => finished++;
			timer.Start();
			Engine.Run(0.3f);
			Assert.Equal(0, finished);
			Engine.Run(0.4f);
			Assert.Equal(1, finished);
			Assert.InRange(elapsed.Last(), 0.4f, 0.5f);

			var stopped = new Timer { TimeInMilliseconds = 0.5f };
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
			anchor.SetAnchored(duck);
			Assert.Equal(anchor.transform.position, duck.transform.position);
			Assert.Same(anchor.transform, duck.transform.parent);
			Engine.Run(0.6f);
			Assert.Equal("TubEdge", duck.transform.parent.name);
			Engine.Run(1f);
			Assert.Equal("TubWater", duck.transform.parent.name);
		}

		[Fact]
		public void DoorSavesTheOutsideLoadsTheHouseAndBack()
		{
			Play();
			ToHouse();
			Assert.False(SceneManager.GetSceneByBuildIndex(1).isLoaded);
			Assert.Equal(Scenes.Inside, SceneManager.GetActiveScene().name);
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_1.json")));
			Assert.Equal("Kitchen", Levels.ActiveLevel.name);
			Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.position);
			Assert.False(Active("LoadingPanel"));
			Assert.Null(World.Instance);

			Commands.Execute("tap GardenDoor");
			Assert.True(Active("LoadingPanel"));
			Engine.Run(3f);
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_2.json")));
			Assert.Equal("Garden", Levels.ActiveLevel.name);
			Assert.Null(House.Instance);
			Assert.False(Active("LoadingPanel"));
		}

		[Fact]
		public void FloorsChangeBySwipeAndFloorButtonWithinTheHouse()
		{
			Play();
			ToHouse();
			var starts = new List<string>();
			var cleanUps = new List<string>();
			foreach (var name in new[] { "Kitchen", "LivingRoom" })
			{
				var listener = Scenes.New("Listener", Find(name).transform, typeof(OnLevelChange)).GetComponent<OnLevelChange>();
				listener.OnLevelStart.AddListener(() => starts.Add(name));
				listener.OnLevelCleanUp.AddListener(() => cleanUps.Add(name));
			}
			Engine.Step();

			Commands.Execute("drag Kitchen/Objects 0 5");
			Assert.Equal("Kitchen", House.Instance.ActiveLevel.name);
			Commands.Execute("drag Kitchen/Objects 0 -5");
			Assert.Equal("LivingRoom", House.Instance.ActiveLevel.name);
			Assert.Same(House.Instance.ActiveLevel, Levels.ActiveLevel);
			Assert.Equal(Scenes.FloorHeight, Camera.main.transform.position.y);
			Assert.Equal(new[] { "LivingRoom" }, starts);
			Assert.Equal(new[] { "Kitchen" }, cleanUps);

			Commands.Execute("tap LivingRoom/ButtonUp");
			Assert.Equal("Bathroom", House.Instance.ActiveLevel.name);
			Commands.Execute("drag Bathroom/Objects 0 30");
			Assert.Equal("LivingRoom", House.Instance.ActiveLevel.name);
			Commands.Execute("tap LivingRoom/ButtonDown");
			Assert.Equal("Kitchen", Levels.ActiveLevel.name);
			Assert.Equal(new[] { "LivingRoom", "LivingRoom", "Kitchen" }, starts);
		}

		[Fact]
		public void PlacementNeedsThePlaceableZoneOutsideTheNoGoZones()
		{
			Play();
			var garden = Levels.ActiveLevel;
			var noGo = Scenes.New("Pond", garden.NoGoZones.transform, typeof(BoxCollider2D));
			noGo.transform.localPosition = new Vector3(4f, -2.5f, 0f);
			noGo.GetComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
			Scenes.New("Off", garden.NoGoZones.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().enabled = false;
			garden.CleanUpLevel();
			garden.StartThisLevel();
			Assert.True(garden.CanPlaceObjAtPos(new Vector2(0f, -2.5f)));
			Assert.False(garden.CanPlaceObjAtPos(new Vector2(0f, 0f)));
			Assert.False(garden.CanPlaceObjAtPos(new Vector2(4f, -2.5f)));

			Assert.True(garden.FindFreeSpot(new Vector2(-3f, 2f), out var spot));
			Assert.InRange(spot.y, -1.06f, -1.04f);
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
			Engine.Run(1.5f);
			var ui = Singleton<UIManager>.Instance;
			Assert.True(ui.IsLocked);
			Assert.False(Active("ContentBar"));
			Assert.False(Active("ButtonHome"));
			Assert.Null(ui.ButtonFakePurchase);
			var sign = Find("Meadow/SignToFreddy").transform.position;
			Assert.InRange(Vector2.Distance(sign, ui.ButtonBackToFreddy.transform.position), 0.1f, 1f);
			Assert.Equal("Garden", Levels.ActiveLevel.name);

			Commands.Execute("tap ButtonBackToFreddy");
			Engine.Run(1.5f);
			Assert.False(ui.IsLocked);
			Assert.True(Active("ContentBar"));
			Assert.Equal(0f, Camera.main.transform.position.x);
			Assert.Equal("Garden", Levels.ActiveLevel.name);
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
			string log = Log(() => Assert.Null(SpriteReference.GetMiscReferences().GetSprite("iconlocked")));
			Assert.Contains("no references found for 'iconlocked'", log);
		}

		[Fact]
		public void DeleteSavesRemovesSlotsZeroToNinetyNine()
		{
			Play();
			ToHouse();
			File.WriteAllText(Path.Combine(DataDir, "WoodySceneSave_99.json"), "");
			File.WriteAllText(Path.Combine(DataDir, "WoodySceneSave_100.json"), "");
			Scenes.New("DeleteSaves", null, typeof(DeleteSaves));
			Assert.False(File.Exists(Path.Combine(DataDir, "WoodySceneSave_1.json")));
			Assert.False(File.Exists(Path.Combine(DataDir, "WoodySceneSave_99.json")));
			Assert.True(File.Exists(Path.Combine(DataDir, "WoodySceneSave_100.json")));
		}
	}
}
