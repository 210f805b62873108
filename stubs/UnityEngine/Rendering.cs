// Stand-in for the Unity engine's drawing, animation and sound: they keep their state only.
// Nothing is drawn or heard; a clip's length in seconds tells when it stops being played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	public class Sprite : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class RuntimeAnimatorController : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
		public Sprite sprite;
		public SpriteMaskInteraction maskInteraction;
	}

	public class SpriteMask : Renderer
	{
		public Sprite sprite;
	}

	public class LineRenderer : Renderer
	{
		public float startWidth, endWidth;
		public Color startColor = Color.white, endColor = Color.white;
		readonly List<Vector3> points = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			while (points.Count <= index) points.Add(Vector3.zero);
			points[index] = position;
		}
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
	}

	/// <summary>Keeps the state last asked for: the clip name, the layer and the normalized time.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public string playing;
		public int playingLayer;
		public float normalizedTime;

		public void Play(string stateName, int layer, float normalizedTime)
		{
			playing = stateName;
			playingLayer = layer;
			this.normalizedTime = normalizedTime;
		}

		public void Play(string stateName)
		{
			Play(stateName, 0, 0f);
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; the host gives each clip its length.</summary>
		public float length = 1f;
	}

	/// <summary>
	/// Plays clips in name only. A played clip counts as playing until its length has passed in
	/// fixed steps, unless it loops; so does a one-shot, as in the engine. One-shots are kept in a
	/// list the host can read.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		internal float played = -1f;
		[System.NonSerialized] internal float shotLeft;
		public readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

		public bool isPlaying
		{
			get { return (clip != null && played >= 0f && (loop || played < clip.length)) || shotLeft > 0f; }
		}

		public float time { get { return played < 0f ? 0f : played; } }

		public void Play()
		{
			played = 0f;
			Engine.Playing(this);
		}

		public void Stop()
		{
			played = -1f;
			shotLeft = 0f;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			oneShots.Add(new KeyValuePair<AudioClip, float>(clip, volumeScale));
			if (clip != null && clip.length > shotLeft)
			{
				shotLeft = clip.length;
				Engine.Playing(this);
			}
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		internal void Advance(float seconds)
		{
			if (played >= 0f) played += seconds;
			shotLeft -= seconds;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : UnityEngine.Object { }
}

namespace UnityEngine.UI
{
	public class Graphic : UnityEngine.Behaviour
	{
		public UnityEngine.Color color = UnityEngine.Color.white;
	}
}

namespace UnityEngine.Rendering.PostProcessing
{
	public class ParameterOverride<T>
	{
		public T value;
	}

	public class FloatParameter : ParameterOverride<float> { }

	public class PostProcessEffectSettings : UnityEngine.ScriptableObject { }

	public class Bloom : PostProcessEffectSettings
	{
		public FloatParameter softKnee = new FloatParameter { value = 0.5f };
	}

	public class PostProcessProfile : UnityEngine.ScriptableObject
	{
		public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		public T GetSetting<T>() where T : PostProcessEffectSettings
		{
			foreach (PostProcessEffectSettings s in settings)
			{
				if (s is T t) return t;
			}
			return null;
		}

		public T AddSettings<T>() where T : PostProcessEffectSettings, new()
		{
			T t = new T();
			settings.Add(t);
			return t;
		}
	}

	public class PostProcessVolume : UnityEngine.MonoBehaviour
	{
		public PostProcessProfile profile;
	}
}
