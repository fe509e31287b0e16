// Stand-in for UnityEngine.Camera, CameraClearFlags and the rigidbody/collider/camera shortcuts: working replacement for the projection maths; renders nothing.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		float? asp;
		public float aspect { get => asp ?? (float)Screen.width / Screen.height; set => asp = value; }
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		// Draws nothing; image effects on the camera get OnRenderImage, as after a real render.
		public void Render()
		{
			var src = new RenderTexture(Screen.width, Screen.height, 24); var args = new object[] { src, targetTexture };
			foreach (var b in GetComponents<MonoBehaviour>()) if (b.enabled) PlayerLoop.Call(b, "OnRenderImage", args);
		}

		public static Camera main
		{
			get
			{
				foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

		// Screen origin bottom-left in pixels; z is the distance along the camera's forward axis.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float th = TanHalf, z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * th * aspect) + 1f) / 2f * Screen.width, (l.y / (z * th) + 1f) / 2f * Screen.height, l.z);
		}

		// Starts on the near plane, through the pixel.
		public Ray ScreenPointToRay(Vector3 p)
		{
			float th = TanHalf;
			Vector3 d = new Vector3((2f * p.x / Screen.width - 1f) * th * aspect, (2f * p.y / Screen.height - 1f) * th, 1f);
			return new Ray(transform.position + transform.rotation * (d * nearClipPlane), transform.rotation * d);
		}
	}

	public partial class Component
	{
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
	}

	public partial class GameObject
	{
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
	}
}
