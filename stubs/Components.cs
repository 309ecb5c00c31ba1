// Stand-in of the Unity engine (not Unity's code): input, physics, rendering, sound and GUI parts,
// kept plain: they hold their values and nothing simulates; the host sets input and moves bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Return, Escape, Space, Menu, LeftShift, RightShift, UpArrow, DownArrow, LeftArrow, RightArrow,
		Home, End, PageUp, PageDown, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15
	}

	public struct Touch
	{
		public Vector2 position;
	}

	// Keys and axes as the host sets them, for the keyboard and for the Moga controller. Press: down
	// and held on the next frame only; Hold: held until Release.
	internal class Keys
	{
		HashSet<KeyCode> held = new HashSet<KeyCode>();
		Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
		Dictionary<string, float> axes = new Dictionary<string, float>();

		public bool GetKey(KeyCode k) { return held.Contains(k) || GetKeyDown(k); }
		public bool GetKeyDown(KeyCode k) { return downFrame.TryGetValue(k, out int f) && f == Time.frameCount; }
		public float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }

		public void Press(KeyCode k) { downFrame[k] = Time.frameCount + 1; }
		public void Hold(KeyCode k) { if (held.Add(k)) downFrame[k] = Time.frameCount + 1; }
		public void Release(KeyCode k) { held.Remove(k); }
		public void SetAxis(string name, float value) { axes[name] = value; }
		public void Reset() { held.Clear(); downFrame.Clear(); axes.Clear(); }
	}

	// The keyboard's keys and axes, the tilt and the touches as the host sets them.
	public static class Input
	{
		static Keys keys = new Keys();
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];

		public static bool GetKey(KeyCode k) { return keys.GetKey(k); }
		public static bool GetKeyDown(KeyCode k) { return keys.GetKeyDown(k); }
		public static float GetAxis(string name) { return keys.GetAxis(name); }

		public static void Press(KeyCode k) { keys.Press(k); }
		public static void Hold(KeyCode k) { keys.Hold(k); }
		public static void Release(KeyCode k) { keys.Release(k); }
		public static void SetAxis(string name, float value) { keys.SetAxis(name, value); }
		public static void Reset() { keys.Reset(); touches = new Touch[0]; acceleration = Vector3.zero; }
	}

	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public float mass = 1;
		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Here the force changes velocity at once, while in Unity it takes effect at the next
			// physics step.
			if (mode == ForceMode.Force) force = force * (Time.deltaTime / mass);
			else if (mode == ForceMode.Acceleration) force = force * Time.deltaTime;
			else if (mode == ForceMode.Impulse) force = force / mass;
			velocity = velocity + force;
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider { }
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}
	public struct WheelFrictionCurve
	{
		public float extremumValue, asymptoteValue, stiffness;
	}
	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle;
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
	}
	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public Collision(GameObject other, Vector3 relativeVelocity) { gameObject = other; this.relativeVelocity = relativeVelocity; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
		/// <summary>
		/// These do nothing in this stub, while Unity computes normals and bounds from the
		/// vertices.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void Optimize() { }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Material : Object
	{
		public Shader shader;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
	}
	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}
	public class MeshRenderer : Renderer { }

	public class TerrainData : Object
	{
		public int heightmapWidth = 33;
		public int heightmapHeight = 33;
		public Vector3 size = new Vector3(32, 600, 32);
		public Vector3 heightmapScale { get { return new Vector3(size.x / (heightmapWidth - 1), size.y, size.z / (heightmapHeight - 1)); } }
	}
	public class Terrain : Component
	{
		public TerrainData terrainData = new TerrainData();
	}

	public enum LightShadows { None, Hard, Soft }
	public class Light : Behaviour
	{
		public LightShadows shadows;
	}
	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;
	}
	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
	}

	// GUIElement: transform.position is the place on screen (0..1), pixelInset the rect in pixels
	// from there, y up from the bottom.
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUIStyleState { public Color textColor = Color.white; }
	public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public class GUISkin : Object { }

	public struct Matrix4x4
	{
		internal float angle;
		/// <summary>
		/// This holds only a zero angle, while Unity's identity is the matrix with ones on its
		/// diagonal.
		/// </summary>
		public static Matrix4x4 identity { get { return new Matrix4x4(); } }
	}

	// What OnGUI drew this frame, for the host to show.
	public class GUIItem
	{
		public string kind, text;
		public Rect rect;
		public float angle;
		public override string ToString() { return kind + " " + rect + " " + text + (angle != 0 ? " turned " + angle.ToString("0") : ""); }
	}

	public static class GUI
	{
		public static List<GUIItem> Items = new List<GUIItem>();
		public static GUISkin skin;
		public static Matrix4x4 matrix;
		static void Add(string kind, Rect r, string text) { Items.Add(new GUIItem { kind = kind, rect = r, text = text, angle = matrix.angle }); }
		public static void Label(Rect r, string text) { Add("Label", r, text); }
		public static void Label(Rect r, string text, GUIStyle style) { Add("Label", r, text); }
		public static void Box(Rect r, string text) { Add("Box", r, text); }
		public static void DrawTexture(Rect r, Texture t) { Add("Texture", r, t == null ? "" : t.name); }
	}
	public static class GUIUtility
	{
		/// <summary>
		/// Only the angle adds up here and the pivot is ignored, while Unity turns GUI.matrix about
		/// the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivot) { GUI.matrix.angle += angle; }
	}
}
