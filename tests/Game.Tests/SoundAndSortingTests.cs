using System;
using System.IO;
using System.Linq;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs H1–H6 (sound) and I1–I3, I6 (draw order, pivot, the TextMesh Pro sample); I4 and I5 are in CoreJobsTests.</summary>
	public class SoundAndSortingTests : GameTest
	{
		static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

		/// <summary>The main scene's managers: a "GameManager" object and an "AudioEffectManager" object with its clips and groups.</summary>
		static AudioEffectManager Managers()
		{
			SoundHelper.SoundEnabled = true;
			Scenes.New("GameManager", null, typeof(GameManager));
			var audio = Scenes.New("AudioEffectManager", null, typeof(AudioEffectManager)).GetComponent<AudioEffectManager>();
			audio.Effect = new AudioMixerGroup { name = "Effect" };
			audio.Music = new AudioMixerGroup { name = "Music" };
			audio.DefaultIconBtnTab = Clip("icon_tab");
			return audio;
		}

		/// <summary>A room: the Level with its sorting manager, and the input handler that its cleanup clears.</summary>
		static Level NewLevel(string name = "Level")
		{
			if (UnityEngine.Object.FindObjectOfType<InputHandler>() == null) Scenes.New("InputHandler", null, typeof(InputHandler));
			return Scenes.New(name, null, typeof(Level), typeof(SortingComponentManager)).GetComponent<Level>();
		}

		/// <summary>An object as a scene holds it: inspector fields are set before Awake.</summary>
		static T Built<T>(string name, Transform parent, Action<T> setup) where T : Component
		{
			GameObject go = null;
			Engine.Build(() => { go = Scenes.New(name, parent, typeof(T)); setup(go.GetComponent<T>()); }, () => new[] { go });
			return go.GetComponent<T>();
		}

		static string Logged(Action action)
		{
			var old = System.Console.Out;
			var log = new StringWriter();
			System.Console.SetOut(log);
			try { action(); } finally { System.Console.SetOut(old); }
			return log.ToString();
		}

		// ---- H1 shared sound effects

		[Fact]
		public void SharedEffectsPlayOnTheManagerLoopUntilStoppedAndAreCleanedUp()
		{
			var audio = Managers();
			var loop = audio.PlayAudioEffect(Clip("radio"), true);
			var once = audio.PlayAudioEffect(Clip("drop"));
			audio.PlayMiscAudio(Plant.SoundKeyTap);
			Assert.Equal(new[] { "radio", "drop", "plant_tap" }, AudioSource.Played);

			Engine.Run(2f);
			Assert.True(loop.Source.isPlaying);
			Assert.True(once.Source == null);
			bool finished = false;
			loop.OnFinish = () => finished = true;
			loop.Stop();
			Engine.Step();
			Assert.True(finished);
			Assert.Empty(audio.PlayingAudioEffects);
			Assert.Single(audio.GetComponents<AudioSource>());
		}

		[Fact]
		public void SoundSettingsMuteEffectsAndTheSavedSwitchStopsNewOnes()
		{
			var audio = Managers();
			var running = audio.PlayAudioEffect(Clip("radio"), true);
			GameManager.Instance.PlaySoundEffects = false;
			Assert.True(audio.PlayAudioEffect(Clip("drop")).Source.mute);
			try
			{
				SoundHelper.SoundEnabled = false;
				Assert.Null(audio.PlayAudioEffect(Clip("door")));
				audio.PlayMiscAudio(Plant.SoundKeyTap);
				Assert.Equal(new[] { "radio", "drop" }, AudioSource.Played);
			}
			finally { SoundHelper.SoundEnabled = true; }
		}

		[Fact]
		public void MissingClipsPlayNothingAndWarn()
		{
			var audio = Managers();
			audio.DefaultIconBtnTab = null;
			string log = Logged(() =>
			{
				Assert.Null(audio.PlayAudioEffect(null, true));
				Assert.Null(audio.PlayAudioEffectRnd(new AudioClip[0]));
				audio.PlayMiscAudio("no_such_key");
				Scenes.New("Button", null, typeof(PlayDefaultBtnSound)).GetComponent<PlayDefaultBtnSound>().Play();
				var atmo = Scenes.New("Garden", null, typeof(AtmoSound));
				Engine.Step();
				UnityEngine.Object.Destroy(atmo);
				Engine.Step();
			});
			Assert.Empty(AudioSource.Played);
			Assert.Empty(Engine.Errors);
			Assert.Contains("GetRndClip failed", log);
			Assert.Contains("no references found for 'no_such_key'", log);
			Assert.Equal(5, log.Split("PlayAudioEffect failed, given clip is null").Length - 1);
		}

		// ---- H2 sounds by id

		[Fact]
		public void IdSoundReplacesItselfAndStopsWhenTheLevelIsCleanedUp()
		{
			var audio = Managers();
			var level = NewLevel();
			Built<CancelIdAudio>("Lukas", level.transform, c => c.Set("audioIdsToCancel", new[] { "LukasIdle" }));
			var first = audio.PlayIdAudioEffect("LukasIdle", Clip("idle1"), true);
			var second = audio.PlayIdAudioEffect("LukasIdle", Clip("idle2"), true);
			Assert.False(first.Source.isPlaying);
			Assert.True(second.Source.isPlaying);

			level.CleanUpLevel();
			Assert.False(second.Source.isPlaying);
			Engine.Step();
			Assert.Empty(audio.PlayingAudioEffects);
		}

		[Fact]
		public void UnknownIdsAndCancelOffLeaveTheSoundUntilCancelledByHand()
		{
			var audio = Managers();
			var level = NewLevel();
			var cancel = Built<CancelIdAudio>("Radio", level.transform, c => c.Set("audioIdsToCancel", new[] { "radio" }).Set("cancelOnLevelExit", false));
			var radio = audio.PlayIdAudioEffect("radio", Clip("song"), true);
			audio.StopIdAudioEffect("unknown");
			level.CleanUpLevel();
			Assert.True(radio.Source.isPlaying);
			cancel.CancelIdAudios();
			Assert.False(radio.Source.isPlaying);
			Assert.Contains("LevelToLoad is Missing", Logged(() => Scenes.New("Loose", null, typeof(CancelIdAudio))));
		}

		// ---- H3 per-object clip player

		[Fact]
		public void PlayAudioStartsWithTheObjectLoopsOnTheEffectGroupAndStopsAtLevelEnd()
		{
			var audio = Managers();
			var level = NewLevel();
			var radio = Built<PlayAudio>("Radio", level.transform, p =>
			{
				p.AudioClip = Clip("song");
				p.Loop = true;
				p.PlayOnLevelEnd = true;
				p.Set("playOnScritpStart", true);
			});
			Engine.Run(3f);
			Assert.Equal(new[] { "song" }, AudioSource.Played);
			Assert.True(radio.AudioSource.isPlaying);
			Assert.Same(audio.Effect, radio.AudioSource.outputAudioMixerGroup);

			level.CleanUpLevel();
			Assert.False(radio.AudioSource.isPlaying);
		}

		[Fact]
		public void PlayAudioDelaysWaitsForTheClipAndCallsBackAtItsEnd()
		{
			Managers();
			var bird = Built<PlayAudio>("Bird", null, p => { p.AudioClip = Clip("tweet"); p.PlayDelayedOnStart = true; p.WaitForFinish = true; });
			Engine.Run(1f);
			Assert.Empty(AudioSource.Played);
			Engine.Run(0.3f);
			bird.AudioPlay();
			Assert.Equal(new[] { "tweet" }, AudioSource.Played);

			int finished = 0;
			var caterpillar = Built<PlayAudio>("Caterpillar", null, p => p.AudioClip = Clip("munch"));
			caterpillar.OnFinishCallBack = () => finished++;
			caterpillar.AudioPlay();
			Engine.Run(0.9f);
			Assert.Equal(0, finished);
			Engine.Run(0.2f);
			Assert.Equal(1, finished);
			caterpillar.AudioPlay();
			caterpillar.AudioStop();
			Engine.Run(1.5f);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void PlayAudioOutsideALevelStillLoopsAndSoundOffKeepsItSilent()
		{
			Managers();
			var loose = Built<PlayAudio>("Loose", null, p => { p.AudioClip = Clip("hum"); p.Loop = true; p.PlayOnLevelEnd = true; });
			Assert.Empty(Engine.Errors);
			loose.AudioPlay();
			Engine.Run(2f);
			Assert.True(loose.AudioSource.isPlaying);
			loose.AudioStop();
			try
			{
				SoundHelper.SoundEnabled = false;
				loose.AudioPlay();
				Assert.False(loose.AudioSource.isPlaying);
			}
			finally { SoundHelper.SoundEnabled = true; }
		}

		[Fact]
		public void H3_TheBedroomMusicStartsWithItsFloorLoopsAsMusicAndStopsWhenTheFloorIsLeft()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3);
			Commands.Execute("tap HouseDoor");
			Engine.Run(3);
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
			Commands.Execute("tap Bedroom/ButtonDown");
			Assert.False(music.isPlaying);
		}

		// ---- H4 ambient loop

		[Fact]
		public void AtmoSoundLoopsWhileItsObjectLives()
		{
			var audio = Managers();
			var garden = Built<AtmoSound>("Garden", null, a => a.audioClipAtmp = Clip("birds"));
			Engine.Run(3f);
			var source = audio.GetComponents<AudioSource>().Single();
			Assert.True(source.isPlaying);
			Assert.Equal("birds", source.clip.name);

			UnityEngine.Object.Destroy(garden.gameObject);
			Engine.Step();
			Engine.Step();
			Assert.Empty(audio.GetComponents<AudioSource>());
		}

		// ---- H5 particle sound

		[Fact]
		public void ParticleSoundPlaysOnceAsEachParticleDies()
		{
			Managers();
			var fountain = Scenes.New("Fountain", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(PlayAudio));
			var particles = fountain.GetComponent<ParticleSystem>();
			particles.burstValue = 1;
			fountain.GetComponent<PlayAudio>().AudioClip = Clip("splash");
			Built<ParticleSound>("Sound", fountain.transform, s => { s.playAudio = fountain.GetComponent<PlayAudio>(); s.particleSystemToUse = particles; });
			particles.Play();
			Engine.Run(0.8f);
			Assert.Empty(AudioSource.Played);
			Engine.Run(0.4f);
			Assert.Equal(new[] { "splash" }, AudioSource.Played);
			Engine.Run(10f);
			Assert.Single(AudioSource.Played);
		}

		[Fact]
		public void ParticleSoundWithoutItsPartsWarnsAndStaysSilent()
		{
			string log = Logged(() =>
			{
				Scenes.New("NoSystem", null, typeof(ParticleSound));
				Built<ParticleSound>("NoAudio", null, s => s.particleSystemToUse = Scenes.New("Ps", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
				Engine.Step();
			});
			Assert.Contains("ParticleSound failed, particleSystemToUse is null", log);
			Assert.Contains("ParticleSound failed, playAudio is null", log);
		}

		// ---- H6 default button sound

		[Fact]
		public void TappingAButtonPlaysTheDefaultTapSound()
		{
			var audio = Managers();
			var canvas = Scenes.New("Canvas", null, typeof(RectTransform), typeof(Canvas));
			var button = Scenes.New("IconButton", canvas.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(PlayDefaultBtnSound));
			button.GetComponent<Button>().onClick.AddListener(button.GetComponent<PlayDefaultBtnSound>().Play);
			Commands.Tap(button);
			Assert.Equal(new[] { "icon_tab" }, AudioSource.Played);
			Assert.Single(audio.PlayingAudioEffects);
		}

		// ---- I1 render order inside one hierarchy

		static SpriteRenderer NewSprite(string name, Transform parent, params Type[] more)
		{
			return Scenes.New(name, parent, new[] { typeof(SpriteRenderer) }.Concat(more).ToArray()).GetComponent<SpriteRenderer>();
		}

		[Fact]
		public void SortingComponentNumbersItsHierarchyDepthFirst()
		{
			var root = Built<SortingComponent>("Bath", null, s => s.Set("sortingOffset", 10).Set("sortingLayerName", "Default"));
			var tub = root.gameObject.AddComponent<SpriteRenderer>();
			var water = NewSprite("Water", root.transform);
			var foam = NewSprite("Foam", root.transform, typeof(OverrideSorting));
			foam.GetComponent<OverrideSorting>().AddSorting = 5;
			foam.GetComponent<OverrideSorting>().LayerName = "Default";
			var bubble = NewSprite("Bubble", foam.transform);
			var steam = Scenes.New("Steam", root.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			var duck = NewSprite("Duck", root.transform, typeof(SortingComponent));
			var beak = NewSprite("Beak", duck.transform);
			Engine.Step();
			Engine.Step();

			Assert.Equal(new[] { 10, 11, 17, 18, 19 }, new[] { tub, water, foam, bubble }.Select(r => r.sortingOrder).Append(steam.GetComponent<ParticleSystemRenderer>().sortingOrder));
			Assert.True(duck.GetComponent<SortingComponent>().IsNested);
			Assert.Equal(new[] { 20, 21 }, new[] { duck.sortingOrder, beak.sortingOrder });
		}

		[Fact]
		public void SortingLayerGoesDownTheHierarchyAndUnnestingRestoresTheOwnLayer()
		{
			var bike = Built<SortingComponent>("Bike", null, s => s.Set("sortingLayerName", "Default"));
			var frame = NewSprite("Frame", bike.transform);
			var bell = NewSprite("Bell", bike.transform, typeof(OverrideSorting));
			bell.GetComponent<OverrideSorting>().LayerName = "Background";
			var rider = Built<SortingComponent>("Rider", bike.transform, s => s.Set("sortingLayerName", "Placeable"));
			var body = NewSprite("Body", rider.transform);
			Engine.Step();

			bike.SortingLayerName = "Foreground";
			bike.SetDirty();
			Engine.Step();
			Assert.Equal(new[] { "Foreground", "Background", "Foreground" }, new[] { frame, bell, body }.Select(r => r.sortingLayerName));
			Assert.Equal("Foreground", rider.SortingLayerName);

			rider.transform.SetParent(null);
			rider.IsNested = false;
			Assert.Equal("Placeable", rider.SortingLayerName);
			Assert.Equal("Placeable", body.sortingLayerName);
		}

		// ---- I2 depth ordering across the active level

		/// <summary>The game manager's level manager, holding the active level (its Awake needs the main scene's UI, not built here).</summary>
		static void ActivateLevel(Level level)
		{
			var holder = new GameObject("LevelManager");
			holder.SetActive(false);
			var levels = holder.AddComponent<LevelManger>();
			levels.ActiveLevel = level;
			GameManager.Instance.Set("levelManger", levels);
		}

		static SpriteRenderer Placeable(string name, Level level, float y, params Type[] more)
		{
			var sorting = Built<SortingComponent>(name, level.transform, s => s.Set("sortingLayerName", "Placeable"));
			sorting.transform.position = new Vector3(0f, y, 0f);
			foreach (var t in more) sorting.gameObject.AddComponent(t);
			return sorting.gameObject.AddComponent<SpriteRenderer>();
		}

		[Fact]
		public void ObjectsLowerOnScreenDrawInFrontAndFollowTheirPivot()
		{
			Managers();
			var level = NewLevel();
			ActivateLevel(level);
			var chair = Placeable("Chair", level, 1f);
			var ball = Placeable("Ball", level, 3f, typeof(PivotPoint), typeof(UpdateSortComponent));
			ball.GetComponent<UpdateSortComponent>().Set("usePivotPointInstead", true);
			Engine.Run(1f);
			Assert.True(ball.sortingOrder < chair.sortingOrder);

			ball.transform.position = new Vector3(0f, -2f, 0f);
			Engine.Run(1f);
			Assert.True(ball.sortingOrder > chair.sortingOrder);
			Assert.Equal(100, chair.sortingOrder);
		}

		[Fact]
		public void OnlyTheActiveLevelSortsAndDestroyedOrBackgroundObjectsDropOut()
		{
			Managers();
			var active = NewLevel("Kitchen");
			var other = NewLevel("Garden");
			ActivateLevel(active);
			var cup = Placeable("Cup", active, 2f);
			var plate = Placeable("Plate", active, 0f);
			var tree = Placeable("Tree", other, 0f);
			Built<SortingComponent>("Sky", active.transform, s => s.Set("sortingLayerName", "Background"));
			Engine.Run(0.2f);
			Assert.Equal(new[] { 100, 101, 0 }, new[] { cup, plate, tree }.Select(r => r.sortingOrder));
			Assert.Equal(2, active.GetComponent<SortingComponentManager>().SortingComponents.Count);

			UnityEngine.Object.Destroy(cup.gameObject);
			Engine.Run(0.2f);
			Assert.Equal(100, plate.sortingOrder);
			Assert.Single(active.GetComponent<SortingComponentManager>().SortingComponents);
		}

		/// <summary>Starts the game in the garden and drops a flower seed from the bar just below Freddy.</summary>
		static GameObject SeedBelowFreddy()
		{
			Program.Start();
			Commands.Execute("tap ButtonPlay");
			Engine.Run(3);
			Commands.Execute("tap ContentBarButton");
			Engine.Run(1);
			Commands.Execute("drag FlowerSeed -2 -2.8");
			Engine.Run(1);
			return Commands.Find("Flower(Clone)");
		}

		[Fact]
		public void I2_ASeedBelowFreddyIsDrawnInFrontOfHimTheLawnBehindAndThePlantsSaveTheirLevel()
		{
			var seed = SeedBelowFreddy();
			int freddy = Commands.Find("Garden/Freddy").GetComponent<SpriteRenderer>().sortingOrder;
			Assert.True(seed.GetComponent<SpriteRenderer>().sortingOrder > freddy);
			Assert.InRange(Commands.Find("Plant2").GetComponent<SpriteRenderer>().sortingOrder, 100, freddy - 1);
			Assert.Equal("Placeable", Commands.Find("Lukas/Glocke").GetComponent<SpriteRenderer>().sortingLayerName);
			Assert.DoesNotContain("no sorting component", Logged(() => Commands.Execute("tap HouseDoor")));
		}

		// ---- I3 pivot point

		[Fact]
		public void I3_APlacedSeedsPivotLiesAtTheFootOfItsSprite()
		{
			var seed = SeedBelowFreddy();
			var bounds = seed.GetComponent<SpriteRenderer>().bounds;
			Assert.Equal(new Vector2(bounds.center.x, bounds.min.y), seed.GetComponent<PivotPoint>().Position);
		}

		[Fact]
		public void PivotPointLiesOnTheSpritesAndMovesTheObjectWhenSet()
		{
			var flower = Scenes.New("Flower", null, typeof(PivotPoint));
			flower.transform.position = new Vector3(2f, 3f, 0f);
			NewSprite("Stem", flower.transform);
			NewSprite("Blossom", flower.transform).transform.localPosition = new Vector3(0f, 1f, 0f);
			var pivot = flower.GetComponent<PivotPoint>();
			pivot.Point.X = 0.5f;
			pivot.SetDirty();
			Engine.Step();
			Assert.Equal(new Vector2(2f, 2.5f), pivot.Position);

			((IPivotPoint)pivot).PivotPoint = new Vector2(5f, 0f);
			Assert.Equal(new Vector3(5f, 0.5f, 0f), flower.transform.position);
			pivot.NegativY = true;
			Assert.Equal(-100f, pivot.Position.y);
		}

		// ---- I6 the TextMesh Pro sample

		[Fact]
		public void Benchmark03SpawnsItsLabels()
		{
			Program.Start(Scenes.Benchmark);
			Built<TMPro.Examples.Benchmark03>("Legacy", null, b => { b.NumberOfNPC = 2; b.SpawnType = 1; b.TheFont = new Font(); });
			Engine.Step();
			Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Count(t => t.text == "@"));
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TextMesh>().Count(t => t.text == "@"));
		}
	}
}
