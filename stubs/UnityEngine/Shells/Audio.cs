// Stand-in for UnityEngine audio (AudioClip, AudioSource, AudioListener): plain stand-in, keeps settings and records what was played; makes no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; }
		public AudioClip(string name, float length = 0) { this.name = name; this.length = length; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public readonly List<string> played = new List<string>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		[System.NonSerialized] bool playing;
		float startedAt;

		// A clip without a length counts as played after the frame it started in.
		public bool isPlaying => playing && clip && (loop || Time.time - startedAt < Mathf.Max(clip.length, 1e-4f));

		public void Play()
		{
			playing = true; startedAt = Time.time;
			if (clip) played.Add(clip.name);
		}
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip) played.Add(clip.name); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (!clip) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip; s.volume = volume; s.Play();
			Object.Destroy(go, Mathf.Max(clip.length, 0.1f));
		}
	}
}
