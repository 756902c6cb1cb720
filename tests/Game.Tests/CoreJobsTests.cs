/*
 * Checks the game start, the start screen's buttons and a set of small scene helpers. Tests that
 * need the whole game call Program.Start or Play and advance time with Engine.Run. The others
 * build bare objects with Scenes.New, attach the component under test, and usually step the engine
 * once so it initialises before they set its members. They then assert on sprites, colours,
 * positions or the events recorded.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs A1 (start), A2 (home and play again), A3 (the promotion button after the parent area), A4, I4, I5 and D14: the start, the camera, alpha, indexed variants and the UI helpers.</summary>
	public class CoreJobsTests : GameTest
	{
		[Fact]
		public void StartLoadsMainSceneAndCameraGetsDepthTexture()
		{
			// Program.Start alone must leave the Main scene active and the main camera rendering
			// depth.
			Program.Start();
			Assert.Equal(Scenes.Main, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Equal(DepthTextureMode.Depth, Camera.main.depthTextureMode);
		}

		[Fact]
		public void A3_ThePromotionButtonIsBackAfterImprintAndBackWhileItsTimeRuns()
		{
			Program.Start();
			// Four seconds let the start screen settle; half a second after leaving the imprint
			// the promotion content must be active again.
			Engine.Run(4f);
			Commands.Execute("tap ButtonImprint");
			Commands.Execute("tap Imprint/BtnBack");
			Engine.Run(0.5f);
			Assert.True(Commands.Find("ButtonStoerer/Content").activeInHierarchy);
		}

		[Fact]
		public void A2_HomeBringsTheStartScreenBackAndItsPlayGoesOutsideAgain()
		{
			Play();
			Commands.Execute("tap ButtonHome");
			Engine.Run(0.1f);
			// A tenth of a second after Home the start screen is playing PopIn.
			Assert.Equal("PopIn", Commands.Find("StartScreen").GetComponent<Animator>().CurrentStateName());
			Engine.Run(1f);
			Commands.Execute("tap ButtonPlay");   // in the garden already
			Engine.Run(3f);
			// After play, neither the start screen nor the loading panel may be found.
			Assert.Null(GameObject.Find("StartScreen"));
			Assert.Null(GameObject.Find("LoadingPanel"));
			Commands.Execute("tap HouseDoor");
			Engine.Run(3f);
			Commands.Execute("tap ButtonHome");
			Engine.Run(1f);
			Commands.Execute("tap ButtonPlay");   // from the house
			Engine.Run(3f);
			// Play from the house still leads to the garden level.
			Assert.Equal("Garden", Singleton<GameManager>.Instance.LevelManger.ActiveLevel.name);
			Assert.Null(GameObject.Find("LoadingPanel"));
		}

		[Fact]
		public void CameraFollowKeepsTheMainCameraOnTheObject()
		{
			Program.Start();
			var target = Scenes.New("CameraTarget", null, typeof(CameraFollow));
			target.transform.position = new Vector3(3f, 2f, -10f);
			Engine.Step();
			// The camera copies all three coordinates of the target, z included.
			Assert.Equal(new Vector3(3f, 2f, -10f), Camera.main.transform.position);
			// With the component disabled, the camera stays where it was when the target moves.
			target.GetComponent<CameraFollow>().enabled = false;
			target.transform.position = new Vector3(7f, 0f, -10f);
			Engine.Step();
			Assert.Equal(new Vector3(3f, 2f, -10f), Camera.main.transform.position);
		}

		[Fact]
		public void ControlAlphaFadesEverySpriteBelowItAndKeepsTheirColour()
		{
			var group = Scenes.New("Group", null, typeof(ControlAlpha), typeof(SpriteRenderer));
			var child = Scenes.New("Child", group.transform, typeof(SpriteRenderer));
			child.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 1f);
			// The alpha is set before any step; after one step both renderers have alpha 0.25 and
			// the child keeps its red.
			group.GetComponent<ControlAlpha>().Alpha = 0.25f;
			Engine.Step();
			Assert.Equal(0.25f, group.GetComponent<SpriteRenderer>().color.a);
			Assert.Equal(new Color(1f, 0f, 0f, 0.25f), child.GetComponent<SpriteRenderer>().color);
		}

		static SetSprite NewSetSprite(string name, params string[] sprites)
		{
			var set = Scenes.New(name, null, typeof(SpriteRenderer), typeof(SetSprite)).GetComponent<SetSprite>();
			// Each name becomes a placeholder sprite appended to Values in order, so index 0 is
			// the first name.
			foreach (var s in sprites) set.Values.Add(Sprite.Placeholder(s));
			return set;
		}

		[Fact]
		public void SetSpriteShowsTheIndexedVariantAndLinkedObjectsFollow()
		{
			var main = NewSetSprite("Flower", "red", "blue", "yellow");
			var linked = NewSetSprite("Leaf");
			// The Leaf has no sprites of its own but follows the main set's index.
			main.AdditionalGO.Add(linked.gameObject);
			Engine.Step();
			// Setting Index takes effect at once, without another step.
			main.Index = 2;
			Assert.Equal("yellow", main.GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("yellow", linked.GetComponent<SpriteRenderer>().sprite.name);
		}

		[Fact]
		public void SetSpriteRandomPicksAnotherVariantEachTime()
		{
			// The fixed seed makes the random picks the same on every run.
			UnityEngine.Random.InitState(7);
			var set = NewSetSprite("Flower", "a", "b", "c");
			set.Random = true;
			Engine.Step();
			for (int i = 0; i < 10; i++)
			{
				int before = set.Index;
				// Across ten calls SetRandom must never keep the current index and must show the
				// sprite it picked.
				set.SetRandom();
				Assert.NotEqual(before, set.Index);
				Assert.Equal(set.Values[set.Index], set.GetComponent<SpriteRenderer>().sprite);
			}
		}

		[Fact]
		public void SetSpriteOutOfRangeLeavesTheSpriteAndSetColorTints()
		{
			var set = NewSetSprite("Flower", "a");
			Engine.Step();
			set.Index = 0;
			// Index 5 is past the only sprite, so the one set by index 0 stays.
			set.Index = 5;
			Assert.Equal("a", set.GetComponent<SpriteRenderer>().sprite.name);
			var color = Scenes.New("Wall", null, typeof(SpriteRenderer), typeof(SetColor)).GetComponent<SetColor>();
			color.Values.AddRange(new[] { Color.white, new Color(0.5f, 0.2f, 0.1f) });
			color.Index = 1;
			Assert.Equal(new Color(0.5f, 0.2f, 0.1f), color.GetComponent<SpriteRenderer>().color);
		}

		[Fact]
		public void UICenterBetweenCentresBetweenTheAnchorsUnlessConstrained()
		{
			var canvas = Scenes.New("Canvas", null, typeof(RectTransform), typeof(Canvas));
			var left = Scenes.New("Left", canvas.transform, typeof(RectTransform));
			var right = Scenes.New("Right", canvas.transform, typeof(RectTransform));
			left.transform.position = new Vector3(100f, 50f, 0f);
			right.transform.position = new Vector3(500f, 80f, 0f);
			var center = Scenes.New("Center", canvas.transform, typeof(RectTransform), typeof(UICenterBetween));
			center.transform.position = new Vector3(0f, 10f, 0f);
			center.GetComponent<UICenterBetween>().Set("leftAnchor", left.GetComponent<RectTransform>()).Set("rightAnchor", right.GetComponent<RectTransform>());
			Engine.Step();
			// x is the midpoint of 100 and 500, that is 300; y stays at the center's own 10.
			Assert.Equal(new Vector3(300f, 10f, 0f), center.transform.position);

			var constraint = Scenes.New("Constraint", canvas.transform, typeof(RectTransform));
			constraint.transform.position = new Vector3(50f, 0f, 0f);
			center.GetComponent<UICenterBetween>().Set("constraintLeft", constraint.GetComponent<RectTransform>());
			right.transform.position = new Vector3(900f, 80f, 0f);
			center.GetComponent<UICenterBetween>().Invalidate();
			// With the left constraint set and the right anchor at 900, recalculating leaves x at
			// 300 instead of the new midpoint 500.
			Assert.Equal(300f, center.transform.position.x);
		}

		[Fact]
		public void SimpleSwitchShowsTheStateAndReportsTaps()
		{
			var canvas = Scenes.New("Canvas", null, typeof(RectTransform), typeof(Canvas));
			var sw = Scenes.New("SoundSwitch", canvas.transform, typeof(RectTransform), typeof(UISimpleSwitchBtn)).GetComponent<UISimpleSwitchBtn>();
			var on = Scenes.New("On", sw.transform, typeof(RectTransform), typeof(Image), typeof(Button));
			var off = Scenes.New("Off", sw.transform, typeof(RectTransform), typeof(Image), typeof(Button));
			var onIcon = Scenes.New("OnIcon", sw.transform, typeof(RectTransform), typeof(Image));
			sw.Set("toggleOn", on.GetComponent<Button>()).Set("toggleOff", off.GetComponent<Button>()).Set("indicatorOnIcon", onIcon.GetComponent<Image>());
			sw.btnsToSwitchOn = new Button[0];
			sw.btnsToSwitchOff = new Button[0];
			var reported = new List<bool>();
			// OnSwitched is assigned, so only this list records the switches.
			sw.OnSwitched = reported.Add;
			// The switch starts in its on state before the first tap.
			sw.Switch(true, true);
			Engine.Step();

			Commands.Tap(on);
			// Tapping On reports false, hides On, shows Off and halves the on icon's alpha;
			// tapping Off reports true and restores it.
			Assert.Equal(new[] { false }, reported);
			Assert.False(on.activeSelf);
			Assert.True(off.activeSelf);
			Assert.Equal(0.5f, onIcon.GetComponent<Image>().color.a);
			Commands.Tap(off);
			Assert.Equal(new[] { false, true }, reported);
			Assert.Equal(1f, onIcon.GetComponent<Image>().color.a);
		}

		[Fact]
		public void OnOffRaisesOnOrOffAndToggleOnlyWhenToggled()
		{
			var onOff = Scenes.New("Radio", null, typeof(OnOff)).GetComponent<OnOff>();
			var log = new List<string>();
			onOff.On.AddListener(() => log.Add("on"));
			onOff.Off.AddListener(() => log.Add("off"));
			onOff.OnToggle.AddListener(b => log.Add("toggle " + b));
			onOff.Toggle();
			onOff.SetOff();
			onOff.Toggle(false);
			// The first Toggle raises On and OnToggle(true); SetOff raises Off but no OnToggle;
			// Toggle(false) raises Off and then OnToggle(false).
			Assert.Equal(new[] { "on", "toggle True", "off", "off", "toggle False" }, log);
		}
	}
}
