/*
 * Exercises the characters through the game itself: each test starts a level, acts through text
 * commands, fed touches or direct calls on the character model, advances the engine clock with
 * Engine.Run or Engine.Step, and then checks the active character's animator states and
 * parameters, the sounds recorded in AudioSource.Played and the objects found below the character.
 * Model and State look up GameManager.Instance.ActiveCharacter on every call, so they follow a
 * change of character. Hold and Release split one touch in two, so a test can check the state
 * while the finger is still down. Tests that check sounds clear AudioSource.Played just before the
 * action, so Contains sees only that action's sounds.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs C1-C15: the characters, their models and animators, and the items and objects that act on them.</summary>
	public class CharacterTests : GameTest
	{
		/// <summary>
		/// Returns the character of the level that Play starts; C1 expects its parent to be named
		/// Garden.
		/// </summary>
		static Character Garden()
		{
			Play();
			return GameManager.Instance.ActiveCharacter;
		}

		/// <summary>
		/// Returns the character after Floor(0); the tests that use it find the kitchen's food and
		/// drink icons, the Kitchen buttons and the tutorial bubble.
		/// </summary>
		static Character Kitchen()
		{
			Floor(0);
			return GameManager.Instance.ActiveCharacter;
		}

		/// <summary>
		/// Read anew on each use, so after C15 swaps the active character to Doody, Model and State
		/// address Doody's animator rather than Freddy's.
		/// </summary>
		static Animator Model { get { return GameManager.Instance.ActiveCharacter.CharacterModel.Animator; } }

		/// <summary>
		/// Layer 0 by default; other layers are reached by index, as the Mouth, Legs and Hairstyle
		/// checks do through GetLayerIndex.
		/// </summary>
		static string State(int layer = 0) { return Model.CurrentStateName(layer); }

		/// <summary>
		/// One second of engine time runs after the tap; tests call this before every drag of an
		/// item such as Essen, Trinken, Puppe, Kamm or Pyjama.
		/// </summary>
		static void OpenBar()
		{
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1);
		}

		/// <summary>
		/// Tests read NumberOfItems from the returned ItemUI to check that a used item left its
		/// slot at zero.
		/// </summary>
		static ItemUI Slot(string name) { return Commands.Find(name).GetComponent<ItemUI>(); }

		/// <summary>
		/// Counts by name among the character's transforms, so a leftover clone from an earlier
		/// effect would raise the count to 2 where a test expects 1.
		/// </summary>
		static int Below(Character c, string name) { return c.GetComponentsInChildren<Transform>().Count(t => t.name == name); }

		/// <summary>
		/// An effect counts only if it loops, carries the named clip and its source is still
		/// playing; the null checks skip effects without a file or clip instead of throwing.
		/// </summary>
		static bool Looping(string clip)
		{
			return AudioEffectManager.Instance.PlayingAudioEffects.Any(e => e.Loop && e.File != null && e.File.Clip != null && e.File.Clip.name == clip && e.Source.isPlaying);
		}

		/// <summary>Touches the world point and moves the finger to the others, without letting go.</summary>
		static void Hold(params Vector2[] points)
		{
			// All points are queued as held touches before the engine steps; stepping stops once
			// Input reports nothing pending, so the character has followed the whole path when
			// this returns, and no release is ever fed here.
			foreach (var p in points) Input.Feed(Camera.main.WorldToScreenPoint(p), true);
			while (Input.HasPendingInput) Engine.Step();
		}

		static void Release(Vector2 point)
		{
			// The touch ends at the given point; after the queue empties, one further Step runs,
			// so checks made right after Release see the frame that follows the release.
			Input.Feed(Camera.main.WorldToScreenPoint(point), false);
			while (Input.HasPendingInput) Engine.Step();
			Engine.Step();
		}

		[Fact]
		public void C1_TheLevelsCharacterShowsItsPoolModelThroughARenderTexture()
		{
			// The character and model asserted below belong to the pool: the level's sprite shows
			// the model's render texture rather than a model of its own.
			var freddy = Garden();
			var model = freddy.CharacterModel;
			Assert.Equal("Freddy", freddy.name);
			Assert.Equal("Garden", freddy.transform.parent.name);
			Assert.True(freddy.Sprite.enabled);
			Assert.Same(model, GameManager.Instance.Pool.Freddy);
			Assert.Same(model.Animator, freddy.Animator);
			Assert.True(model.transform.parent.gameObject.activeInHierarchy);
			Assert.Same(model.Rt, freddy.Sprite.sharedMaterial.GetTexture("_RenderTexture"));
			Assert.Same(model.Rt, model.RenderCamera.targetTexture);
			// The model is 0.6 times as wide as it is tall, and the render texture size follows
			// from that.
			Assert.Equal(0.6f, model.AspectRatio, 3);
			// Worked: 1024 * 0.6 = 614.4, cast to 614, halved by integer division to 307, beside a
			// height of 512.
			Assert.Equal((int)(1024 * 0.6f) / 2, model.Rt.width);
			Assert.Equal(512, model.Rt.height);
			// The sprite's width follows the same ratio: a y scale of 2 gives an x scale of 1.2.
			Assert.Equal(freddy.transform.localScale.y * 0.6f, freddy.transform.localScale.x, 3);
			Assert.Empty(Engine.Errors);   // his greeting smiled: his model ran before the garden handed it out
			// the other models wait inactive in the pool
			Assert.False(GameManager.Instance.Pool.Citty.gameObject.activeInHierarchy);
			Assert.False(GameManager.Instance.Pool.Bonnie.gameObject.activeInHierarchy);
			Assert.False(GameManager.Instance.Pool.Doody.gameObject.activeInHierarchy);
			// the pool hands out each character and shows or hides its model
			var doody = GameManager.Instance.Pool.GetCharacterSprite(Character.CharacterNames.Doody, false);
			Assert.Equal("Doody", doody.name);
			Assert.False(doody.CharacterModel.transform.parent.gameObject.activeSelf);
		}

		[Fact]
		public void C2_AGrabbedCharacterHangsAndLetGoFallsToTheGround()
		{
			var freddy = Garden();
			AudioSource.Played.Clear();
			// The finger starts on the character and passes (-1, 0) before resting at (0, 2); the
			// 0.001 distance check shows the character follows the finger exactly rather than
			// lagging behind it.
			Hold(freddy.transform.position, new Vector2(-1f, 0f), new Vector2(0f, 2f));
			Assert.True(freddy.IsDragging);
			Assert.Equal("Grab", State());
			Assert.True(Model.GetBool("Grab"));
			// Played was cleared just before the grab, so this sound comes from the grab itself.
			Assert.Contains("Freddy_hui", AudioSource.Played);
			Assert.True(Vector2.Distance(new Vector2(0f, 2f), freddy.transform.position) < 0.001f);
			Release(new Vector2(0f, 2f));
			Assert.False(Model.GetBool("Grab"));
			Engine.Run(1.5f);
			// After 1.5 s of falling from y = 2, the pivot has landed on the ground between -1.2
			// and -1.
			Assert.InRange(freddy.PivotPoint.y, -1.2f, -1f);
			Assert.Equal("Idle", State());
			// FallDown is back to 0 once the character has landed and stands idle.
			Assert.Equal(0f, Model.GetFloat("FallDown"));
		}

		[Fact]
		public void C2_DraggedDownIntoTheBarTheCharacterIsHeldAtTheBorder()
		{
			var freddy = Garden();
			// The finger goes down to y = -3.9, inside the bar, yet the character stops at -1.3.
			Hold(freddy.transform.position, new Vector2(1f, -3.9f));
			Assert.Equal(-1.3f, freddy.transform.position.y, 3);
			Release(new Vector2(1f, -3.9f));
		}

		[Fact]
		public void C3_LowerInTheLevelTheCharacterIsDrawnLarger()
		{
			var freddy = Garden();
			float atSpawn = freddy.transform.localScale.y;
			Commands.Execute("drag Freddy 0 2");
			Engine.Run(1.5f);
			float higher = freddy.transform.localScale.y;
			Assert.True(higher < atSpawn);
			// 2 (the character's scale) plus 0.5 at the bottom of the ground, 0 at its top
			Assert.Equal(2f + Mathf.Lerp(0.5f, 0f, (freddy.PivotPoint.y + 4f) / 3f), higher, 2);
			// The x scale follows the y scale by the model's 0.6 ratio at every height.
			Assert.Equal(higher * 0.6f, freddy.transform.localScale.x, 3);
		}

		static void ChooseFood(string food)
		{
			// The icon is checked before each tap, so a food already shown takes no tap; the food
			// cycles Apple, Peperoni, Fisch (as C10 shows), so reaching Fisch from Apple takes two
			// taps, and after three taps the loop stops without asserting.
			for (int i = 0; i < 3 && Commands.Find("EssenIcon(Clone)").GetComponent<UnityEngine.UI.Image>().sprite.name != food; i++)
				Commands.Execute("tap EssenIcon(Clone)");
		}

		[Fact]
		public void C4_FoodDroppedOnTheCharacterIsEatenWithTheTastesReaction()
		{
			var freddy = Kitchen();
			ChooseFood("Fisch");
			OpenBar();
			AudioSource.Played.Clear();
			// World point (-2, -1) is the drop point these tests use to land an item on the
			// character; C12 drops at (0.5, 2) and (6, -1) to miss it.
			Commands.Execute("drag Essen -2 -1");
			// Fish first makes the character react (ReactAnim 1) with the mouth layer off and the
			// eyes closed; only 1.1 s later does eating start, with the mouth layer at full
			// weight.
			Assert.Equal("React", State());
			Assert.Equal(1, Model.GetInteger("ReactAnim"));
			Assert.Equal(0f, Model.GetLayerWeight(Model.GetLayerIndex("Mouth")));
			Assert.True(freddy.CharacterModel.Eyes.GetBool("closed"));
			Engine.Run(1.1f);
			Assert.Equal("Eat", State());
			Assert.Equal(1f, Model.GetLayerWeight(Model.GetLayerIndex("Mouth")));
			Assert.Contains("Freddy_eat", AudioSource.Played);
			Assert.Equal(1, Below(freddy, "EatCrumbs(Clone)"));
			Assert.True(freddy.CharacterModel.transform.Find("LoeffelMesh").gameObject.activeSelf);
			// The crumbs sit 0.5 units above the character's position.
			Assert.Equal(new Vector3(0f, 0.5f, 0f), freddy.transform.Find("EatCrumbs(Clone)").position - freddy.transform.position);
			Assert.Empty(Object.FindObjectsOfType<Food>());
			// 2.3 s after the drop, the crumbs are gone and the spoon mesh is hidden again.
			Engine.Run(1.2f);
			Assert.Equal(0, Below(freddy, "EatCrumbs(Clone)"));
			Assert.False(freddy.CharacterModel.transform.Find("LoeffelMesh").gameObject.activeSelf);
		}

		[Fact]
		public void C4_ABusyCharacterEatsWithoutReacting()
		{
			Kitchen();
			// With Jump set, the food is still eaten (no Food object remains), but no reaction
			// plays and ReactAnim stays 0.
			Model.SetBool("Jump", true);
			OpenBar();
			Commands.Execute("drag Essen -2 -1");
			Assert.Equal("Jump", State());
			Assert.Equal(0, Model.GetInteger("ReactAnim"));
			Assert.Empty(Object.FindObjectsOfType<Food>());
		}

		[Fact]
		public void C4_EatingAgainWithinTheEffectTimeReplacesTheCrumbs()
		{
			var freddy = Kitchen();
			Model.Play("Eat", 0, 0f);
			Engine.Run(0.5f);
			// Timeline: the first Eat at 0 s, the second at 0.5 s. At 1.2 s, one crumbs object is
			// still present, so the second eat replaced the crumbs rather than adding to them; by
			// 1.7 s, 1.2 s after the second eat, they are gone.
			Model.Play("Eat", 0, 0f);
			Engine.Step();
			Assert.Equal(1, Below(freddy, "EatCrumbs(Clone)"));
			Engine.Run(0.7f);
			Assert.Equal(1, Below(freddy, "EatCrumbs(Clone)"));
			Engine.Run(0.5f);
			Assert.Equal(0, Below(freddy, "EatCrumbs(Clone)"));
		}

		[Fact]
		public void C4_ADrinkDroppedOnTheCharacterIsSippedAtHisMouth()
		{
			var freddy = Kitchen();
			OpenBar();
			AudioSource.Played.Clear();
			Commands.Execute("drag Trinken -2 -1");
			// One Step after the drop, the state is Drink while the Drink bool already reads
			// false.
			Engine.Step();
			Assert.Equal("Drink", State());
			Assert.False(Model.GetBool("Drink"));
			Assert.Contains("Freddy_sip", AudioSource.Played);
			// The Drink object sits 0.45 units above the character, compared in x and y only.
			Assert.Equal((Vector2)freddy.transform.position + new Vector2(0f, 0.45f), (Vector2)Object.FindObjectOfType<Drink>().transform.position);
			Engine.Run(1.6f);
			Assert.Equal("Idle", State());
		}

		[Fact]
		public void C5_StatesPlayTheCharactersSoundsAndALoopEndsWithItsState()
		{
			Garden();
			AudioSource.Played.Clear();
			// The happy sound loops while cuddle plays and stops within the 2 s that bring the
			// state back to Idle.
			Model.SetTrigger("cuddle");
			Engine.Step();
			Assert.Equal("cuddle", State());
			Assert.Contains("Freddy_happy", AudioSource.Played);
			Assert.True(Looping("Freddy_happy"));
			Engine.Run(2f);
			Assert.Equal("Idle", State());
			Assert.False(Looping("Freddy_happy"));
			Model.SetTrigger("WakeUp");
			Engine.Step();
			Assert.Contains("Freddy_wakeup", AudioSource.Played);
		}

		[Fact]
		public void C6_TheLevelGreetsAndAConfirmationClapsSmilesAndShowsStars()
		{
			Play();
			// Played is not cleared before Play, so this is the greeting sound the level starts
			// with.
			Assert.Contains("Freddy_hey", AudioSource.Played);
			Engine.Run(2.5f);
			// After 2.5 s, the greeting's smile is over.
			Assert.Equal(0f, Model.GetFloat("MouthPosition"));
			var freddy = GameManager.Instance.ActiveCharacter;
			AudioSource.Played.Clear();
			freddy.Level.ConfirmationEffect();
			Engine.Run(0.5f);
			Assert.Equal("clap", State());
			Assert.Contains("Freddy_clap", AudioSource.Played);
			// The confirmation's smile lasts: the mouth is at 1 after 0.5 s and back at 0 by 2 s
			// after the confirmation.
			Assert.Equal(1f, Model.GetFloat("MouthPosition"));
			var stars = Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name.StartsWith("ParticleStars")).ToList();
			Assert.Single(stars);
			// Exactly one star particle system is placed at the character's position.
			Assert.Equal(freddy.transform.position, stars[0].transform.position);
			Engine.Run(1.5f);
			Assert.Equal(0f, Model.GetFloat("MouthPosition"));
		}

		[Fact]
		public void C6_ASmileIsNotEndedByTheStopOfAnEarlierOne()
		{
			var freddy = Garden();
			Engine.Run(2.5f);
			freddy.Level.ConfirmationEffect();
			Engine.Run(1f);
			Hold(freddy.transform.position, new Vector2(0f, 2f));
			Engine.Run(1f);
			// Two seconds after the confirmation its smile would have ended, as C6 above shows;
			// the mouth is still at 1 because the grab's later smile is not cut short when the
			// earlier one stops.
			Assert.Equal(1f, Model.GetFloat("MouthPosition"));
			Release(new Vector2(0f, 2f));
			Engine.Run(1.5f);
			Assert.Equal(0f, Model.GetFloat("MouthPosition"));
		}

		[Fact]
		public void C7_IdlingTheCharacterPlaysVariantsAndWalksAlongThePath()
		{
			var freddy = Garden();
			var points = freddy.Level.MoveablePath.GetComponent<FindNearestPointOnPath>().Points.Select(p => (Vector2)p).ToList();
			var seen = new HashSet<string>();
			// At most 600 steps of 0.1 s, that is 60 s of game time; the loop ends early once Walk
			// has been seen and the state is back to Idle.
			for (int i = 0; i < 600 && !(seen.Contains("Walk") && State() == "Idle"); i++)
			{
				Engine.Run(0.1f);
				seen.Add(State());
			}
			Assert.Contains("Walk", seen);
			Assert.False(Model.GetBool("Walk"));
			// The walk ends with the pivot within 0.05 of one of the path's points, and the model
			// turned to a yaw of 180 degrees.
			Assert.Contains(points, p => Vector2.Distance(p, freddy.PivotPoint) <= 0.05f);
			Assert.Equal(180f, freddy.CharacterModel.transform.eulerAngles.y, 1);
		}

		[Fact]
		public void C7_OnATwoPointPathTheSecondWalkGoesToTheOtherEnd()
		{
			var freddy = Garden();
			// The path is replaced by two points 6 units apart at y = -2.5.
			freddy.Level.MoveablePath.points = new List<Vector3> { new Vector3(-3f, -2.5f, 0f), new Vector3(3f, -2.5f, 0f) };
			freddy.CharacterModel.Move();
			Engine.Run(3f);
			Assert.True(Vector2.Distance(new Vector2(-3f, -2.5f), freddy.PivotPoint) <= 0.05f);
			freddy.CharacterModel.Move();
			// The first Move reaches the left end within 3 s; the second goes to the other end, 6
			// units away, within 9 s.
			Engine.Run(9f);
			Assert.True(Vector2.Distance(new Vector2(3f, -2.5f), freddy.PivotPoint) <= 0.05f);
			Assert.False(Model.GetBool("Walk"));
		}

		[Fact]
		public void C8_ClothSetsAccessoriesAndSpecialAccessories()
		{
			var model = Garden().CharacterModel;
			Assert.False(model.transform.Find("Schaum1").gameObject.activeSelf);
			// Activating Schaum shows Schaum2, while Schaum1 stays as it was; the alpha is set
			// through the ControlAlpha on that object.
			model.SetSpecialAccesoirAktive("Schaum", true);
			model.SetSpecialAccesoirAlpha("Schaum", 0.5f);
			Assert.True(model.transform.Find("Schaum2").gameObject.activeSelf);
			Assert.Equal(0.5f, model.transform.Find("Schaum2").GetComponent<ControlAlpha>().Alpha);
			model.SetCloth("Badehose");
			Assert.Equal("Freddy_Badehose_Body", model.BodyMaterial.GetTexture("_MainTex").name);
			Assert.Equal(new Color(0.3f, 0.8f, 1f, 1f), model.PantsMaterial.GetColor("_Color"));
			Assert.True(model.IsAccesoirEnabled("Badehose"));
			Assert.True(model.transform.Find("BadehoseMesh").gameObject.activeSelf);
			// An unknown cloth name leaves the body texture of the previous cloth in place.
			model.SetCloth("Unbekannt");
			Assert.Equal("Freddy_Badehose_Body", model.BodyMaterial.GetTexture("_MainTex").name);
			// SetCharacterAccessoire with no argument disables the swim trunks accessory and hides
			// its mesh.
			model.SetCharacterAccessoire();
			Assert.False(model.IsAccesoirEnabled("Badehose"));
			Assert.False(model.transform.Find("BadehoseMesh").gameObject.activeSelf);
			Assert.False(model.IsAccesoirEnabled("Unbekannt"));
		}

		[Fact]
		public void C9_SitBathSitWakeUpAndHairStyleBlend()
		{
			var model = Garden().CharacterModel;
			int legs = Model.GetLayerIndex("Legs");
			// Sitting blends Sit to 1 and the Legs layer to full weight within 0.6 s, and standing
			// up blends both back to 0.
			model.Sitting(true);
			Engine.Run(0.6f);
			Assert.Equal(1f, Model.GetFloat("Sit"));
			Assert.Equal(1f, Model.GetLayerWeight(legs));
			Assert.Equal("Sit", State());
			model.Sitting(false);
			Engine.Run(0.6f);
			Assert.Equal(0f, Model.GetFloat("Sit"));
			Assert.Equal(0f, Model.GetLayerWeight(legs));
			model.SittingBathtube(true);
			Engine.Run(0.6f);
			Assert.Equal(1f, Model.GetFloat("SitBath"));
			Assert.Equal("SitBath", State());
			// SetRotation sets the model's local yaw, read back within 0.1 degrees.
			model.SetRotation(new Vector3(0f, 78f, 0f));
			Assert.Equal(78f, model.transform.localEulerAngles.y, 1);
			model.WakeUp();
			Engine.Step();
			Assert.Equal("WakeUp", State());
			// Links blends HairStyle to 3: after 0.1 s it is between 0.5 and 2.9, and it is at 3
			// after 0.5 s in total.
			model.SetHairStyle("Links");
			Engine.Run(0.1f);
			Assert.InRange(Model.GetFloat("HairStyle"), 0.5f, 2.9f);
			Engine.Run(0.4f);
			Assert.Equal(3f, Model.GetFloat("HairStyle"));
			model.SetHairStyle("Unbekannt");
			// After an unknown style, ResetHairStyle still brings the value back to 0 within 0.5
			// s.
			model.ResetHairStyle();
			Engine.Run(0.5f);
			Assert.Equal(0f, Model.GetFloat("HairStyle"));
		}

		[Fact]
		public void C10_TheBubbleShowsTheBarsFoodAndThenItsDrinkWhenTheCharacterIsFed()
		{
			var freddy = Kitchen();
			var bubble = freddy.Tutorial;
			ChooseFood("Apple");
			Assert.True(bubble.Bubble.activeInHierarchy);
			Assert.Equal("hint_Apple", bubble.Icon.sprite.name);
			Commands.Execute("tap EssenIcon(Clone)");
			// The bubble's hint follows the food icon: Apple, then Peperoni after a tap, then
			// Fisch after the bar has been opened.
			Assert.Equal("hint_Peperoni", bubble.Icon.sprite.name);
			OpenBar();
			Assert.True(bubble.Bubble.activeInHierarchy);
			Commands.Execute("tap EssenIcon(Clone)");
			Assert.Equal("hint_Fisch", bubble.Icon.sprite.name);
			Commands.Execute("drag Essen -2 -1");
			// Feeding stores 1 under this PlayerPrefs key and switches the hint to a drink, which
			// then follows the drink icon from Saft to Milch.
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_Freddy_Kitchen_Food"));
			Assert.True(bubble.Bubble.activeInHierarchy);
			Assert.Equal("hint_Saft", bubble.Icon.sprite.name);
			Commands.Execute("tap TrinkenIcon(Clone)");
			Assert.Equal("hint_Milch", bubble.Icon.sprite.name);
		}

		[Fact]
		public void C10_TheKitchensBubbleDoesNotFollowTheCharacterToAnotherFloor()
		{
			var bubble = Kitchen().Tutorial;
			Assert.True(bubble.Bubble.activeInHierarchy);
			// Going up a floor hides the kitchen's bubble within 2 s; coming back down shows it
			// again.
			Commands.Execute("tap Kitchen/ButtonUp");
			Engine.Run(2);
			Assert.False(bubble.Bubble.activeInHierarchy);
			Commands.Execute("tap LivingRoom/ButtonDown");
			Engine.Run(2);
			Assert.True(bubble.Bubble.activeInHierarchy);
		}

		[Fact]
		public void C11_SceneObjectsDriveTheirOwnAndTheCharactersAnimator()
		{
			var freddy = Garden();
			var bird = Commands.Find("Vogel").GetComponent<Animator>();
			Assert.Equal("Fliegen", bird.CurrentStateName());
			Commands.Execute("tap Fahne");
			// The flag's sprite changes one Step after the tap, not on the tap itself.
			Engine.Step();
			Assert.Equal("FahneMond", Commands.Find("Fahne").GetComponent<SpriteRenderer>().sprite.name);
			var flower = Commands.Find("Blume").GetComponent<Animator>();
			Commands.Execute("tap Blume");
			// The character winks at once on the flower's tap; the flower is closed after 0.5 s
			// and open again 1.2 s after the tap.
			Assert.Equal("wink", State());
			Engine.Run(0.5f);
			Assert.Equal("Zu", flower.CurrentStateName());
			Engine.Run(0.7f);
			Assert.Equal("Offen", flower.CurrentStateName());
			Commands.Execute("tap Trampolin");
			Engine.Step();
			Assert.Equal("Jump", State());
			// 2.2 s after the trampoline tap, the jump is over and the bird has moved from flying
			// to sitting.
			Engine.Run(2.2f);
			Assert.False(Model.GetBool("Jump"));
			Assert.Equal("Sitzen", bird.CurrentStateName());
			// the grab hides the hair layer while it lasts; each clap counts
			int hair = Model.GetLayerIndex("Hairstyle");
			Hold(freddy.transform.position, new Vector2(0f, 1f));
			Assert.Equal(0f, Model.GetLayerWeight(hair));
			Release(new Vector2(0f, 1f));
			Engine.Step();
			Assert.Equal(1f, Model.GetLayerWeight(hair));
			Engine.Run(1.5f);
			// The two claps come 1.2 s apart, and ClapCount reads 2 a step after the second.
			freddy.TriggerClapOnly();
			Engine.Run(1.2f);
			freddy.TriggerClapOnly();
			Engine.Step();
			Assert.Equal(2, Model.GetInteger("ClapCount"));
		}

		[Fact]
		public void C12_TheDollOnTheCharacterCuddlesForAWhileAndReleasesItsSlotOnce()
		{
			var freddy = Garden();
			OpenBar();
			var slot = Slot("Puppe");
			Commands.Execute("drag Puppe -2 -1");
			// 0.3 s after the drop, the doll cuddles, shows its mesh on the model and places one
			// hearts and one heart cloud below the character.
			Engine.Run(0.3f);
			Assert.Equal("cuddle", State());
			Assert.True(freddy.CharacterModel.transform.Find("PuppeMesh").gameObject.activeSelf);
			Assert.Equal(1, Below(freddy, "Herzen(Clone)"));
			Assert.Equal(1, Below(freddy, "Herzwolke(Clone)"));
			// 2.8 s after the drop, the effect component, the doll mesh and both extras are gone,
			// and the slot reads 0.
			Engine.Run(2.5f);
			Assert.Empty(Object.FindObjectsOfType<ItemEffectCharacter>());
			Assert.False(freddy.CharacterModel.transform.Find("PuppeMesh").gameObject.activeSelf);
			Assert.Equal(0, Below(freddy, "Herzen(Clone)"));
			Assert.Equal(0, Below(freddy, "Herzwolke(Clone)"));
			Assert.Equal(0, slot.NumberOfItems);
		}

		[Fact]
		public void C12_AnotherItemsExtraDoesNotStandInForTheDollsHeartCloud()
		{
			var freddy = Garden();
			// an extra that another item spawned at the same index
			new GameObject("Noten(Clone)").AddComponent<ItemEffectCharacterSpawnObj>().id = 0;
			OpenBar();
			Commands.Execute("drag Puppe -2 -1");
			Engine.Run(0.3f);
			// An ItemEffectCharacterSpawnObj with id 0 already exists under another name, and the
			// doll still places its own heart cloud.
			Assert.Equal(1, Below(freddy, "Herzwolke(Clone)"));
		}

		[Fact]
		public void C12_DraggedOffTheCharacterTheDollsPreviewStops()
		{
			var freddy = Garden();
			OpenBar();
			// Dropped at (0.5, 2), away from the character: no hearts appear, the doll mesh stays
			// hidden, and 3 s later the slot still reads 0.
			Commands.Execute("drag Puppe 0.5 2");
			Assert.Equal(0, Below(freddy, "Herzen(Clone)"));
			Assert.False(freddy.CharacterModel.transform.Find("PuppeMesh").gameObject.activeSelf);
			Engine.Run(3f);
			Assert.Equal(0, Below(freddy, "Herzen(Clone)"));
			Assert.Equal(0, Slot("Puppe").NumberOfItems);
		}

		[Fact]
		public void C12_GrabbingTheCharacterStopsTheEffectAndAJumpingCharacterGetsNone()
		{
			var freddy = Garden();
			OpenBar();
			Commands.Execute("drag Puppe -2 -1");
			Engine.Run(0.3f);
			// Tapping the character during the cuddle removes the effect and the doll mesh within
			// one Step.
			Commands.Execute("tap Freddy");
			Engine.Step();
			Assert.Empty(Object.FindObjectsOfType<ItemEffectCharacter>());
			Assert.False(freddy.CharacterModel.transform.Find("PuppeMesh").gameObject.activeSelf);
			Assert.Equal(0, Slot("Puppe").NumberOfItems);
			Engine.Run(2f);
			// dropped away from the character, so no preview plays while dragging
			Model.SetBool("Jump", true);
			Commands.Execute("drag Puppe 6 -1");
			Engine.Run(0.3f);
			Assert.NotEqual("cuddle", State());
			Assert.Empty(Object.FindObjectsOfType<ItemEffectCharacter>());
			Assert.Equal(0, Slot("Puppe").NumberOfItems);
		}

		[Fact]
		public void C13_ThePyjamaDressesTheCharacterUntilTheLevelIsLeft()
		{
			var freddy = Garden();
			var icon = Commands.Find("PyjamaIcon(Clone)").GetComponent<PyjamaUI>();
			// ActivePyjama is read before the drop; the drop dresses the character in that
			// pyjama's cloth and plays that pyjama's clip.
			int active = icon.Pyjamas.ActivePyjama;
			string cloth = icon.Pyjamas.CharacterClothName[active];
			OpenBar();
			AudioSource.Played.Clear();
			Commands.Execute("drag Pyjama 1 1");
			Assert.Equal("Freddy_" + cloth + "_Body", freddy.CharacterModel.BodyMaterial.GetTexture("_MainTex").name);
			Assert.True(freddy.CharacterModel.IsAccesoirEnabled("Schlafmuetze"));
			Assert.Contains(icon.Pyjamas.Clips[active].name, AudioSource.Played);
			// The index toggles between the two pyjamas: 0 becomes 1, and 1 becomes 0.
			Assert.Equal((active + 1) % 2, icon.Pyjamas.ActivePyjama);
			Engine.Step();
			Assert.Empty(Object.FindObjectsOfType<Pyjama>());
			Commands.Execute("drag Pyjama 1 1");   // the slot is free again: the other pyjama
			Assert.Equal("Freddy_" + icon.Pyjamas.CharacterClothName[(active + 1) % 2] + "_Body", freddy.CharacterModel.BodyMaterial.GetTexture("_MainTex").name);
			// Leaving through the house door restores the default body texture within 3 s.
			Commands.Execute("tap HouseDoor");
			Engine.Run(3);
			Assert.Equal("Freddy_Default_Body", freddy.CharacterModel.BodyMaterial.GetTexture("_MainTex").name);
		}

		[Fact]
		public void C14_TheCombSwipedUpOverTheCharacterSetsTheHairStyle()
		{
			Garden();
			OpenBar();
			AudioSource.Played.Clear();
			// The drag goes to (-2, 2), ending with HairStyle at 1, a sound whose name starts with
			// kamm, no Kamm object left and an empty slot.
			Commands.Execute("drag Kamm -2 2");
			Engine.Run(0.5f);
			Assert.Equal(1f, Model.GetFloat("HairStyle"));
			Assert.Contains(AudioSource.Played, c => c.StartsWith("kamm"));
			Assert.Empty(Object.FindObjectsOfType<Kamm>());
			Assert.Equal(0, Slot("Kamm").NumberOfItems);
		}

		[Fact]
		public void C14_ACombTakenOutOfTheBarOverTheCharacterWaitsForASwipe()
		{
			var freddy = Garden();
			OpenBar();
			float hair = Model.GetFloat("HairStyle");
			var slot = Commands.Find("Kamm");
			var from = UIInput.ScreenPoint(slot);
			UIInput.BeginDrag(slot, from);
			// The comb moves only from 0.5 to 0.6 above the character, with the touch fed as held
			// and no end of drag, so the Kamm object stays and HairStyle keeps its value.
			foreach (var w in new[] { new Vector2(0f, 0.5f), new Vector2(0f, 0.6f) })
			{
				var p = (Vector2)Camera.main.WorldToScreenPoint((Vector2)freddy.transform.position + w);
				UIInput.Drag(slot, p);
				Input.Feed(p, true);
				Engine.Step();
			}
			Assert.NotNull(Object.FindObjectOfType<Kamm>());
			Engine.Run(0.5f);
			Assert.Equal(hair, Model.GetFloat("HairStyle"));
		}

		[Fact]
		public void C15_OnTheHighStrikerFreddyHitsNormalAndDragsOff()
		{
			var freddy = Garden();
			var lukas = Commands.Find("Lukas").GetComponent<Animator>();
			// Dropped at (4.5, 0), Freddy is parented to Anchor at a y scale of 1.5, with the
			// Lukas bool set and the hammer mesh shown.
			Commands.Execute("drag Freddy 4.5 0");
			Assert.Equal("Anchor", freddy.transform.parent.name);
			Assert.True(Model.GetBool("Lukas"));
			Assert.Equal(1.5f, freddy.transform.localScale.y, 3);
			Assert.True(freddy.CharacterModel.transform.Find("HammerTeil1Mesh").gameObject.activeSelf);
			Commands.Execute("tap BeatZone");
			Assert.Equal("LukasBeat", State());
			// Half a second after the tap on BeatZone, Lukas plays the normal hit; the clap
			// follows at 1.3 s and the waiting pose at 2.5 s.
			Engine.Run(0.5f);
			Assert.Equal("normal", lukas.CurrentStateName());
			// at the end of the hit the character claps with stars, and goes back to the waiting pose
			Engine.Run(0.8f);
			Assert.Equal("clap", State());
			Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("ParticleStars"));
			Engine.Run(1.2f);
			Assert.Equal("LukasIdle", State());
			// Dragged away to (-2, 0), the character returns to the Garden parent, the hammer mesh
			// is hidden and BeatZone is deactivated.
			Commands.Execute("drag Freddy -2 0");
			Assert.False(Model.GetBool("Lukas"));
			Assert.Equal("Garden", freddy.transform.parent.name);
			Assert.False(freddy.CharacterModel.transform.Find("HammerTeil1Mesh").gameObject.activeSelf);
			Assert.False(Commands.Find("Lukas").transform.Find("BeatZone").gameObject.activeSelf);
		}

		[Fact]
		public void C15_DoodyHitsStrongRingsTheBellAndClaps()
		{
			var freddy = Garden();
			var level = freddy.Level;
			// The level is cleaned up before Doody is set as its character; after 1 s of engine
			// time, ActiveCharacter is Doody, so Model now reads Doody's animator.
			level.CleanUpLevel();
			level.SetCharacter(GameManager.Instance.GetCharacterFromPool(Character.CharacterNames.Doody));
			Engine.Run(1f);
			Assert.Equal("Doody", GameManager.Instance.ActiveCharacter.name);
			Commands.Execute("drag Doody 4.5 0");
			AudioSource.Played.Clear();
			Commands.Execute("tap BeatZone");
			// Doody's hit plays strong, with the Lukas and bell sounds and the bell's Ring state
			// within 0.5 s, the gong by 0.8 s and the clap by 1.8 s.
			Engine.Run(0.5f);
			var lukas = Commands.Find("Lukas").GetComponent<Animator>();
			Assert.Equal("strong", lukas.CurrentStateName());
			Assert.Contains("lukas_strong", AudioSource.Played);
			Assert.Contains("glocke", AudioSource.Played);
			Assert.Equal("Ring", Commands.Find("Glocke").GetComponent<Animator>().CurrentStateName());
			Engine.Run(0.3f);
			Assert.Contains("gong", AudioSource.Played);
			Engine.Run(1f);
			Assert.Equal("clap", State());
		}
	}
}
