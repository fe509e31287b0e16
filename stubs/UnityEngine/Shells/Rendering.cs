// Stand-in for UnityEngine rendering shells (Renderer, Material, lights, particles, text meshes, render settings, gizmos): plain stand-in, keeps what is set; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component
	{
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
	}

	public partial class GameObject
	{
		public Renderer renderer => GetComponent<Renderer>();
	}

	public class Material : Object
	{
		public string shaderName;
		public int renderQueue = 2000;
		public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(string shaderName) { this.shaderName = shaderName; name = shaderName; }
		public Material(Material source)
		{
			shaderName = source.shaderName; name = source.name; renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => textures.TryGetValue("_MainTex", out var t) ? t : null; set => SetTexture("_MainTex", value); }
		public Color GetColor(string n) => colors.TryGetValue(n, out var c) ? c : Color.white;
		public void SetColor(string n, Color c) => colors[n] = c;
		public void SetFloat(string n, float v) => floats[n] = v;
		public void SetTexture(string n, Texture t) => textures[n] = t;
	}

	public class Renderer : Component
	{
		// Arrays are replaced, never written into, so clones made by copying fields stay apart.
		Material[] shared = new Material[0];
		[System.NonSerialized] Renderer instancedFor;
		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set { var a = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone(); a[0] = value; shared = a; }
		}
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }

		// Like Unity, the first read of material(s) gives this renderer its own copies.
		public Material material { get => materials[0]; set { sharedMaterial = value; instancedFor = this; } }
		public Material[] materials
		{
			get
			{
				if (shared.Length == 0 || shared[0] == null) sharedMaterial = new Material("Default-Diffuse");
				if (!ReferenceEquals(instancedFor, this))
				{
					var a = new Material[shared.Length];
					for (int i = 0; i < a.Length; i++) a[i] = shared[i] ? new Material(shared[i]) : null;
					shared = a; instancedFor = this;
				}
				return (Material[])shared.Clone();
			}
		}
	}

	public class TrailRenderer : Renderer
	{
		public bool autodestruct { get; set; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10;
		public float startSpeed { get; set; } = 5;
		public bool isPlaying { get; private set; } = true;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1;
	}

	public class Flare : Object { }
	public class Sprite : Object { }

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1;
		public Color color { get; set; } = Color.white;
		public float fadeSpeed { get; set; } = 3;
		public Flare flare { get; set; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public float characterSize { get; set; } = 1;
	}

	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public sealed class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Material skybox { get; set; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public sealed class Graphics
	{
		/// <summary>
		/// Blit does nothing in this stub, so dest keeps its old contents, unlike Unity, which
		/// draws source into dest through mat.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
