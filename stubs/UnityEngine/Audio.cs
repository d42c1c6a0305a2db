// Stand-in for the Unity engine: sound and animation, recorded rather than played: what an audio
// source plays and which clip an Animation crossfades to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>HOST: the clip's length in seconds.</summary>
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		/// <summary>HOST: whether Play was called last, rather than Stop.</summary>
		[NonSerialized] public bool isPlaying;

		/// <summary>HOST: every clip played, by a source or at a point, in order.</summary>
		public static readonly List<AudioClip> played = new List<AudioClip>();

		public void Play()
		{
			isPlaying = true;
			played.Add(clip);
		}

		public void Stop() { isPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { played.Add(clip); }
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public float length;
		public float speed = 1f;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] string playing;

		/// <summary>HOST: a clip of the model, as the editor imported it.</summary>
		public void AddClip(string name, float length)
		{
			AnimationState s = new AnimationState();
			s.name = name;
			s.length = length;
			states.Add(s);
		}

		/// <summary>The state of the named clip, or null when the model has no such clip.</summary>
		public AnimationState this[string name] {
			get {
				foreach (AnimationState s in states) {
					if (s.name == name) {
						return s;
					}
				}
				return null;
			}
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f); }
		public void CrossFade(string animation, float fadeLength) { playing = animation; }

		/// <summary>HOST: whether the named clip is the one last crossfaded to.</summary>
		public bool IsPlaying(string name) { return playing == name; }
	}
}
