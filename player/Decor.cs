using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The decorations: the ambient loop of each scene, the garden's fountain (its splash stops when the garden is left, its
	/// droplets drip as they fall), a vase with colour variants, a toy car drawn in depth order, the TextMesh Pro sample's
	/// scene, the tap sound of the in-game buttons, the settings page's title centred between its buttons, and the sprite
	/// loader of scene 0.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The decorations of a level (an outside area or a house floor).</summary>
		static void Decorate(Level level)
		{
			// one ambient loop for each scene (the world or the house): all its areas or floors are loaded at once
			var scene = level.transform.parent;
			if (scene.Find("Atmo") == null)
				New("Atmo", scene, typeof(AtmoSound)).GetComponent<AtmoSound>().audioClipAtmp = Clip(level.Config.LevelPosition == LevelPosition.OUTSIDE ? "atmo_garden" : "atmo_house", 30f);
			// the level sorts its placed objects by depth (the scene's level object holds its manager)
			if (level.GetComponent<SortingComponentManager>() == null) level.gameObject.AddComponent<SortingComponentManager>();
			switch (level.name)
			{
				case "Garden": Fountain(level); break;
				case "Kitchen":
					// the cake conveyor is the decorating machine
					var band = level.transform.Find("Kuchenband");
					if (band != null) band.gameObject.AddComponent<Dekomachine>();
					break;
				case "LivingRoom": Vase(level); break;
				case "Bedroom": ToyCar(level); break;
			}
		}

		/// <summary>
		/// The fountain: a tap turns it on (bool "on"): the water sprays, and the splash loops under the id "Brunnen" until the
		/// garden is left; each droplet that falls back drips.
		/// </summary>
		static void Fountain(Level level)
		{
			var go = NewSprite("Brunnen", level.transform, new Vector3(2.5f, 0.5f, 0f), typeof(BoxCollider2D), typeof(Interaction), typeof(Animator), typeof(ChangeAnimatorBool), typeof(CancelIdAudio), typeof(SoundOnCondition));
			go.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
			var splash = ScriptableObject.CreateInstance<PlayOnState>();
			splash.clipPlayOnStateStart = Clip("fountain_splash", 3f);
			splash.loopStartSound = true;
			splash.Set("useIdFeature", true).Set("id", "Brunnen");
			var animator = go.GetComponent<Animator>();
			animator.AddState("Aus", loop: true);
			animator.AddState("An", 0, 1f, true, null, splash);
			animator.AddTransition("Aus", "An", boolName: "on", boolValue: true);
			animator.AddTransition("An", "Aus", boolName: "on", boolValue: false);
			go.GetComponent<ChangeAnimatorBool>().Set("boolToChange", "on").Set("newBoolValue", true);
			go.GetComponent<CancelIdAudio>().Set("audioIdsToCancel", new[] { "Brunnen" });

			var water = New("Wasser", go.transform, typeof(ParticleSystem), typeof(PlayAudio), typeof(ParticleSound));
			water.transform.localPosition = new Vector3(0f, 0.8f, 0f);
			var particles = water.GetComponent<ParticleSystem>();
			particles.loopValue = true;
			particles.lifetimeValue = 1.5f;
			var drip = water.GetComponent<PlayAudio>();
			drip.AudioClip = Clip("drip", 0.3f);
			water.GetComponent<ParticleSound>().playAudio = drip;
			water.GetComponent<ParticleSound>().particleSystemToUse = particles;

			var interaction = go.GetComponent<Interaction>();
			interaction.Click.AddPersistentListener(go.GetComponent<ChangeAnimatorBool>(), "Check");
			interaction.Click.AddPersistentListener(particles, "Play", true);
			var condition = go.GetComponent<SoundOnCondition>();
			condition.levelToListenTo = level;
			condition.animatorWithCondition = animator;
			condition.playAudio = drip;
		}

		/// <summary>A vase in one of three colours; a tap gives it another.</summary>
		static void Vase(Level level)
		{
			var go = NewSprite("Vase", level.transform, new Vector3(6.5f, 0.5f, 0f), typeof(BoxCollider2D), typeof(Interaction), typeof(SetColor));
			var colors = go.GetComponent<SetColor>();
			colors.Values.AddRange(new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.9f), new Color(0.9f, 0.8f, 0.2f) });
			colors.Random = true;
			go.GetComponent<Interaction>().Click.AddPersistentListener(colors, "SetRandom");
		}

		/// <summary>
		/// A toy car to drag about the bedroom: drawn in front of what stands higher up and behind what stands lower, by the
		/// foot of its sprites (its pivot, refreshed while it moves); its flag is drawn one above the car.
		/// </summary>
		static void ToyCar(Level level)
		{
			var go = NewSprite("Spielzeugauto", level.transform, new Vector3(1f, -2.5f, 0f), typeof(SortingOrder), typeof(SortingComponent), typeof(PivotPoint), typeof(UpdateSortComponent), typeof(PLaceableItem));
			go.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1f);
			go.GetComponent<SortingComponent>().Set("sortingLayerName", "Placeable");
			go.GetComponent<SpriteRenderer>().sortingLayerName = "Placeable";
			go.GetComponent<PivotPoint>().Point.X = 0.5f;
			go.GetComponent<UpdateSortComponent>().Set("sortingComponent", go.GetComponent<SortingComponent>()).Set("usePivotPointInstead", true);
			var flag = NewSprite("Wimpel", go.transform, new Vector3(0.3f, 0.6f, 0f), typeof(OverrideSorting));
			flag.GetComponent<OverrideSorting>().AddSorting = 1;
			flag.GetComponent<OverrideSorting>().LayerName = "Placeable";
		}

		/// <summary>The TextMesh Pro sample's scene, not part of the game: its Benchmark03 spawns its "@" labels at the origin.</summary>
		static void BuildBenchmark()
		{
			New("Benchmark03", null, typeof(TMPro.Examples.Benchmark03));
		}

		/// <summary>Scene 0's decorations: the tap sound of the in-game buttons, the settings title, the sprite loader.</summary>
		static void DecorateMain(UIManager ui)
		{
			foreach (var button in new[] { ui.ButtonHome, ui.ButtonBack, ui.ButtonBackRight, ui.ButtonBackToFreddy })
				button.onClick.AddPersistentListener(button.gameObject.AddComponent<PlayDefaultBtnSound>(), "Play");

			// the settings page's title, centred between its back and shop buttons
			var settings = ui.ParentArea.GetComponentInChildren<UIParentAreaSettings>(true).transform;
			var title = Label("Titel", settings, new Vector2(150f, 600f), "Einstellungen");
			title.gameObject.AddComponent<UICenterBetween>()
				.Set("leftAnchor", settings.Find("BtnBack").GetComponent<RectTransform>())
				.Set("rightAnchor", settings.Find("BtnShop").GetComponent<RectTransform>());

			var loader = New("AssetLoader", null, typeof(AssetLoader), typeof(LoadSprite));
			loader.GetComponent<LoadSprite>().atlas = new SpriteAtlas { name = "Main" };
		}
	}
}
