// Stand-in for the Unity engine: animation, audio, renderers, materials, textures, cameras and the
// GUITexture/GUIText screen elements. Nothing is drawn or heard; each keeps its state for the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] => states.Find(s => s.clip == name);

		// The name of the clip now playing, or null.
		public string playing => states.Find(s => s.playing)?.clip;

		// Host-side: gives this animation a clip.
		public void AddClip(string name, float length, bool loop)
		{
			var state = this[name];
			if (state is null)
				states.Add(state = new AnimationState { clip = name });
			state.length = length;
			state.loop = loop;
		}

		// The clip becomes the playing one and the others stop; a clip not already playing starts
		// from its beginning (its end when it runs backwards).
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state is null)
				return false;
			foreach (var other in states)
				if (!ReferenceEquals(other, state))
					other.playing = false;
			if (!state.playing)
			{
				state.time = state.speed < 0 ? state.length : 0;
				state.playing = true;
			}
			return true;
		}

		public void CrossFade(string animation) => Play(animation);

		public bool IsPlaying(string name) => this[name]?.playing == true;

		internal void Step(float dt)
		{
			foreach (var s in states.Where(s => s.playing))
			{
				s.time += dt * s.speed;
				if (s.loop)
				{
					if (s.length > 0)
						s.time = (s.time % s.length + s.length) % s.length;
				}
				else if (s.speed >= 0 ? s.time > s.length : s.time < 0)
					s.playing = false;
			}
		}

		internal override void Cloned() => states = states.Select(s => s.Copy()).ToList();
	}

	public sealed class AnimationState
	{
		internal string clip;
		internal bool playing, loop;

		public float speed { get; set; } = 1;
		public float time { get; set; }
		public float length { get; internal set; }
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }

		public static implicit operator bool(AnimationState exists) => exists is not null;

		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Renderer : Component
	{
		Material shared;
		bool own;

		public bool enabled { get; set; } = true;

		// As in Unity, reading the material gives this renderer its own copy of a shared one.
		public Material material
		{
			get
			{
				if (!own && shared is not null)
				{
					shared = (Material)shared.Copy();
					shared.name += " (Instance)";
					own = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				own = true;
			}
		}

		internal override void Cloned() => own = false;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour
	{
		// The Camera of the first active object tagged "MainCamera".
		public static Camera main => GameObject.FindWithTag("MainCamera")?.camera;
	}

	// A screen image placed at its transform's viewport position (0..1, y up) plus a pixel inset.
	public class GUITexture : Behaviour
	{
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }

		public Rect GetScreenRect()
		{
			var p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
	}
}
