/*
 * Builds the house's furniture at runtime. Furnish picks one builder by the floor's name; any
 * other name, such as "Garden", gets nothing. Each builder makes touchable sprites through Piece,
 * fills in the furniture component's fields, and builds its animator states and transitions in
 * code. It uses the helpers Animator, BoolStates, TriggerState, Player and OnOffSwitch, which
 * reuse a component already on the object before adding one. The kitchen reads heartsPrefab's
 * ParticleSystem, so RegisterFurnitureAssets must run before Furnish builds the kitchen, or that
 * line dereferences null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The house's furniture and room elements, floor by floor: the kitchen (oven, cuckoo clock, bucket, letter box, mouse), the
	/// living room (radio, lamp, picture, armchair, chest of drawers with its bug, bug window, phone), the bathroom
	/// (bathtub with rain barrel and water tap, beach chair) and the bedroom (bed with day and night, exercise bike).
	/// Taps the code leaves to the inspector (Element.ClickAction, Interaction.Click) and animation events (ClipEvent)
	/// are wired here as the scene would wire them.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Shared particle templates, null until RegisterFurnitureAssets runs; the builders hand
		/// them to furniture instead of making a copy per piece.
		/// </summary>
		static GameObject splashPrefab, heartsPrefab, bathBubblesPrefab;

		static void RegisterFurnitureAssets()
		{
			// The splash spawned when the bath is shaken removes itself after one second, set on
			// the next line.
			splashPrefab = Prefab("ShakeSplash", typeof(ParticleSystem), typeof(AutoDestroy));
			splashPrefab.GetComponent<AutoDestroy>().LifeTime = 1f;
			heartsPrefab = Prefab("Hearts", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			// Bath bubbles get a longer lifetime of three seconds, set on the next line.
			bathBubblesPrefab = Prefab("BathBubbles", typeof(ParticleSystem), typeof(AutoDestroy));
			bathBubblesPrefab.GetComponent<AutoDestroy>().LifeTime = 3f;
		}

		static void Furnish(Level floor)
		{
			// Names are matched exactly, case included; a floor named "kitchen" would stay empty.
			switch (floor.name)
			{
				case "Kitchen": FurnishKitchen(floor); break;
				case "LivingRoom": FurnishLivingRoom(floor); break;
				case "Bathroom": FurnishBathroom(floor); break;
				case "Bedroom": FurnishBedroom(floor); break;
			}
		}

		/// <summary>A piece of furniture: a blank sprite with a box collider to touch.</summary>
		static GameObject Piece(string name, Transform parent, Vector3 localPosition, Vector2 size, params Type[] components)
		{
			// NewSprite may already add a BoxCollider2D when it is passed in components.
			var go = NewSprite(name, parent, localPosition, components);
			// Reusing an existing collider keeps one box per piece, so the given size applies to
			// the box that takes the touches.
			var box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
			box.size = size;
			return go;
		}

		static Animator Animator(GameObject go)
		{
			// Shared by every builder so that a second call on the same object returns the same
			// Animator rather than adding one.
			return go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
		}

		/// <summary>Two looping states switched by a bool.</summary>
		static Animator BoolStates(GameObject go, string param, string off, string on)
		{
			var a = Animator(go);
			// Both states loop, so the object stays in whichever one it is in until the bool
			// flips; setting true moves off to on, false moves back.
			a.AddState(off, loop: true);
			a.AddState(on, loop: true);
			a.AddTransition(off, on, boolName: param, boolValue: true);
			a.AddTransition(on, off, boolName: param, boolValue: false);
			return a;
		}

		/// <summary>An idle state and a short one that a trigger starts.</summary>
		static Animator TriggerState(GameObject go, string trigger, string state, float length, params StateMachineBehaviour[] behaviours)
		{
			var a = Animator(go);
			a.AddState("Idle", loop: true);
			// The short state passes loop false and names Idle as its follow-up, so after `length`
			// seconds it goes back to Idle without needing a transition.
			a.AddState(state, 0, length, false, "Idle", behaviours);
			// The trigger is the only way in; a trigger set while the short state runs waits in
			// the Animator until Idle is reached again.
			a.AddTransition("Idle", state, trigger: trigger);
			return a;
		}

		static PlayAudio Player(GameObject go, AudioClip clip = null)
		{
			// Reuses an existing PlayAudio so several calls on one object share a single player.
			var pa = go.GetComponent<PlayAudio>() ?? go.AddComponent<PlayAudio>();
			// The clip is overwritten even when none is passed: Player(go) on an object that
			// already had a clip leaves it with null.
			pa.AudioClip = clip;
			return pa;
		}

		/// <summary>A switch to tap (OnOff toggled by its Interaction) that shows a child while it is on.</summary>
		static OnOff OnOffSwitch(GameObject go, Vector3 localPosition, string shownWhenOn)
		{
			// A placeholder sprite named after the object is added only when there is no renderer,
			// so an existing look is kept.
			if (go.GetComponent<SpriteRenderer>() == null) go.AddComponent<SpriteRenderer>().sprite = Sprite.Placeholder(go.name);
			go.transform.localPosition = localPosition;
			(go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>()).size = new Vector2(1f, 1f);
			var onOff = go.GetComponent<OnOff>() ?? go.AddComponent<OnOff>();
			// Events are created only when missing, so listeners already on an existing OnOff
			// survive.
			onOff.On = onOff.On ?? new OnEvent();
			onOff.Off = onOff.Off ?? new OffEvent();
			onOff.OnToggle = onOff.OnToggle ?? new ToggleEvent();
			// The shown child sits one unit below the switch and starts hidden.
			var shown = NewSprite(shownWhenOn, go.transform, new Vector3(0f, -1f, 0f));
			shown.SetActive(false);
			// On shows the child and Off hides it. A second call on the same object adds a second
			// child and a second Toggle listener, so one tap would then toggle twice.
			onOff.On.AddPersistentListener(shown, "SetActive", true);
			onOff.Off.AddPersistentListener(shown, "SetActive", false);
			(go.GetComponent<Interaction>() ?? go.AddComponent<Interaction>()).Click.AddPersistentListener(onOff, "Toggle");
			return onOff;
		}

		// ---- kitchen: oven, cuckoo clock, bucket, letter box, mouse (fed with the kitchen bar's food)

		static void FurnishKitchen(Level floor)
		{
			// The oven's tap (ClickAction) runs Run, which drives the two child animators by their
			// triggers "fire" and "heizen".
			var oven = Piece("Ofen", floor.transform, new Vector3(-4f, 0f, 0f), new Vector2(2f, 2f), typeof(Ofen)).GetComponent<Ofen>();
			oven.Fire = TriggerState(NewSprite("Feuer", oven.transform, new Vector3(0f, -0.5f, 0f)), "fire", "Brennen", 2f);
			oven.Egg = TriggerState(NewSprite("Ei", oven.transform, new Vector3(0f, 0.5f, 0f)), "heizen", "Heizen", 2f);
			oven.ClickAction.AddPersistentListener(oven, "Run");

			var clock = Piece("Kuckucksuhr", floor.transform, new Vector3(-4f, 3.2f, 0f), new Vector2(1.5f, 2f), typeof(CuckooClock)).GetComponent<CuckooClock>();
			// The door carries the OnStateListener that the clock reads, and the OnStateTrigger on
			// "Tuer auf" is its partner.
			var door = NewSprite("Tuer", clock.transform, new Vector3(0f, 0.5f, 0f), typeof(Animator), typeof(OnStateListener));
			var comeOut = ScriptableObject.CreateInstance<OnStateTrigger>();
			var doorAnimator = door.GetComponent<Animator>();
			doorAnimator.AddState("Tuer zu", loop: true);
			// The open state lasts two seconds and falls back to "Tuer zu" by itself; only trigger
			// "tab" opens it.
			doorAnimator.AddState("Tuer auf", 0, 2f, false, "Tuer zu", comeOut);
			doorAnimator.AddTransition("Tuer zu", "Tuer auf", trigger: "tab");
			clock.Door = doorAnimator;
			clock.stateListenerAnimalComeOut = door.GetComponent<OnStateListener>();
			// Animals and AnimalClips are appended in the same order, so index i pairs an animal
			// with its call; "Vogel" gets the clip "kuckuck_vogel". Each animal starts hidden.
			foreach (var animal in new[] { "Vogel", "Frosch", "Katze" })
			{
				var go = NewSprite(animal, door.transform, new Vector3(0f, 0.3f, 0f));
				go.SetActive(false);
				clock.Animals.Add(go);
				clock.AnimalClips.Add(Clip("kuckuck_" + animal.ToLowerInvariant(), 1.5f));
			}
			clock.Minutes = 15;

			var bucket = Piece("Eimer", floor.transform, new Vector3(5.5f, -1.5f, 0f), new Vector2(1.5f, 1.5f), typeof(Bucket)).GetComponent<Bucket>();
			bucket.OnParticlePaly = new ParticlePlayEvent();
			// Two effects, Effekt0 and Effekt1, each paired by index with bucket_0 and bucket_1.
			for (int i = 0; i < 2; i++)
			{
				bucket.Particles.Add(New("Effekt" + i, bucket.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
				bucket.AudioClips.Add(Clip("bucket_" + i, 1f));
			}

			var box = Piece("Briefkasten", floor.transform, new Vector3(-6f, 2.5f, 0f), new Vector2(1.5f, 1.5f), typeof(Interaction), typeof(Animator), typeof(LetterBox)).GetComponent<LetterBox>();
			// The letter is a child of the box and hidden until the box's animation brings it out.
			var letter = Piece("Brief", box.transform, Vector3.zero, new Vector2(1f, 0.7f), typeof(Letter)).GetComponent<Letter>();
			// The letter gets the prefab's own ParticleSystem, not a copy.
			letter.HeartParticle = heartsPrefab.GetComponent<ParticleSystem>();
			letter.gameObject.SetActive(false);
			// BriefZiel hangs on the floor, not on the box, so it stays at (-4, -2.5) in floor
			// space whatever the box does.
			box.StartPos = New("BriefZiel", floor.transform).transform;
			box.StartPos.localPosition = new Vector3(-4f, -2.5f, 0f);
			box.Duration = 1f;
			box.AdditionalMaxHeight = 1.5f;
			// The curve rises from 0 to 1 at the halfway point and back to 0 at the end, so the
			// value is highest mid-flight.
			box.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			box.audioClipFlyLetter = Clip("letter_fly", 1f);
			var boxAnimator = box.GetComponent<Animator>();
			// Trigger "letter" starts a chain that returns to Idle by itself: Klappe 0.5 s, Raus
			// 0.2 s, Fliegen 1 s, Danke 0.5 s, so 2.2 s in all. Each step calls the named method
			// on the box through ClipEvent.
			boxAnimator.AddState("Idle", loop: true);
			boxAnimator.AddState("Klappe", 0, 0.5f, false, "Raus", ClipEvent.Of("AnimationSayPlayFlySound"));
			boxAnimator.AddState("Raus", 0, 0.2f, false, "Fliegen", ClipEvent.Of("InitLetter"));
			// Fliegen lasts one second, the same as box.Duration.
			boxAnimator.AddState("Fliegen", 0, 1f, false, "Danke", ClipEvent.Of("ConfirmationEffect"));
			boxAnimator.AddState("Danke", 0, 0.5f, false, "Idle", ClipEvent.Of("SetParticle"));
			boxAnimator.AddTransition("Idle", "Klappe", trigger: "letter");
			// the box is a button that brings the letter: the inspector wires its tap to SetLetter
			box.GetComponent<Interaction>().Click.AddPersistentListener(box, "SetLetter", letter);

			var mouse = Piece("Maus", floor.transform, new Vector3(7f, -2.5f, 0f), new Vector2(1f, 1f), typeof(Mouse), typeof(Interaction), typeof(Animator), typeof(TutorialManager)).GetComponent<Mouse>();
			// The mouse's eating animation is started by trigger "Eat" and returns to Idle after
			// one second.
			TriggerState(mouse.gameObject, "Eat", "Fressen", 1f);
			mouse.Clip = Clip("mouse", 0.5f);
			// A tap plays the mouse clip through the PlayAudio that Player adds with that clip.
			mouse.GetComponent<Interaction>().Click.AddPersistentListener(Player(mouse.gameObject, mouse.Clip), "AudioPlay");
			// the food of this floor's content bar (its bar slot shows which food is selected); the bubble shows that food
			foreach (var config in floor.Config.NavigationBar)
				if (config != null && config.Prefab != null && config.Prefab.GetComponent<Food>() != null) { mouse.itemConfigForFood = config; break; }
			// This step is added even when no food is found; it then carries no sprites.
			var step = new TutorialManager.CharacterTutorialElement { Type = TutorialConfig.TutorialType.Citty_Mouse_Lounge_Food };
			// Stays null if the floor's bar had no food entry or that entry has no icon.
			var foodUi = mouse.itemConfigForFood != null && mouse.itemConfigForFood.PrefabIcon != null ? mouse.itemConfigForFood.PrefabIcon.GetComponent<FoodUI>() : null;
			if (foodUi != null && foodUi.ItemContext != null)
				foreach (var type in foodUi.ItemContext.FoodTypes) step.Sprites.Add(Sprite.Placeholder("Blase_" + type.MyType));
			mouse.GetComponent<TutorialManager>().CharacterTutorialElements.Add(step);
			var tutorial = New("Tutorial", mouse.transform, typeof(CharacterTutorial)).GetComponent<CharacterTutorial>();
			// The bubble floats 1.2 units above the mouse, and the icon is a child of the bubble
			// so it moves with it.
			tutorial.transform.localPosition = new Vector3(0f, 1.2f, 0f);
			tutorial.Bubble = NewSprite("Blase", tutorial.transform, Vector3.zero);
			tutorial.Icon = NewSprite("Icon", tutorial.Bubble.transform, Vector3.zero).GetComponent<SpriteRenderer>();
		}

		// ---- living room: radio, lamp, picture, armchair, chest of drawers, bug window, phone

		static void FurnishLivingRoom(Level floor)
		{
			var radio = Piece("Radio", floor.transform, new Vector3(-4f, 3f, 0f), new Vector2(1.5f, 1f), typeof(Radio)).GetComponent<Radio>();
			// The radio's animator switches between "Aus" and "An" with bool "on".
			BoolStates(radio.gameObject, "on", "Aus", "An");
			radio.Nodes = New("Noten", radio.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			radio.AudioRadioOn = Clip("radio_on", 1f);
			radio.AudioMusic = Clip("radio_music", 60f);
			// The radio's PlayAudio starts without a clip; the clips are kept on the radio's own
			// fields.
			Player(radio.gameObject);

			var lamp = Piece("Lampe", floor.transform, new Vector3(-2f, 3f, 0f), new Vector2(1f, 2f), typeof(Lamp)).GetComponent<Lamp>();
			// The bulb flashes by trigger "tab" for half a second.
			lamp.Birn = TriggerState(NewSprite("Birne", lamp.transform, new Vector3(0f, 0.8f, 0f)), "tab", "LampeAnim", 0.5f);
			lamp.LampLight = NewSprite("Licht", lamp.transform, new Vector3(0f, 0f, 0f));
			lamp.DarkArea = NewSprite("Dunkel", lamp.transform, new Vector3(0f, 0f, 0f)).GetComponent<SpriteRenderer>();
			// The dark overlay starts hidden, so the room begins lit.
			lamp.DarkArea.gameObject.SetActive(false);
			lamp.AudioLamp = Clip("lamp", 0.5f);
			// The lamp's tap is wired to Toggle here, as the inspector would.
			lamp.ClickAction.AddPersistentListener(lamp, "Toggle");

			var picture = Piece("Bild", floor.transform, new Vector3(0f, 3f, 0f), new Vector2(1.5f, 1f), typeof(Picture)).GetComponent<Picture>();
			// Three placeholder pictures in this order: mountain, sea, forest.
			foreach (var s in new[] { "Bild_Berg", "Bild_Meer", "Bild_Wald" }) picture.PictureSprites.Add(Sprite.Placeholder(s));
			picture.AudioClip = Clip("picture", 0.5f);

			var bugWindow = Piece("Kaeferfenster", floor.transform, new Vector3(5.5f, 3f, 0f), new Vector2(1.5f, 1.5f), typeof(BugsWindow)).GetComponent<BugsWindow>();
			var windowAnimator = Animator(bugWindow.gameObject);
			// Bool "open" runs Zu to Oeffnen to Auf, and false runs Auf to Schliessen to Zu. The
			// two half-second states call IsOpen and IsClosed on the window.
			windowAnimator.AddState("Zu", loop: true);
			windowAnimator.AddState("Oeffnen", 0, 0.5f, false, "Auf", ClipEvent.Of("IsOpen"));
			windowAnimator.AddState("Auf", loop: true);
			windowAnimator.AddState("Schliessen", 0, 0.5f, false, "Zu", ClipEvent.Of("IsClosed"));
			windowAnimator.AddTransition("Zu", "Oeffnen", boolName: "open", boolValue: true);
			windowAnimator.AddTransition("Auf", "Schliessen", boolName: "open", boolValue: false);
			Player(bugWindow.gameObject, Clip("window", 0.5f));
			var windowBug = NewSprite("Kaefer", bugWindow.transform, new Vector3(0f, 0f, 0f), typeof(Animator));
			var windowBugAnimator = windowBug.GetComponent<Animator>();
			windowBugAnimator.AddState("Sitzen", loop: true);
			windowBugAnimator.AddState("Flug0", loop: true);
			windowBugAnimator.AddState("Flug1", loop: true);
			// With Fly true, the int "Random" picks the flight: 0 gives Flug0, 1 gives Flug1. Any
			// other value keeps the bug sitting.
			windowBugAnimator.AddTransition("Sitzen", "Flug0", boolName: "Fly", boolValue: true, intName: "Random", intValue: 0);
			windowBugAnimator.AddTransition("Sitzen", "Flug1", boolName: "Fly", boolValue: true, intName: "Random", intValue: 1);
			// From any state, Fly false brings the bug back to sitting.
			windowBugAnimator.AddTransition("Any", "Sitzen", boolName: "Fly", boolValue: false);
			bugWindow.Bug = windowBugAnimator;
			bugWindow.BugSprite = windowBug.GetComponent<SpriteRenderer>();
			// Three opaque colours for the bug: red, green and blue.
			bugWindow.Colors.AddRange(new[] { new Color(1f, 0.3f, 0.3f, 1f), new Color(0.3f, 0.8f, 0.3f, 1f), new Color(0.3f, 0.4f, 1f, 1f) });

			// the chest's door animation sits on the chest: its first frame tells the chest that the door moves (DoorAnimationStart) and plays the door sound
			var chest = Piece("Kommode", floor.transform, new Vector3(-4.5f, -1f, 0f), new Vector2(2f, 1.5f), typeof(Kommode), typeof(Animator)).GetComponent<Kommode>();
			var drawerAnimator = chest.GetComponent<Animator>();
			drawerAnimator.AddState("Zu", loop: true);
			// The start states last 0.05 s and then hand over to the half-second moves, so opening
			// or closing takes 0.55 s.
			drawerAnimator.AddState("AufStart", 0, 0.05f, false, "Oeffnet", ClipEvent.Of("DoorAnimationStart"), ClipEvent.Of("AudioPlay"));
			drawerAnimator.AddState("Oeffnet", 0, 0.5f, false, "Auf");
			drawerAnimator.AddState("Auf", loop: true);
			drawerAnimator.AddState("ZuStart", 0, 0.05f, false, "Schliesst", ClipEvent.Of("DoorAnimationStart"), ClipEvent.Of("AudioPlay"));
			drawerAnimator.AddState("Schliesst", 0, 0.5f, false, "Zu");
			drawerAnimator.AddTransition("Zu", "AufStart", boolName: "open", boolValue: true);
			drawerAnimator.AddTransition("Auf", "ZuStart", boolName: "open", boolValue: false);
			// The chest's PlayAudio has no clip here; AudioOpenDoor and AudioCloseDoor are kept on
			// the chest.
			Player(chest.gameObject);
			chest.Door = drawerAnimator;
			chest.AudioOpenDoor = Clip("drawer_open", 0.5f);
			chest.AudioCloseDoor = Clip("drawer_close", 0.5f);
			var bug = NewSprite("Bug", chest.transform, new Vector3(0f, 0.2f, 0f), typeof(Animator), typeof(AudioSource), typeof(Bug)).GetComponent<Bug>();
			var bugAnimator = bug.GetComponent<Animator>();
			bugAnimator.AddState("Idle", loop: true);
			// One looping state and one audio entry per BugAnimationType value, in enum order.
			// Each state is named after its enum value, and each clip after it in lower case.
			foreach (Bug.BugAnimationType type in Enum.GetValues(typeof(Bug.BugAnimationType)))
			{
				bugAnimator.AddState(type.ToString(), loop: true);
				bug.AudioEffects.Add(new Bug.BugAudio { BugAnimation = type, AudioClip = Clip("bug_" + type.ToString().ToLowerInvariant(), 2f), Volume = 1f });
			}
			chest.Bug = bug;
			// The chest's tap is wired to IsClicked.
			chest.ClickAction.AddPersistentListener(chest, "IsClicked");

			var armchair = Piece("Sessel", floor.transform, new Vector3(1.5f, -1f, 0f), new Vector2(2f, 2f), typeof(Armchair)).GetComponent<Armchair>();
			armchair.AnchorPoint = New("Sitz", armchair.transform).transform;
			// The seat anchor is 0.2 units above the chair's origin, and the sitter is turned 160
			// degrees about y.
			armchair.AnchorPoint.localPosition = new Vector3(0f, 0.2f, 0f);
			armchair.Rotation = new Vector3(0f, 160f, 0f);

			FurnishPhone(floor, new Vector3(3.5f, 0.3f, 0f));

		}

		/// <summary>
		/// The phone with a call button per character in the cloud that opening the phone shows; Citty and Doody are bought in the
		/// shop, Freddy and Bonni are free. The floor's own character is not offered (EnableButton off).
		/// </summary>
		static void FurnishPhone(Level floor, Vector3 localPosition)
		{
			var phone = Piece("Telefon", floor.transform, localPosition, new Vector2(1.5f, 1f), typeof(Telefon), typeof(Animator)).GetComponent<Telefon>();
			// The cloud holds the call buttons and starts hidden.
			var cloud = NewSprite("Wolke", phone.transform, new Vector3(0f, 1.2f, 0f));
			cloud.SetActive(false);
			var a = phone.GetComponent<Animator>();
			a.AddState("Zu", loop: true);
			// Opening shows the cloud by its name "Wolke". Closing hides it last, after the stop
			// and finish events.
			a.AddState("Oeffnen", 0, 0.5f, false, "Auf", ClipShowChild.Of("Wolke", true), ClipEvent.Of("CloudAnimationIsFinish"));
			a.AddState("Auf", loop: true);
			a.AddState("Schliessen", 0, 0.5f, false, "Zu", ClipEvent.Of("AnimationStop"), ClipEvent.Of("SetSequenzFinish"), ClipEvent.Of("CloudAnimationIsFinish"), ClipShowChild.Of("Wolke", false));
			// Bool "tab" opens the phone and clearing it closes the phone.
			a.AddTransition("Zu", "Oeffnen", boolName: "tab", boolValue: true);
			a.AddTransition("Auf", "Schliessen", boolName: "tab", boolValue: false);
			phone.animator = a;
			phone.AudioRing = Clip("phone_ring", 1f);
			phone.AUdioRingRing = Clip("phone_ringring", 3f);
			Player(phone.gameObject);
			var names = new[] { Character.CharacterNames.Freddy, Character.CharacterNames.Citty, Character.CharacterNames.Bonni, Character.CharacterNames.Doody };
			for (int i = 0; i < names.Length; i++)
			{
				var name = names[i];
				// x = -1.5 + i places the four buttons at -1.5, -0.5, 0.5 and 1.5 in the cloud.
				var button = Piece("Anruf" + name, cloud.transform, new Vector3(-1.5f + i, 0f, 0f), new Vector2(0.8f, 0.8f), typeof(Animator), typeof(TelefonButton)).GetComponent<TelefonButton>();
				TriggerState(button.gameObject, "tab", "Druecken", 0.3f);
				button.MyName = name;
				button.MyTelefon = phone;
				// The button of the floor's MainCharacter is disabled and hidden, so at most three
				// are offered.
				button.EnableButton = name != floor.MainCharacter;
				button.gameObject.SetActive(button.EnableButton);
				// The purchase id is the enum name, such as "Citty".
				button.UnityPurchaseID = name.ToString();
				// Freddy and Bonni are marked free; Citty and Doody stay behind the lock icon.
				button.Set("alwaysFree", name == Character.CharacterNames.Freddy || name == Character.CharacterNames.Bonni);
				button.PurchaseLockIcon = NewSprite("Schloss", button.transform, new Vector3(0.3f, -0.3f, 0f));
				phone.AllButtons.Add(button);
				// Call and not-home sprites sit 2.5 units above the phone, hidden. A sequence is
				// made for each character, the hidden one's included.
				var call = NewSprite("Anruf_" + name, phone.transform, new Vector3(0f, 2.5f, 0f));
				var notHome = NewSprite("NichtDa_" + name, phone.transform, new Vector3(0f, 2.5f, 0f));
				call.SetActive(false);
				notHome.SetActive(false);
				phone.AllSequenzs.Add(new Telefon.TelefonSequenz { Character = name, SequenzCall = call, SequenzNotHome = notHome, isEnable = true });
			}
		}

		// ---- bathroom: bathtub with rain barrel and water tap, beach chair

		static void FurnishBathroom(Level floor)
		{
			// the items part puts the tub into the bathroom as far as the bath additive needs it (water, additive anchor, barrel
			// and warm/cold switches); here it gets the rest: seat, way out, the switches to tap, sounds and the bath outfit
			var tub = floor.GetComponentInChildren<Badewanne>(true);
			// The search includes inactive children. A tub is built here only when the items part
			// did not place one.
			if (tub == null) tub = Piece("Badewanne", floor.transform, new Vector3(1f, -1.5f, 0f), new Vector2(4f, 1.5f), typeof(Badewanne)).GetComponent<Badewanne>();
			if (tub.GetComponent<SortingComponent>() == null) tub.gameObject.AddComponent<SortingComponent>();
			// The anchor is on the tub and moves with it; the way out is on the floor and stays
			// where it is.
			var anchor = New("Anker", tub.transform).transform;
			anchor.localPosition = new Vector3(-0.5f, 0.3f, 0f);
			var resetAnchor = New("Ausstieg", floor.transform).transform;
			resetAnchor.localPosition = new Vector3(-3f, -2f, 0f);
			// A water sprite that is already there is reused; otherwise a light blue one at 0.8
			// alpha is made.
			var water = tub.transform.Find("Wasser");
			if (water == null)
			{
				water = NewSprite("Wasser", tub.transform, new Vector3(0f, 0.5f, 0f)).transform;
				water.GetComponent<SpriteRenderer>().color = new Color(0.6f, 0.8f, 1f, 0.8f);
			}
			// An existing "Fass" or "WarmKalt" child is reused but moved; its shown child is
			// "Regen" or "KaltesWasser".
			var barrel = OnOffSwitch((tub.transform.Find("Fass") ?? New("Fass", tub.transform).transform).gameObject, new Vector3(-4f, 3.5f, 0f), "Regen");
			var tap = OnOffSwitch((tub.transform.Find("WarmKalt") ?? New("WarmKalt", tub.transform).transform).gameObject, new Vector3(-2.5f, 1.5f, 0f), "KaltesWasser");
			// Fields are filled by name through Set, the splash prefab included; all water tinting
			// goes through the one water renderer.
			tub.Set("Anchor", anchor).Set("ResetAnchor", resetAnchor).Set("shakeParticlePrefab", splashPrefab)
				.Set("FassOnOffScript", barrel).Set("levelToTriggerClothChange", floor).Set("changeClothToBathStuff", true).Set("warmColdOnOff", tap)
				.Set("soundDoodyColdWaterReactions", new[] { Clip("cold_brr", 1f), Clip("cold_uh", 1f) })
				.Set("soundPlaceDoodyIntoWaterSplash", new[] { Clip("splash_1", 0.5f), Clip("splash_2", 0.5f) })
				.Set("waterPartsToColor", new[] { water.GetComponent<SpriteRenderer>() });

			var chair = Piece("Liegestuhl", floor.transform, new Vector3(5f, 1f, 0f), new Vector2(2.5f, 1.5f), typeof(Liegestuhl), typeof(Animator), typeof(OnStateListener), typeof(SortingComponent)).GetComponent<Liegestuhl>();
			var ca = chair.GetComponent<Animator>();
			// Trigger "break" runs Ganz to Brechen to Kaputt, which loops with an OnStateTrigger.
			// Trigger "fix" runs Reparieren back to Ganz.
			ca.AddState("Ganz", loop: true);
			ca.AddState("Brechen", 0, 0.5f, false, "Kaputt");
			ca.AddState("Kaputt", 0, 1f, true, null, ScriptableObject.CreateInstance<OnStateTrigger>());
			ca.AddState("Reparieren", 0, 0.5f, false, "Ganz");
			ca.AddTransition("Ganz", "Brechen", trigger: "break");
			ca.AddTransition("Kaputt", "Reparieren", trigger: "fix");
			var tools = NewSprite("Werkzeug", chair.transform, new Vector3(0f, 1f, 0f), typeof(Animator));
			var ta = tools.GetComponent<Animator>();
			// The tools are switched by triggers "start" and "stop".
			ta.AddState("Idle", loop: true);
			ta.AddState("Reparatur", loop: true);
			ta.AddTransition("Idle", "Reparatur", trigger: "start");
			ta.AddTransition("Reparatur", "Idle", trigger: "stop");
			var seat = New("Sitz", chair.transform).transform;
			seat.localPosition = new Vector3(0f, 0.2f, 0f);
			// Abwurf sits on the floor, away from the chair, at (6, -2).
			var thrown = New("Abwurf", floor.transform).transform;
			thrown.localPosition = new Vector3(6f, -2f, 0f);
			chair.Set("chairAnimator", ca).Set("repairStuffAnimator", ta).Set("Anchor", seat).Set("ResetAnchor", thrown);
		}

		// ---- bedroom: bed with day and night, exercise bike

		static void FurnishBedroom(Level floor)
		{
			var sky = NewSprite("Himmel", floor.transform, new Vector3(-4f, 3f, 0f), typeof(DayNightCicle));
			var day = sky.GetComponent<DayNightCicle>();
			// The sky's animator switches between "Nacht" and "Tag" with bool "Day".
			var skyAnimator = BoolStates(sky, "Day", "Nacht", "Tag");
			day.Day = true;
			// The component and the animator bool are both set to day, so they agree at the start.
			skyAnimator.SetBool("Day", true);
			day.OnDayChanged = new DayChanged();

			var bed = Piece("Bett", floor.transform, new Vector3(-3f, -1f, 0f), new Vector2(3.5f, 1.5f), typeof(Bed), typeof(SortingComponent)).GetComponent<Bed>();
			bed.DayNight = day;
			bed.SleepingArea = New("Schlafplatz", bed.transform).transform;
			bed.SleepingArea.localPosition = new Vector3(-0.8f, 0.3f, 0f);
			bed.WakeUpArea = New("Aufstehplatz", floor.transform).transform;
			bed.WakeUpArea.localPosition = new Vector3(0f, -2f, 0f);
			bed.CharacterRotation = new Vector3(0f, 180f, 90f);
			bed.Bedcover = NewSprite("Bettdecke", bed.transform, new Vector3(0.5f, 0f, 0f)).GetComponent<SpriteRenderer>();
			bed.BedClean = Sprite.Placeholder("Bett_gemacht");
			bed.BedUnclean = Sprite.Placeholder("Bett_zerwuehlt");
			var cloud = NewSprite("Traumwolke", bed.transform, new Vector3(0f, 2.5f, 0f));
			// The cloud and the dream picture have separate animators, and each needs its own
			// "dream" bool set.
			bed.DreamSequenz = BoolStates(cloud, "dream", "Leer", "Traum");
			// The dream clip loops on the cloud's own PlayAudio.
			Player(cloud, Clip("dream", 10f)).Loop = true;
			bed.Dream = BoolStates(NewSprite("Traumbild", cloud.transform, Vector3.zero), "dream", "Leer", "Traum");
			// the floor's own music: starts with the floor, loops on the music group, stops when the floor is left
			var music = Player(New("Musik", floor.transform), Clip("bedroom_music", 60f));
			// The chained assignment sets all four flags to true.
			music.PlayOnLevelStart = music.PlayOnLevelEnd = music.Loop = music.isBackground = true;
			// Sleep music replaces the floor music through that same PlayAudio, for this floor
			// only.
			bed.Set("_useSleepMusic", true).Set("_musicSleep", Clip("sleep_music", 60f)).Set("_audioScriptForMusic", music).Set("_levelForSleepMusic", floor);
			// a tap on the bed wakes the sleeper (the inspector wires the bed's tap to WakeUp); the next tap makes the bed
			bed.ClickAction.AddPersistentListener(bed, "WakeUp");

			var bike = Piece("Fahrrad", floor.transform, new Vector3(3f, -1f, 0f), new Vector2(2.5f, 2f), typeof(Bike), typeof(SortingComponent)).GetComponent<Bike>();
			// Frame and gear each have their own "on" bool and must be switched together.
			bike.BikeAnim = BoolStates(NewSprite("Rahmen", bike.transform, Vector3.zero), "on", "Steht", "Faehrt");
			bike.ZahnradAnim = BoolStates(NewSprite("Zahnrad", bike.transform, new Vector3(0f, -0.5f, 0f)), "on", "Steht", "Dreht");
			var mill = NewSprite("Muehle", floor.transform, new Vector3(6f, 2f, 0f), typeof(Animator));
			// The mill has one looping state only, so it turns all the time.
			mill.GetComponent<Animator>().AddState("Drehen", loop: true);
			bike.Muehle = mill.GetComponent<Animator>();
			bike.Anchor = New("Sattel", bike.transform).transform;
			bike.Anchor.localPosition = new Vector3(0f, 0.5f, 0f);
			bike.ResetAnchor = New("Absteigen", floor.transform).transform;
			bike.ResetAnchor.localPosition = new Vector3(1f, -2f, 0f);
			bike.MaxSpeedBike = 3f;
			bike.MaxSpeedMuehle = 4f;
			bike.MaxSpeedCitty = 2f;
			bike.CountDownMulti = 0.005f;
			// The curve is linear from (0, 0) to (1, 1), so it returns its input unchanged, such
			// as 0.5 for 0.5.
			bike.SpeedCitty = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			// The bike's tap is wired to ClickOnBike.
			bike.ClickAction.AddPersistentListener(bike, "ClickOnBike");
			// the pedals, below the rider, take the taps that make the bike go faster
			Piece("Pedale", bike.transform, new Vector3(0.6f, -0.7f, 0f), new Vector2(0.8f, 0.6f));
		}
	}
}
