/*
 * Exercises the game's sound and draw order inside a running simulation. Each test starts a scene
 * with Play, Floor, ToHouse or Program.Start, drives it with Commands taps and drags, and advances
 * time with Engine.Run or Engine.Step. It then checks AudioSource.Played, the effects listed on
 * the AudioEffectManager singleton, or sprite sorting orders and layers. Built and SeedBelowFreddy
 * are shared setups that several tests reuse.
 */
using System;
using System.Linq;
using Player;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs H1–H6 (sound) and I1–I3, I6 (draw order, pivot, the TextMesh Pro sample); I4 and I5 are in CoreJobsTests.</summary>
	public class SoundAndSortingTests : GameTest
	{
		/// <summary>
		/// Looked up through Singleton on every access and never kept in a field.
		/// </summary>
		static AudioEffectManager Audio { get { return Singleton<AudioEffectManager>.Instance; } }

		/// <summary>An object as a scene holds it: inspector fields are set before Awake.</summary>
		static T Built<T>(string name, Transform parent, Action<T> setup) where T : Component
		{
			GameObject go = null;
			// The second lambda returns go, which only the first lambda assigns, so go is null
			// until setup has run; setup receives the component straight after Scenes.New adds it.
			Engine.Build(() => { go = Scenes.New(name, parent, typeof(T)); setup(go.GetComponent<T>()); }, () => new[] { go });
			// Looks the component up again on the object the build produced.
			return go.GetComponent<T>();
		}

		// ---- H1 shared sound effects

		[Fact]
		public void H1_TheGardensLoopPlaysOnTheManagerAndTheSoundSettingsMuteOrStopNewEffects()
		{
			Play();
			var atmo = Audio.PlayingAudioEffects.Single(e => e.Loop);
			Engine.Run(2f);
			Assert.True(atmo.Source.isPlaying);
			Assert.Same(Audio.gameObject, atmo.Source.gameObject);
			// With PlaySoundEffects off, a new effect is still started but its source is muted,
			// not skipped.
			GameManager.Instance.PlaySoundEffects = false;
			Commands.Execute("tap Brunnen");
			Assert.True(Audio.PlayingAudioEffects.Last().Source.mute);
			try
			{
				// SoundEnabled is static and outlives this test, so the finally block puts it back
				// for later tests.
				SoundHelper.SoundEnabled = false;
				Commands.Execute("tap Plant2");
				// Unlike the muted fountain above, no plant clip is recorded at all.
				Assert.DoesNotContain("plant_tap", AudioSource.Played);
			}
			finally { SoundHelper.SoundEnabled = true; }
		}

		[Fact]
		public void H1_ABurstLoopsUntilStoppedThenReportsItsEndAndOneWhoseObjectIsGoneIsDropped()
		{
			Play();
			bool finished = false;
			// A looping burst; its callback sets finished once the effect ends.
			var burst = Audio.BurstAudio(new AudioFile(Audio.DropEffect, AudioType.Effect), true, () => finished = true);
			Engine.Run(2f);
			Assert.True(burst.Source.isPlaying);
			burst.Stop();
			// One engine step after Stop is needed before the end callback is seen.
			Engine.Step();
			Assert.True(finished);
			var gone = Audio.BurstAudio(new AudioFile(Audio.DropEffect, AudioType.Effect), false);
			// Destroying the source's object behind the manager's back must get the effect dropped
			// from the list without logging engine errors.
			UnityEngine.Object.Destroy(gone.Source.gameObject);
			Engine.Run(0.1f);
			Assert.DoesNotContain(gone, Audio.PlayingAudioEffects);
			Assert.Empty(Engine.Errors);
		}

		// ---- H2 sounds by id

		[Fact]
		public void H2_TheFountainsSplashLoopsUnderItsIdUntilTheGardenIsLeft()
		{
			Play();
			Commands.Execute("tap Brunnen");
			// Single fails if no effect, or more than one, carries the fountain's id.
			var splash = Audio.PlayingAudioEffects.Single(e => e.id == "Brunnen");
			Assert.True(splash.Source.isPlaying && splash.Loop);
			ToHouse();
			Assert.DoesNotContain(splash, Audio.PlayingAudioEffects);
		}

		// ---- H3 per-object clip player

		[Fact]
		public void H3_TheBedroomMusicStartsWithItsFloorLoopsAsMusicAndStopsWhenTheFloorIsLeft()
		{
			Play();
			ToHouse();
			// Three rides up from whichever level is active; before each ride the music must not
			// have played yet.
			for (int i = 0; i < 3; i++)
			{
				Assert.DoesNotContain("bedroom_music", AudioSource.Played);
				Commands.Execute("tap " + House.Instance.ActiveLevel.name + "/ButtonUp");
				Engine.Run(2);
			}
			var music = Commands.Find("Bedroom/Musik").GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			Assert.True(music.loop);
			Assert.Equal("Music", music.outputAudioMixerGroup.name);
			// No time is run after this tap, so the music must stop at once.
			Commands.Execute("tap Bedroom/ButtonDown");
			Assert.False(music.isPlaying);
		}

		[Fact]
		public void H3_APlayerForTheLevelStartOutsideAnyLevelPlaysItsClipOnAwake()
		{
			Program.Start();
			// With a null parent the player sits outside any level. The AudioSource is added
			// during setup, so it already exists when Awake plays the clip.
			Built<PlayAudio>("Glocke", null, p => { p.PlayOnLevelStart = true; p.AudioClip = AudioClip.Create("bell", 44100, 1, 44100, false); p.gameObject.AddComponent<AudioSource>(); });
			Assert.Contains("bell", AudioSource.Played);
		}

		// ---- H4 ambient loop

		[Fact]
		public void H4_TheGardensAmbientLoopEndsWithItsSceneAndTheHousesStarts()
		{
			Play();
			// Names of the manager's looping, playing clips. Exact equality below means only one
			// such loop runs.
			string Loops() => string.Join(",", Audio.GetComponents<AudioSource>().Where(s => s.loop && s.isPlaying).Select(s => s.clip.name));
			Assert.Equal("atmo_garden", Loops());
			ToHouse();
			Assert.Equal("atmo_house", Loops());
		}

		// ---- H5 particle sound

		[Fact]
		public void H5_EachFountainDropletDripsAsItDies()
		{
			Play();
			Commands.Execute("tap Brunnen");
			// Counted right after the tap, before any droplet has died.
			int droplets = Commands.Find("Brunnen/Wasser").GetComponent<ParticleSystem>().particleCount;
			// No drip by 1.3 s; by 1.7 s there is one drip per droplet counted.
			Engine.Run(1.3f);
			Assert.DoesNotContain("drip", AudioSource.Played);
			Engine.Run(0.4f);
			Assert.Equal(droplets, AudioSource.Played.Count(c => c == "drip"));
		}

		// ---- H6 default button sound

		[Fact]
		public void H6_TheHomeButtonPlaysTheDefaultTapSound()
		{
			Play();
			Commands.Execute("tap ButtonHome");
			Assert.Contains("button_tap", AudioSource.Played);
		}

		// ---- I1 render order inside one hierarchy, I2 depth ordering across the active level

		static int Order(string path) { return Commands.Find(path).GetComponent<SpriteRenderer>().sortingOrder; }

		[Fact]
		public void I1_TheTubNumbersItsPartsAndDrawsFreddyAndHisCanvasInItsLayerWhileHeSitsInIt()
		{
			Floor(2);
			int tub = Order("Badewanne");
			// Offsets from the tub's own order: water +1, barrel +2, tap +4.
			Assert.Equal(new[] { 1, 2, 4 }, new[] { "Badewanne/Wasser", "Badewanne/Fass", "Badewanne/WarmKalt" }.Select(p => Order(p) - tub));
			// A world-space canvas on Freddy checks that his child canvas changes layer along with
			// his sprite.
			var bubble = new GameObject("Sprechblase", typeof(Canvas)).GetComponent<Canvas>();
			bubble.renderMode = RenderMode.WorldSpace;
			bubble.sortingLayerName = "Placeable";
			bubble.transform.SetParent(Freddy.transform, false);
			Commands.Execute("drag Freddy 0.5 22.8");
			Assert.True(Freddy.GetComponent<SortingComponent>().IsNested);
			Assert.Equal("Default", Freddy.Sprite.sortingLayerName);
			Assert.Equal("Default", bubble.sortingLayerName);
			// Dragged out of the tub, he and the canvas go back to Placeable after 0.2 s.
			Commands.Execute("drag Freddy -3 22");
			Engine.Run(0.2f);
			Assert.Equal("Placeable", Freddy.Sprite.sortingLayerName);
			Assert.Equal("Placeable", bubble.sortingLayerName);
		}

		[Fact]
		public void I1_I2_TheToyCarsFlagIsDrawnAboveItAndBothFollowTheCarsFootAsItFalls()
		{
			Floor(3);
			Commands.Execute("drag Spielzeugauto -3 36");
			Engine.Run(0.1f);
			int high = Order("Spielzeugauto");
			// The flag stays two above the car.
			Assert.Equal(high + 2, Order("Spielzeugauto/Wimpel"));
			Engine.Run(2f);
			// Falling lowers the car's foot, so its order grows.
			Assert.True(Order("Spielzeugauto") > high);
		}

		/// <summary>Starts the game in the garden and drops a flower seed from the bar just below Freddy.</summary>
		static GameObject SeedBelowFreddy()
		{
			Play();
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1);
			Commands.Execute("drag FlowerSeed -2 -2.8");
			Engine.Run(1);
			// The dropped seed is found by its clone name.
			return Commands.Find("Flower(Clone)");
		}

		[Fact]
		public void I2_ASeedBelowFreddyIsDrawnInFrontOfHimTheLawnBehindAndThePlantsSaveTheirLevel()
		{
			var seed = SeedBelowFreddy();
			int freddy = Commands.Find("Garden/Freddy").GetComponent<SpriteRenderer>().sortingOrder;
			Assert.True(seed.GetComponent<SpriteRenderer>().sortingOrder > freddy);
			// The lawn plant lies between 100 and just behind Freddy.
			Assert.InRange(Commands.Find("Plant2").GetComponent<SpriteRenderer>().sortingOrder, 100, freddy - 1);
			Assert.Equal("Placeable", Commands.Find("Lukas/Glocke").GetComponent<SpriteRenderer>().sortingLayerName);
			// Leaving the garden must not log a missing sorting component.
			Assert.DoesNotContain("no sorting component", Logged(() => Commands.Execute("tap HouseDoor")));
		}

		// ---- I3 pivot point

		[Fact]
		public void I3_APlacedSeedsPivotLiesAtTheFootOfItsSpriteAndSettingItPutsTheFootThere()
		{
			var seed = SeedBelowFreddy();
			var bounds = seed.GetComponent<SpriteRenderer>().bounds;
			var pivot = seed.GetComponent<PivotPoint>();
			// The pivot is the bottom centre of the sprite's bounds.
			Assert.Equal(new Vector2(bounds.center.x, bounds.min.y), pivot.Position);
			foreach (var foot in new[] { new Vector2(1f, -3f), new Vector2(2f, -3.5f) })
			{
				pivot.Position = foot;
				Assert.True(foot == pivot.Position);
			}
			bounds = seed.GetComponent<SpriteRenderer>().bounds;
			// After the last set, the bounds put the foot exactly at (2, -3.5).
			Assert.True(new Vector2(2f, -3.5f) == new Vector2(bounds.center.x, bounds.min.y));
		}

		// ---- I6 the TextMesh Pro sample

		[Fact]
		public void Benchmark03SpawnsItsLabels()
		{
			Program.Start(Scenes.Benchmark);
			// Two NPCs with spawn type 1, built so the fields are set before Awake.
			Built<TMPro.Examples.Benchmark03>("Legacy", null, b => { b.NumberOfNPC = 2; b.SpawnType = 1; b.TheFont = new Font(); });
			Engine.Step();
			// One step later, twelve TextMeshPro labels and two TextMesh labels reading "@" exist.
			Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Count(t => t.text == "@"));
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TextMesh>().Count(t => t.text == "@"));
		}
	}
}
