// Stand-in for UnityEngine's sound (AudioClip, AudioSource, UnityEngine.Audio), ParticleSystem, PlayableDirector and Input,
// written for this project: blank clips with a length, sources that play for that long on game time, particles that live
// their lifetime, and an input that the start or a test feeds with touches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[EngineData] public float lengthValue = 1f;
		public float length { get { return lengthValue; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Only the length is kept, samples divided by frequency (44100 samples at 22050 give 2
			// s); channels and stream are ignored and no sample data exists, unlike Unity's clip.
			return new AudioClip { name = name, lengthValue = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		[EngineData] public AudioClip clipValue;
		[EngineData] public bool loopValue, playOnAwakeValue = true, muteValue;
		[EngineData] public float volumeValue = 1f;
		[EngineData] public AudioMixerGroup outputValue;
		float startedAt = -1f;
		bool paused;
		/// <summary>Every clip started anywhere, in order: the stand-in's loudspeaker.</summary>
		public static readonly List<string> Played = new List<string>();
		static readonly List<AudioSource> sounding = new List<AudioSource>();
		static AudioSource()
		{
			Engine.OnReset += () => { Played.Clear(); sounding.Clear(); };
			Engine.perFrame.Add(() => { foreach (var a in sounding.Where(a => !a.isPlaying).ToList()) a.Ended(); });
		}

		public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
		public bool loop { get { return loopValue; } set { loopValue = value; } }
		public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
		public bool mute { get { return muteValue; } set { muteValue = value; } }
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public AudioMixerGroup outputAudioMixerGroup { get { return outputValue; } set { outputValue = value; } }
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0 || paused || clipValue == null || !isActiveAndEnabled) return false;
				return loopValue || Time.time - startedAt < clipValue.length;
			}
		}
		public void Play() { if (clipValue == null) return; startedAt = Time.time; paused = false; Heard(clipValue); if (!sounding.Contains(this)) sounding.Add(this); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { if (oneShot != null) Heard(oneShot); }
		public void Stop() { Ended(); startedAt = -1f; }
		void Ended() { if (sounding.Remove(this)) Console.WriteLine("Sound " + clipValue?.name + " stops (" + name + ")"); }
		/// <summary>The loudspeaker: a log line and the list of started clips.</summary>
		void Heard(AudioClip c)
		{
			Played.Add(c.name);
			Console.WriteLine("Sound " + c.name + " starts" + (loopValue && c == clipValue ? ", looping" : "") + (muteValue ? ", muted" : "") + " (" + name + ")");
		}
		void OnEnable() { if (playOnAwakeValue) Play(); }
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public float remainingLifetime { get; set; }
		}
		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem s) { system = s; }
			public int maxParticles { get { return system.maxParticlesValue; } set { system.maxParticlesValue = value; } }
			public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
			public bool loop { get { return system.loopValue; } set { system.loopValue = value; } }
			public MinMaxGradient startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }
			public MinMaxCurve startLifetime { get { return system.lifetimeValue; } set { system.lifetimeValue = value.constant; } }
		}
		public struct MinMaxGradient
		{
			/// <summary>
			/// The color is dropped, so startColor reads back a value carrying none, unlike Unity,
			/// which keeps it.
			/// </summary>
			public MinMaxGradient(Color color) { }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		/// <summary>
		/// Play emits burstValue particles at once, capped at maxParticlesValue, and a looping
		/// system re-emits only once all have died; Unity emits over time from its emission
		/// settings.
		/// </summary>
		[EngineData] public int maxParticlesValue = 10, burstValue = 5;
		[EngineData] public float durationValue = 1f, lifetimeValue = 1f;
		[EngineData] public bool loopValue;
		[EngineData] public MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
		readonly List<Particle> particles = new List<Particle>();
		float playingSince = -1f;
		static readonly List<ParticleSystem> live = new List<ParticleSystem>();
		static ParticleSystem() { Engine.perFrame.Add(() => { foreach (var p in live.ToList()) p.Tick(); }); }

		public MainModule main { get { return new MainModule(this); } }
		public int particleCount { get { return particles.Count; } }
		public bool isPlaying { get { return playingSince >= 0 && (loopValue || Time.time - playingSince < durationValue || particles.Count > 0); } }
		public void Play(bool withChildren = true)
		{
			playingSince = Time.time;
			Emit(Mathf.Min(burstValue, maxParticlesValue));
			if (!live.Contains(this)) live.Add(this);
			if (withChildren) foreach (var child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Play(false);
		}
		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < maxParticlesValue; i++)
				particles.Add(new Particle { remainingLifetime = lifetimeValue });
		}
		public void Stop(bool withChildren = true) { playingSince = -1f; if (withChildren) foreach (var child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Stop(false); }
		public int GetParticles(Particle[] buffer)
		{
			int n = Math.Min(buffer.Length, particles.Count);
			for (int i = 0; i < n; i++) buffer[i] = particles[i];
			return n;
		}
		void Tick()
		{
			if (destroyed) { live.Remove(this); return; }
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				var p = particles[i];
				p.remainingLifetime -= Time.deltaTime;
				if (p.remainingLifetime <= 0) particles.RemoveAt(i); else particles[i] = p;
			}
			if (playingSince >= 0 && loopValue && particles.Count == 0) Emit(Mathf.Min(burstValue, maxParticlesValue));
			if (playingSince >= 0 && !loopValue && Time.time - playingSince >= durationValue && particles.Count == 0) { playingSince = -1f; live.Remove(this); }
		}
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, G = 103, H = 104 }

	/// <summary>The input of one finger (or the mouse): the start and the tests feed it, one state per frame.</summary>
	public static class Input
	{
		static readonly Queue<(Vector2 pos, bool down)> feed = new Queue<(Vector2, bool)>();
		static readonly HashSet<KeyCode> keysFed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static bool pressed, wasPressed;
		static Vector2 position;
		static Input() { Engine.OnReset += () => { feed.Clear(); pressed = wasPressed = false; keysFed.Clear(); keysDown.Clear(); }; }

		/// <summary>Queues the finger's state for a coming frame: at that screen point, touching or not.</summary>
		public static void Feed(Vector2 screenPosition, bool down) { feed.Enqueue((screenPosition, down)); }
		public static bool HasPendingInput { get { return feed.Count > 0; } }

		internal static void BeginFrame()
		{
			wasPressed = pressed;
			if (feed.Count > 0) { var f = feed.Dequeue(); position = f.pos; pressed = f.down; }
			keysDown.Clear();
			keysDown.UnionWith(keysFed);
			keysFed.Clear();
		}

		public static Vector3 mousePosition { get { return position; } }
		/// <summary>
		/// Only button 0 is fed; any other button reads false, where Unity also reports the right
		/// and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && pressed && !wasPressed; }
		public static bool GetMouseButton(int button) { return button == 0 && pressed; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		[EngineData] public AudioMixer audioMixerValue;
	}
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		/// <summary>
		/// Any name is accepted and true returned, where Unity returns false for a parameter the
		/// mixer does not expose; GetFloat returns false for a name never set.
		/// </summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
	}
}

namespace UnityEngine.Playables
{
	public class PlayableDirector : Behaviour
	{
		[EngineData] public double durationValue = 1.0;
		public double duration { get { return durationValue; } }
	}
}
