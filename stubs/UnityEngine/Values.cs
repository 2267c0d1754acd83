// A plain stand-in for the Unity engine: its value types, time, input, save, random, sound, bodies and
// application, holding only what the game's scripts and the start program call.
namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	// With no renderer, a rotation holds its Euler angles in degrees.
	public struct Quaternion
	{
		public float x, y, z;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { x = x, y = y, z = z };
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { A, D, S, W }

	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.lastKeys.Contains(key) && !Engine.keys.Contains(key);
	}

	// Saved to a plain text file in the working directory, one key=value a line.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
		public static int GetInt(string key) => prefs.GetValueOrDefault(key);
		public static bool HasKey(string key) => prefs.ContainsKey(key);

		/// <summary>
		/// Writes the file on every call; Unity keeps changes in memory until Save or quitting.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			prefs.Clear();
			File.Delete(file);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
		/// <summary>
		/// max is never returned here; Unity's float Range can return it.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public class AudioClip : Object
	{
		public float length;
	}

	// Prints the clip it plays, and is playing for the clip's length.
	public class AudioSource : Behaviour
	{
		float end;
		public bool isPlaying => Time.time < end;

		public void PlayOneShot(AudioClip clip)
		{
			Console.WriteLine("sound: " + clip.name);
			end = Math.Max(end, Time.time + clip.length);
		}

		public void Stop() => end = 0;
	}

	public enum ForceMode { Impulse }

	// Holds a velocity; no gravity and no motion of its own. Its mass is 1.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
	}

	public class BoxCollider : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Collision
	{
		public Transform transform;
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public static class Application
	{
		public static void OpenURL(string url) => Console.WriteLine("open: " + url);
		public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
		public static void Quit() => Engine.quit = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Carried out at the end of the frame: the old scene's objects go and the host builds scene n.
		public static void LoadScene(int sceneBuildIndex) => Engine.pending = sceneBuildIndex;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Button : Component
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			List<Action> listeners = new List<Action>();
			public void AddListener(Action call) => listeners.Add(call);
			public void Invoke() => listeners.ForEach(call => call());
		}
	}
}
