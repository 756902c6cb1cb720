/*
 * Builds scene 0 in code: a camera, an event system, the manager objects, and three canvases
 * holding the in-game UI, the start screen and the parent area, all handed to one UIManager.
 * BuildMain runs the steps in a fixed order. The helpers Canvas, Button, Stretch and Clip create
 * and set up the objects through New. The GameManager is set up before the audio manager because
 * the two mixer groups point at its mixer. The camera is tagged before any canvas is made because
 * Canvas reads Camera.main.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Player
{
	/// <summary>Scene 0 "_Main_": the camera, the managers, the start screen, the in-game UI and the loading screen.</summary>
	public static partial class Scenes
	{
		static void BuildMain()
		{
			// Canvas reads Camera.main, which only finds a camera tagged MainCamera, so this
			// camera and its tag must exist before the canvases are built.
			var camera = New("Main Camera", null, typeof(Camera), typeof(EnableCameraDepthInForward), typeof(AudioSource));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 0f, -10f);
			New("EventSystem", null, typeof(EventSystem));

			// GameManager, LevelManger and the AudioSource share one object, so the GetComponent
			// calls below find them there.
			var gameManager = New("GameManager", null, typeof(GameManager), typeof(LevelManger), typeof(AudioSource));
			var game = gameManager.GetComponent<GameManager>();
			game.Mixer = new AudioMixer { name = "Mixer" };
			game.MainSound = gameManager.GetComponent<AudioSource>();
			// 44100 * 60 = 2,646,000 samples on one channel at 44100 Hz, which gives a silent
			// 60-second looping clip.
			game.MainSound.clip = AudioClip.Create("MainMusic", 44100 * 60, 1, 44100, false);
			game.MainSound.loop = true;
			game.MainSound.playOnAwake = false;
			// The pool may be null, and then the gift prefab is not handed to any character.
			game.CharacterPool = BuildCharacterPool(gameManager.transform);
			if (game.CharacterPool != null)
				foreach (var character in game.CharacterPool.GetComponentsInChildren<Character>(true)) character.GiftPrefab = giftPrefab;
			var levels = gameManager.GetComponent<LevelManger>();
			// House 1 maps its outside to build scene 1 and its inside to build scene 2.
			levels.Levels.Add(new HouseSceneInfo
			{
				HouseID = 1,
				Scenes =
				{
					new HouseSceneInfo.SceneID { LevelPosition = LevelPosition.OUTSIDE, Scene = 1 },
					new HouseSceneInfo.SceneID { LevelPosition = LevelPosition.INSIDE, Scene = 2 },
				}
			});

			New("InputHandler", null, typeof(InputHandler));

			var audio = New("AudioEffectManager", null, typeof(AudioEffectManager)).GetComponent<AudioEffectManager>();
			audio.DefaultIconBtnTab = Clip("button_tap");
			audio.DragSound = Clip("drag");
			audio.DropEffect = Clip("drop");
			audio.AssetDisapper = Clip("asset_disappear");
			// Both groups reference the mixer created above, so that assignment has to come first.
			audio.Effect = new AudioMixerGroup { name = "Effect", audioMixerValue = game.Mixer };
			audio.Music = new AudioMixerGroup { name = "Music", audioMixerValue = game.Mixer };

			var save = New("SaveManager", null, typeof(SaveReferenceManager), typeof(SaveManager));
			// The reference manager gets a new list copied from SaveReferences, so adding to it
			// later leaves SaveReferences unchanged.
			save.GetComponent<SaveReferenceManager>().Set("references", new System.Collections.Generic.List<SaveReferenceManager.Reference>(SaveReferences));
			save.GetComponent<SaveManager>().Set("referenceManger", save.GetComponent<SaveReferenceManager>());

			// The in-game canvas lies below the start menu, so the start screen covers the loading screen.
			var inGameCanvas = Canvas("InGameCanvas", 0, RenderMode.ScreenSpaceCamera);
			// Order 10 puts the start screen above the in-game canvas (0), and the parent area
			// canvas below uses 20 to sit above both.
			var startCanvas = Canvas("StartMenuCanvas", 10, RenderMode.ScreenSpaceOverlay);
			var ui = New("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
			ui.InGameCanvas = inGameCanvas;
			ui.InGameUI = BuildInGameUI(inGameCanvas.transform);
			// Each click target is a UIManager method named by string, so the string must match a
			// method on UIManager.
			ui.ButtonHome = Button("ButtonHome", inGameCanvas.transform, new Vector2(-900f, 680f), ui, "EnableStartMenu");
			ui.ButtonBack = Button("ButtonBack", inGameCanvas.transform, new Vector2(-900f, 0f), ui, "OnBackClick");
			ui.ButtonBackRight = Button("ButtonBackRight", inGameCanvas.transform, new Vector2(900f, 0f), ui, "OnBackClick");
			ui.ButtonBackToFreddy = Button("ButtonBackToFreddy", inGameCanvas.transform, new Vector2(0f, -300f), ui, "OnBackClick");
			// Of the four navigation buttons, only the home button starts out visible.
			ui.ButtonBack.gameObject.SetActive(false);
			ui.ButtonBackRight.gameObject.SetActive(false);
			ui.ButtonBackToFreddy.gameObject.SetActive(false);
			var unlock = New("UnlockGroup", inGameCanvas.transform, typeof(RectTransform));
			Button("ButtonUnlock", unlock.transform, Vector2.zero, ui, "OnUnlockClick");
			// The unlock group is hidden only after its button is added, so the group is complete
			// when UIManager shows it.
			unlock.SetActive(false);
			ui.UnlockGroup = unlock.transform;
			var loading = New("LoadingPanel", inGameCanvas.transform, typeof(RectTransform), typeof(Image));
			Stretch(loading.GetComponent<RectTransform>());
			loading.GetComponent<Image>().sprite = Sprite.Placeholder("loading");
			ui.LoadingPanel = loading.GetComponent<RectTransform>();

			ui.StartMenuCanvas = BuildStartScreen(startCanvas.transform);
			var parentCanvas = Canvas("ParentAreaCanvas", 20, RenderMode.ScreenSpaceOverlay);
			ui.ParentArea = BuildParentArea(parentCanvas.transform);
			DecorateMain(ui);
		}

		/// <summary>The start screen is a canvas of its own (UIManager.StartMenuCanvas): the zoom clip hides it, the home button shows it again.</summary>
		static Canvas BuildStartScreen(Transform canvas)
		{
			// The screen carries its own Canvas, and that canvas is the one returned as
			// UIManager.StartMenuCanvas.
			var screen = New("StartScreen", canvas, typeof(RectTransform), typeof(Canvas), typeof(Animator), typeof(UIStartScreen), typeof(PlayableDirector));
			Stretch(screen.GetComponent<RectTransform>());
			var start = screen.GetComponent<UIStartScreen>();
			start.Set("playBtnSound", Clip("play"));
			start.Set("playableDirectorIntro", screen.GetComponent<PlayableDirector>());
			// the intro timeline: the promotion button pops in 2 s before its end, or at once when the intro is skipped
			screen.GetComponent<PlayableDirector>().durationValue = 4.0;
			var animator = screen.GetComponent<Animator>();
			animator.AddState("Idle");
			animator.AddState("PopIn", length: 0.5f, nextState: "Idle");
			animator.AddState("PopOut", length: 0.5f, nextState: "Hidden");
			animator.AddState("Hidden", loop: true);
			// This layer must exist before the states and the transition that pass layer 1 are
			// added.
			animator.AddLayer("Zoom");
			animator.AddState("Zoom", 1, 1f, true);
			// ZoomIn plays once, fires OnStart, hides the screen at its end and then moves to
			// Zoom.
			animator.AddState("ZoomIn", 1, 1f, false, "Zoom", ClipEvent.Of("OnStart"), ClipEvent.HideAtEnd());
			animator.AddTransition("Any", "PopIn", trigger: "PopIn");
			animator.AddTransition("Any", "PopOut", trigger: "PopOut");
			animator.AddTransition("Any", "ZoomIn", trigger: "ZoomIn", layer: 1);
			// the buttons in the order of UIStartScreen's BUTTON_ constants, and the promotion button beside them
			string[] names = { "ButtonSettings", "ButtonImprint", "ButtonShop", "ButtonPlay", "ButtonSkip" };
			// With i from 0 to 4, the x values are -600, -300, 0, 300 and 600, all at y -500. No
			// target is given, so these buttons get no listener here.
			for (int i = 0; i < names.Length; i++) Button(names[i], screen.transform, new Vector2(-600f + 300f * i, -500f), null, null);
			var stoerer = Button("ButtonStoerer", screen.transform, new Vector2(700f, 400f), null, null);
			var stoererBtn = stoerer.gameObject.AddComponent<UIStartScreenStoererBtn>();
			// The promotion button is built without a target and then wired to its own
			// UIStartScreenStoererBtn.
			stoerer.onClick.AddPersistentListener(stoererBtn, "OnClick");
			var content = New("Content", stoerer.transform, typeof(RectTransform), typeof(Image), typeof(Animator));
			content.GetComponent<Image>().sprite = Sprite.Placeholder("stoerer");
			// With raycasting off, this overlay image doesn't block clicks, so they reach the
			// button's own image.
			content.GetComponent<Image>().raycastTarget = false;
			content.GetComponent<Animator>().AddState("Idle");
			content.GetComponent<Animator>().AddState("effect", length: 1f, nextState: "Idle");
			content.GetComponent<Animator>().AddTransition("Any", "effect", trigger: "effect");
			stoererBtn.Set("content", content);
			return screen.GetComponent<Canvas>();
		}

		static Canvas Canvas(string name, int sortingOrder, RenderMode mode)
		{
			var canvas = New(name, null, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
			canvas.renderMode = mode;
			// Camera.main is read when the canvas is made. Overlay canvases ignore worldCamera;
			// ScreenSpaceCamera canvases render through it.
			canvas.worldCamera = Camera.main;
			canvas.sortingOrder = sortingOrder;
			return canvas;
		}

		/// <summary>A button with a blank image; its click calls the method on the target, wired as in the inspector.</summary>
		public static Button Button(string name, Transform parent, Vector2 anchoredPosition, UnityEngine.Object target, string method, object argument = null)
		{
			var go = New(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
			var rt = go.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(160f, 160f);
			rt.anchoredPosition = anchoredPosition;
			go.GetComponent<Image>().sprite = Sprite.Placeholder(name);
			var button = go.GetComponent<Button>();
			// A null target adds no listener, which lets callers wire their own component
			// afterwards.
			if (target != null) button.onClick.AddPersistentListener(target, method, argument);
			return button;
		}

		/// <summary>
		/// Full anchors with a zero size delta and offset make the rect exactly cover its parent.
		/// </summary>
		static void Stretch(RectTransform rt)
		{
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			rt.anchoredPosition = Vector2.zero;
		}

		public static AudioClip Clip(string name, float seconds = 1f)
		{
			// The sample count is 44100 times the seconds, truncated to an int, on one channel.
			// For example, 0.5 s gives 22050 samples and the default 1 s gives 44100.
			return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		}
	}
}
