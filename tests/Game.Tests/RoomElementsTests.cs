/*
 * Checks the house's furniture and room elements by sending "tap" and "drag" commands and reading
 * back animator states, sprite names, played clips and Freddy's parent transform, whose name tells
 * which seat anchor holds him. Most facts begin with Floor, whose result serves as the room Freddy
 * returns to when he leaves a seat. The helpers read animators and sprites by path, and Model
 * reads Freddy's character animator. Find throwing ArgumentException is used to check that an
 * object is hidden or gone. Each Engine.Run span is long enough for the animation or timer being
 * awaited.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs E1-E16: the furniture and room elements of the house, started from the player and used by taps and drags.</summary>
	public class RoomElementsTests : GameTest
	{
		static Animator Anim(string path) { return Find(path).GetComponent<Animator>(); }

		static string State(string path) { return Anim(path).CurrentStateName(); }

		/// <summary>
		/// Read on every use, so it always reflects Freddy's current character model.
		/// </summary>
		static Animator Model { get { return Freddy.CharacterModel.Animator; } }

		static string Sprite(string path) { return Find(path).GetComponent<SpriteRenderer>().sprite.name; }

		[Fact]
		public void E1_FreddySitsInTheTubReactsToRainAndColdWaterShakesOffAndLeavesAtCleanup()
		{
			var bathroom = Floor(2);
			// Dropped on the tub, Freddy is parented to its "Anker", sits with SitBath at 1, a
			// "splash_" clip plays and the foam on his model shows.
			Commands.Execute("drag Freddy 0.5 22.8");
			Engine.Run(0.5f);
			Assert.Equal("Anker", Freddy.transform.parent.name);
			Assert.Equal(1f, Model.GetFloat("SitBath"));
			Assert.Equal("SitBath", Model.CurrentStateName());
			Assert.Contains(AudioSource.Played, c => c.StartsWith("splash_"));
			Assert.True(Find("FreddyModel/Schaum1").activeInHierarchy);   // foamed up

			// The rain from the barrel washes the foam off within 2.5 seconds; the WarmKalt tap
			// plays a "cold_" clip.
			Commands.Execute("tap Fass");
			Assert.True(Find("Fass/Regen").activeSelf);
			Engine.Run(2.5f);
			Assert.Throws<System.ArgumentException>(() => Find("FreddyModel/Schaum1"));   // the rain washed the foam off
			Commands.Execute("tap WarmKalt");
			Assert.Contains(AudioSource.Played, c => c.StartsWith("cold_"));

			// Taken out of the tub, Freddy goes back under the bathroom with SitBath 0 and
			// OverrideScaling 0, plays "Shake" and gets a ShakeSplash child.
			Commands.Execute("drag Freddy -3 22");
			Engine.Run(0.2f);
			Assert.Equal(bathroom.transform, Freddy.transform.parent);
			Assert.Equal(0f, Model.GetFloat("SitBath"));
			Assert.Equal(0f, Freddy.OverrideScaling);
			Assert.Equal("Shake", Model.CurrentStateName());
			Assert.Equal(Freddy.transform, Find("ShakeSplash(Clone)").transform.parent);

			// back in the tub with the rain on, then down a floor: the tub lets Freddy go and turns the rain off
			Commands.Execute("drag Freddy 0.5 22.8");
			Assert.Equal("Anker", Freddy.transform.parent.name);
			// Going down a floor makes the tub release Freddy and switch the barrel's rain off.
			Commands.Execute("tap Bathroom/ButtonDown");
			Engine.Run(1);
			Assert.False(bathroom.GetComponentInChildren<Badewanne>().IsHasCharacter());
			Assert.False(bathroom.transform.Find("Badewanne/Fass").GetComponent<OnOff>().IsOn);
		}

		[Fact]
		public void E1_TheBathOutfitIsPutOnWhenTheBathroomStarts()
		{
			Floor(1);
			// The bath outfit is absent in the living room and is active once the bathroom has
			// started.
			Assert.Throws<System.ArgumentException>(() => Find("FreddyModel/BadehoseMesh"));
			Commands.Execute("tap LivingRoom/ButtonUp");
			Engine.Run(1);
			Assert.True(Find("FreddyModel/BadehoseMesh").activeInHierarchy);
		}

		[Fact]
		public void E2_FreddySleepsInTheBedDreamsAtNightAndATapWakesHimAndTheNextMakesTheBed()
		{
			var bedroom = Floor(3);
			// On the bed Freddy is parented to "Schlafplatz" and the Sleep bool is set at once;
			// the animator enters "Sleep" after one step. The sky is at night with sleep music,
			// and 3.1 seconds later the dream cloud and picture show "Traum".
			Commands.Execute("drag Freddy -3 35");
			Assert.Equal("Schlafplatz", Freddy.transform.parent.name);
			Assert.True(Model.GetBool("Sleep"));
			Engine.Step();
			Assert.Equal("Sleep", Model.CurrentStateName());
			Assert.False(Anim("Himmel").GetBool("Day"));
			Assert.Equal("sleep_music", Find("Bedroom/Musik").GetComponent<AudioSource>().clip.name);
			Engine.Run(3.1f);
			Assert.Equal("Traum", State("Traumwolke"));
			Assert.Equal("Traum", State("Traumbild"));

			// Cleared so that the wake-up sound is checked only against clips played after this
			// point.
			AudioSource.Played.Clear();
			// The first tap wakes Freddy: he plays "WakeUp", the blanket is rumpled, he returns to
			// the bedroom, day and the bedroom music come back, and the dream ends.
			Commands.Execute("tap Bett");
			Engine.Run(0.5f);
			Assert.Equal("WakeUp", Model.CurrentStateName());
			Assert.Contains("Freddy_wakeup", AudioSource.Played);
			Assert.Equal("Bett_zerwuehlt", Sprite("Bettdecke"));
			Assert.Equal(bedroom.transform, Freddy.transform.parent);
			Assert.False(Model.GetBool("Sleep"));
			Assert.True(Anim("Himmel").GetBool("Day"));
			Assert.Equal("Leer", State("Traumwolke"));
			Assert.Equal("bedroom_music", Find("Bedroom/Musik").GetComponent<AudioSource>().clip.name);

			// A tap on the bed with nobody in it makes the bed.
			Commands.Execute("tap Bett");
			Assert.Equal("Bett_gemacht", Sprite("Bettdecke"));

			// Leaving the floor while Freddy sleeps stops the music source; coming back plays it
			// again with the bedroom clip.
			Commands.Execute("drag Freddy -3 35");   // asleep, the floor is left: the sleep music stops, the floor's comes back
			var music = Find("Bedroom/Musik").GetComponent<AudioSource>();
			Commands.Execute("tap Bedroom/ButtonDown");
			Engine.Run(2);
			Assert.False(music.isPlaying);
			Commands.Execute("tap LivingRoom/ButtonUp");
			Engine.Run(2);
			Assert.True(music.isPlaying);
			Assert.Equal("bedroom_music", music.clip.name);
		}

		[Fact]
		public void E3_FreddyRidesTheBikeFasterWithEachTapOnThePedalsAndSlowsDown()
		{
			Floor(3);
			Commands.Execute("drag Freddy 3 35");
			Assert.Equal("Sattel", Freddy.transform.parent.name);
			Assert.True(Model.GetBool("Cicling"));
			Engine.Step();
			Assert.Equal("Cicling", Model.CurrentStateName());
			Assert.Equal("Faehrt", State("Rahmen"));
			// Three taps on the pedals lift the frame and mill speeds above 1.3 and Freddy's above
			// 1.1; after three seconds the frame is back at speed 1.
			for (int i = 0; i < 3; i++) Commands.Execute("tap Pedale");
			Assert.True(Anim("Rahmen").GetFloat("Speed") > 1.3f);
			Assert.True(Anim("Muehle").GetFloat("Speed") > 1.3f);
			Assert.True(Model.GetFloat("Speed") > 1.1f);
			Engine.Run(3);
			Assert.Equal(1f, Anim("Rahmen").GetFloat("Speed"));

			// Taken off the saddle, Freddy stops cycling and the frame shows "Steht".
			Commands.Execute("drag Freddy 0 34");
			Assert.False(Model.GetBool("Cicling"));
			Assert.Equal("Steht", State("Rahmen"));
		}

		[Fact]
		public void E2_E3_TheBedAndTheBikeTakeOneCharacterAtATime()
		{
			var bedroom = Floor(3);
			// Bonni is brought in as the bedroom's visitor and has three seconds to arrive.
			bedroom.SetVisitor(GameManager.Instance.GetCharacterFromPool(Character.CharacterNames.Bonni));
			Engine.Run(3);
			var bonni = bedroom.Visitor;
			Commands.Execute("drag Freddy 3 35");
			// The bike is taken, so Bonni dropped beside the rider stays on the floor. Likewise
			// Freddy is refused by a bed Bonni is in and does not sleep.
			Commands.Execute("drag Bonni 2 34.3");   // on the bike beside the rider
			Assert.Equal("Sattel", Freddy.transform.parent.name);
			Assert.Equal(bedroom.transform, bonni.transform.parent);

			Commands.Execute("drag Bonni -3 35");
			Commands.Execute("drag Freddy -3 35");
			Assert.Equal("Schlafplatz", bonni.transform.parent.name);
			Assert.Equal(bedroom.transform, Freddy.transform.parent);
			Assert.False(Model.GetBool("Sleep"));
		}

		[Fact]
		public void E4_TheRadioPlaysMusicAndFreddyDancesUntilItIsSwitchedOff()
		{
			Floor(1);
			// Switching the radio on makes Freddy dance and lowers the mixer's BackgroundMusic to
			// -10. After 1.1 seconds the radio's own clip plays and the main music stops;
			// switching off restores the main music.
			Commands.Execute("tap Radio");
			Assert.True(Anim("Radio").GetBool("on"));
			Assert.True(Model.GetBool("dance"));
			GameManager.Instance.Mixer.GetFloat("BackgroundMusic", out float level);
			Assert.Equal(-10f, level);
			Assert.Contains("radio_on", AudioSource.Played);
			Engine.Run(1.1f);
			Assert.True(Find("Radio").GetComponent<AudioSource>().isPlaying);
			Assert.Equal("radio_music", Find("Radio").GetComponent<AudioSource>().clip.name);
			Assert.False(GameManager.Instance.MainSound.isPlaying);

			Commands.Execute("tap Radio");
			Assert.False(Anim("Radio").GetBool("on"));
			Assert.False(Model.GetBool("dance"));
			Assert.False(Find("Radio").GetComponent<AudioSource>().isPlaying);
			Assert.True(GameManager.Instance.MainSound.isPlaying);
		}

		[Fact]
		public void E4_LeavingTheRoomSwitchesTheRadioOffAlsoAfterItWasOnceSwitchedOffByHand()
		{
			Floor(1);
			// Three taps leave the radio on; leaving the room must still switch it off and stop
			// its sound.
			Commands.Execute("tap Radio");
			Commands.Execute("tap Radio");
			Commands.Execute("tap Radio");
			Engine.Run(1.1f);
			Commands.Execute("tap LivingRoom/ButtonDown");
			Engine.Run(1);
			Assert.False(Object.FindObjectOfType<Radio>().isOn);
			Assert.False(Object.FindObjectOfType<Radio>().GetComponent<AudioSource>().isPlaying);
		}

		[Fact]
		public void E4_SwitchedOffBeforeTheMusicStartsTheRadioStaysSilent()
		{
			Floor(1);
			// Switched off within 1.2 seconds of being switched on, the radio never starts its
			// music and the main music keeps playing.
			Commands.Execute("tap Radio");
			Commands.Execute("tap Radio");
			Engine.Run(1.2f);
			Assert.False(Find("Radio").GetComponent<AudioSource>().isPlaying);
			Assert.True(GameManager.Instance.MainSound.isPlaying);
		}

		[Fact]
		public void E5_TheCuckooClockShowsAnotherAnimalEachTimeWithItsCall()
		{
			Floor(0);
			// Three seconds let any call the clock was making when the kitchen started finish
			// first.
			Engine.Run(3);   // the clock may have called by the time when the kitchen started
			var clock = Object.FindObjectOfType<CuckooClock>();
			clock.Minutes = 61;
			string last = null;
			for (int i = 0; i < 3; i++)
			{
				// Each tap opens the door within 0.1 second with exactly one animal, a different
				// one each time, and the last "kuckuck_" clip is that animal's name in lower case.
				int calls = AudioSource.Played.Count(c => c.StartsWith("kuckuck_"));
				Commands.Execute("tap Kuckucksuhr");
				Engine.Run(0.1f);
				Assert.Equal("Tuer auf", State("Kuckucksuhr/Tuer"));
				var shown = clock.Animals.Where(a => a.activeSelf).Select(a => a.name).ToList();
				Assert.Single(shown);
				Assert.NotEqual(last, shown[0]);
				Assert.Equal("kuckuck_" + shown[0].ToLowerInvariant(), AudioSource.Played.Last(c => c.StartsWith("kuckuck_")));
				last = shown[0];
				// A tap while the door is open is ignored, so after 2.1 seconds the door is shut
				// and exactly one call was added.
				Commands.Execute("tap Kuckucksuhr");   // busy until the door has closed
				Engine.Run(2.1f);
				Assert.Equal("Tuer zu", State("Kuckucksuhr/Tuer"));
				Assert.Equal(calls + 1, AudioSource.Played.Count(c => c.StartsWith("kuckuck_")));
			}
		}

		[Fact]
		public void E5_TheCuckooClockCallsByItselfWhenTheMinuteComes()
		{
			Program.Start();
			// On each load of the Inside scene, the clock's Minutes is set to 1 before the house
			// starts.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == Scenes.Inside) Object.FindObjectOfType<CuckooClock>().Minutes = 1;   // every minute is a full one
			};
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3);
			Commands.Execute("tap HouseDoor");
			// After entering the house the clock calls once by itself, and five seconds later the
			// door is closed again without a second call.
			Engine.Run(1.5f);
			Assert.Equal("Tuer auf", State("Kuckucksuhr/Tuer"));
			Assert.Single(AudioSource.Played, c => c.StartsWith("kuckuck_"));
			Engine.Run(5);   // once per minute only
			Assert.Equal("Tuer zu", State("Kuckucksuhr/Tuer"));
			Assert.Single(AudioSource.Played, c => c.StartsWith("kuckuck_"));
		}

		[Fact]
		public void E6_TheLampSwitchesTheRoomDarkAndLightAndIgnoresTapsWhileTheBulbSwings()
		{
			Floor(1);
			// A tap starts the bulb swinging and darkens the room. Taps during the swing are
			// ignored, and 0.6 seconds later a tap brings the light back.
			Commands.Execute("tap Lampe");
			Assert.Equal("LampeAnim", State("Birne"));
			Assert.True(Find("Lampe/Dunkel").activeSelf);
			Assert.Throws<System.ArgumentException>(() => Find("Lampe/Licht"));
			Commands.Execute("tap Lampe");
			Assert.True(Find("Lampe/Dunkel").activeSelf);
			Engine.Run(0.6f);
			Commands.Execute("tap Lampe");
			Assert.True(Find("Lampe/Licht").activeSelf);
			Assert.Throws<System.ArgumentException>(() => Find("Lampe/Dunkel"));
		}

		[Fact]
		public void E7_TheChestOpensOnTheBugDoingSomethingNewEachTime()
		{
			Floor(1);
			var bug = Find("Kommode/Bug");
			string last = null;
			for (int i = 0; i < 3; i++)
			{
				// Each opening plays "drawer_open" and the bug picks one of three actions, always
				// different from the last, with the clip "bug_" plus the state in lower case, such
				// as "bug_newspaper". Closing returns the bug to "Idle".
				Commands.Execute("tap Kommode");
				Engine.Run(0.6f);
				Assert.Equal("Auf", State("Kommode"));
				Assert.Contains("drawer_open", AudioSource.Played);
				string doing = bug.GetComponent<Animator>().CurrentStateName();
				Assert.Contains(doing, new[] { "Sleep", "Newspaper", "Wink" });
				Assert.NotEqual(last, doing);
				Assert.Equal("bug_" + doing.ToLowerInvariant(), bug.GetComponent<AudioSource>().clip.name);
				last = doing;
				Commands.Execute("tap Kommode");
				Engine.Run(0.6f);
				Assert.Equal("Zu", State("Kommode"));
				Assert.Contains("drawer_close", AudioSource.Played);
				Assert.Equal("Idle", bug.GetComponent<Animator>().CurrentStateName());
			}
		}

		[Fact]
		public void E8_TheOvenFiresUpAndHeatsTheEgg()
		{
			Floor(0);
			// The fire burns and the egg heats; after 2.1 seconds the fire is back at "Idle".
			Commands.Execute("tap Ofen");
			Assert.Equal("Brennen", State("Ofen/Feuer"));
			Assert.Equal("Heizen", State("Ofen/Ei"));
			Engine.Run(2.1f);
			Assert.Equal("Idle", State("Ofen/Feuer"));
		}

		[Fact]
		public void E9_ThePictureShowsTheNextImageOnEachTapAndStartsOverAfterTheLast()
		{
			Floor(1);
			Assert.Equal("Bild_Berg", Sprite("Bild"));
			// Starting from Berg, taps go Meer, Wald and back to Berg, with a "picture" sound each
			// time.
			foreach (var next in new[] { "Bild_Meer", "Bild_Wald", "Bild_Berg" })
			{
				Commands.Execute("tap Bild");
				Assert.Equal(next, Sprite("Bild"));
			}
			Assert.Equal(3, AudioSource.Played.Count(c => c == "picture"));
		}

		[Fact]
		public void E10_ACalledCharacterComesToVisitAndIsNotHomeWhileSomeoneVisits()
		{
			var room = Floor(1);
			// The call buttons only exist inside the opened phone, and there is none for Freddy.
			Assert.StartsWith("no active object", Commands.Execute("tap AnrufBonni"));   // the buttons are in the opened phone
			Commands.Execute("tap Telefon");
			Engine.Run(0.6f);
			Assert.Equal("Auf", State("Telefon"));
			Assert.Throws<System.ArgumentException>(() => Find("AnrufFreddy"));   // Freddy's own phone does not call him
			// Calling Bonni rings and shows her call; 3.6 seconds later she is the room's visitor,
			// the phone has closed and her button is gone.
			Commands.Execute("tap AnrufBonni");
			var phone = Find("Telefon").GetComponent<Telefon>();
			Assert.True(phone.IsCalling);
			Assert.True(Find("Telefon/Anruf_Bonni").activeSelf);
			Assert.Throws<System.ArgumentException>(() => Find("Telefon/Wolke/AnrufCitty"));
			Assert.Contains("phone_ring", AudioSource.Played);
			Engine.Run(3.6f);
			Assert.Equal("Bonni", room.Visitor.name);
			Assert.False(phone.IsCalling);
			Assert.Equal("Zu", State("Telefon"));
			Assert.Throws<System.ArgumentException>(() => Find("AnrufBonni"));
			Assert.Throws<System.ArgumentException>(() => Find("Telefon/Anruf_Bonni"));

			// With Bonni visiting, the Citty bubble shows. Calling Bonni now shows her not-home
			// picture and changes neither the visitor nor the closing of the phone.
			Commands.Execute("tap Telefon");
			Engine.Run(0.6f);
			Assert.True(Find("Telefon/Wolke/AnrufCitty").activeSelf);
			Commands.Execute("tap AnrufBonni");
			Assert.True(Find("Telefon/NichtDa_Bonni").activeSelf);
			Engine.Run(3.6f);
			Assert.Equal("Bonni", room.Visitor.name);
			Assert.Equal("Zu", State("Telefon"));
		}

		[Fact]
		public void E10_ALockedCharactersButtonLeadsToTheParentalGateAndCallsNobody()
		{
			var room = Floor(1);
			Commands.Execute("tap Telefon");
			Engine.Run(0.6f);
			// Citty and Doody show a lock and Bonni does not. Tapping a locked button opens the
			// parental gate instead of calling: nothing rings and no visitor arrives.
			Assert.True(Find("AnrufCitty/Schloss").activeSelf);
			Assert.True(Find("AnrufDoody/Schloss").activeSelf);
			Assert.Throws<System.ArgumentException>(() => Find("AnrufBonni/Schloss"));
			Commands.Execute("tap AnrufCitty");
			Engine.Run(1);
			Assert.True(Find("ParentAreaCanvas/ParentArea/Lock").activeInHierarchy);
			Assert.Throws<System.ArgumentException>(() => Find("Telefon/Anruf_Citty"));
			Assert.DoesNotContain("phone_ring", AudioSource.Played);
			Assert.Null(room.Visitor);
		}

		[Fact]
		public void E10_TheBoughtBundleUnlocksTheCallsOfCittyAndDoody()
		{
			Floor(1);
			// Buying the bundle through the product tag removes both locks, and Doody's call then
			// starts.
			StoreStandIn.ApproveNextPurchaseForTest("Bundle");
			SyteraProductTag.Bundle.Purchase();
			Engine.Run(0.2f);
			Commands.Execute("tap Telefon");
			Engine.Run(0.6f);
			Assert.Throws<System.ArgumentException>(() => Find("AnrufCitty/Schloss"));
			Assert.Throws<System.ArgumentException>(() => Find("AnrufDoody/Schloss"));
			Commands.Execute("tap AnrufDoody");
			Assert.True(Find("Telefon/Anruf_Doody").activeSelf);
		}

		[Fact]
		public void E11_TheBeachChairBreaksThrowsFreddyOffAndATapRepairsItAtOnce()
		{
			Floor(2);
			// Sitting in the beach chair for 3.5 seconds breaks it and throws Freddy to the
			// "Abwurf" point.
			Commands.Execute("drag Freddy 5 25");
			Assert.Equal("Sitz", Freddy.transform.parent.name);
			Assert.True(Model.GetBool("SitBeachchair"));
			Engine.Run(3.5f);
			Assert.Equal("Kaputt", State("Liegestuhl"));
			Assert.Equal(Find("Abwurf").transform.position, Freddy.transform.position);
			Assert.False(Model.GetBool("SitBeachchair"));

			// A broken chair takes nobody.
			Commands.Execute("drag Freddy 5 25");   // a broken chair takes nobody
			Assert.NotEqual("Sitz", Freddy.transform.parent.name);

			// Freddy is placed in front of the chair before the tap; the repair runs for about 2.6
			// seconds, after which the chair takes him again.
			Commands.Execute("drag Freddy 6 22");   // he stands in front of the chair
			Commands.Execute("tap Liegestuhl");
			Assert.Equal("Reparatur", State("Liegestuhl/Werkzeug"));
			Engine.Run(2.6f);
			Assert.Equal("Ganz", State("Liegestuhl"));
			Assert.Equal("Idle", State("Liegestuhl/Werkzeug"));
			Commands.Execute("drag Freddy 5 25");
			Assert.Equal("Sitz", Freddy.transform.parent.name);
		}

		[Fact]
		public void E12_FreddySitsInTheArmchairUntilHeIsTakenOut()
		{
			var room = Floor(1);
			// Seated in the armchair, Freddy gets OverrideScaling 2.28 and Sit 1. He stays at the
			// seat's origin for a full minute, and taken out he is back in the room, idle.
			Commands.Execute("drag Freddy 1.5 11");
			Assert.Equal("Sitz", Freddy.transform.parent.name);
			Assert.Equal(2.28f, Freddy.OverrideScaling);
			Engine.Run(0.5f);
			Assert.Equal(1f, Model.GetFloat("Sit"));
			Engine.Run(60f);   // no idle walks him off the seat
			Assert.Equal("Sit", Model.CurrentStateName());
			Assert.Equal("Sitz", Freddy.transform.parent.name);
			Assert.Equal(Vector3.zero, Freddy.transform.localPosition);
			Commands.Execute("drag Freddy -2 10");
			Engine.Run(0.5f);
			Assert.Equal(room.transform, Freddy.transform.parent);
			Assert.Equal(0f, Model.GetFloat("Sit"));
			Assert.Equal("Idle", Model.CurrentStateName());
		}

		[Fact]
		public void E13_TheLetterBoxSendsALetterFlyingAndFreddyIsPleased()
		{
			Floor(0);
			// The tap blocks further taps on the letter box. After 0.75 seconds the letter flies,
			// also blocked; 1.1 seconds later it rests at "BriefZiel" and accepts input. Hearts
			// appear on Freddy half a second after that and are gone within two seconds, when the
			// box takes taps again.
			Commands.Execute("tap Briefkasten");
			Assert.True(Find("Briefkasten").GetComponent<Interaction>().DisableInput);
			Engine.Run(0.75f);
			var letter = Find("Kitchen/Brief");
			Assert.True(letter.GetComponent<Letter>().DisableInput);
			Assert.Contains("letter_fly", AudioSource.Played);
			Engine.Run(1.1f);
			Assert.Equal(Find("BriefZiel").transform.position, letter.transform.position);
			Assert.False(letter.GetComponent<Letter>().DisableInput);
			Engine.Run(0.5f);
			Assert.Equal(Freddy.transform.position, Find("Kitchen/Hearts(Clone)").transform.position);
			Engine.Run(2);
			Assert.Throws<System.ArgumentException>(() => Find("Hearts(Clone)"));
			Assert.False(Find("Briefkasten").GetComponent<Interaction>().DisableInput);
		}

		[Fact]
		public void E14_TheMouseBubbleShowsTheBarsFoodAndGoesWhenTheMouseIsFed()
		{
			Floor(0);
			var food = Find("Essen").GetComponentInChildren<FoodUI>();
			// The mouse's bubble shows "Blase_" plus the bar's active food type, and tapping the
			// food slot does not change it.
			Assert.Equal("Blase_" + food.ItemContext.ActiveType, Sprite("Maus/Tutorial/Blase/Icon"));
			Commands.Execute("tap " + food.name);
			Assert.Equal("Blase_" + food.ItemContext.ActiveType, Sprite("Maus/Tutorial/Blase/Icon"));

			// Food dropped on the mouse is eaten: its tutorial is removed and saved as done, the
			// dropped food is gone and the slot count drops to 0.
			Commands.Execute("drag Essen 7 -2.5");
			Engine.Run(0.2f);
			Assert.Equal("Fressen", State("Maus"));
			Assert.Throws<System.ArgumentException>(() => Find("Maus/Tutorial"));
			Assert.Throws<System.ArgumentException>(() => Find("Essen(Clone)"));
			Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_" + TutorialConfig.TutorialType.Citty_Mouse_Lounge_Food));
			Assert.Equal(0, Find("Essen").GetComponent<ItemUI>().NumberOfItems);

			Commands.Execute("tap Maus");
			Assert.Contains("mouse", AudioSource.Played);
		}

		[Fact]
		public void E15_TheBugWindowOpensOnABugOfAColourThatFliesAndSitsDownWhenClosed()
		{
			Floor(1);
			var window = Object.FindObjectOfType<BugsWindow>();
			// Opening the window tints the bug with one of its colours and plays "window"; within
			// 0.6 seconds the bug flies, and closing the window makes it sit down.
			Commands.Execute("tap Kaeferfenster");
			Assert.True(Anim("Kaeferfenster").GetBool("open"));
			Assert.Contains(window.BugSprite.color, window.Colors);
			Assert.Contains("window", AudioSource.Played);
			Engine.Run(0.6f);
			Assert.True(Anim("Kaeferfenster/Kaefer").GetBool("Fly"));
			Assert.StartsWith("Flug", State("Kaeferfenster/Kaefer"));
			Commands.Execute("tap Kaeferfenster");
			Engine.Run(0.6f);
			Assert.False(Anim("Kaeferfenster/Kaefer").GetBool("Fly"));
			Assert.Equal("Sitzen", State("Kaeferfenster/Kaefer"));
		}

		[Fact]
		public void E16_TheBucketPlaysAnotherEffectPerTapButNotWhileOneRuns()
		{
			Floor(0);
			Commands.Execute("tap Eimer");
			var first = AudioSource.Played.Last(c => c.StartsWith("bucket_"));
			// A tap while an effect runs plays nothing, so only one "bucket_" clip exists. After
			// 1.1 seconds a tap plays a different one.
			Commands.Execute("tap Eimer");
			Assert.Single(AudioSource.Played, c => c.StartsWith("bucket_"));
			Engine.Run(1.1f);
			Commands.Execute("tap Eimer");
			var second = AudioSource.Played.Last(c => c.StartsWith("bucket_"));
			Assert.NotEqual(first, second);
			// Substring(7) drops "bucket_", so a clip "bucket_X" must have the matching
			// "Eimer/EffektX" particle playing.
			Assert.True(Find("Eimer/Effekt" + second.Substring(7)).GetComponent<ParticleSystem>().isPlaying);
		}

		[Fact]
		public void E16_FoodDroppedInTheBucketIsGoneAndFreesItsBarSlotOnce()
		{
			Floor(0);
			var slot = Find("Essen").GetComponent<ItemUI>();
			// Food dropped on the bucket disappears and the slot count goes to 0.
			Commands.Execute("drag Essen 5.5 -1.5");
			Engine.Run(0.2f);
			Assert.Throws<System.ArgumentException>(() => Find("Essen(Clone)"));
			Assert.Equal(0, slot.NumberOfItems);
		}
	}
}
