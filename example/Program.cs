// The start program: it does the Unity host's part, building the two scenes in code (blank art) and
// running frames of the engine stand-in for the commands typed on standard input.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// The static initializer builds these before Main runs. Car passes each one to Engine.Prefab,
	/// so the ten cars stay out of the scene, are never updated and outlive every Engine.Load.
	/// </summary>
	static GameObject[] cars = Enumerable.Range(0, 10).Select(Car).ToArray(); // prefabs for both scenes
	static List<GameObject> ui = new List<GameObject>();
	public static int scene;
	/// <summary>
	/// DeclaredOnly limits commands to public methods a script declares itself, so inherited
	/// members such as StartCoroutine can't be run. Build reads MenuManager's own fields with the
	/// same flags.
	/// </summary>
	const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	public static void Main()
	{
		Console.WriteLine(Start());
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
		{
			try
			{
				Console.WriteLine(Run(line));
			}
			catch (Exception e)
			{
				// GetBaseException unwraps the TargetInvocationException that MethodInfo.Invoke
				// puts around a script's exception, so the script's own message is printed and the
				// loop goes on.
				Console.WriteLine("error: " + e.GetBaseException().Message);
			}
		}
	}

	public static string Start()
	{
		// Resetting quit and reloading scene 0 lets Start be called again, as the tests do. The
		// one frame runs the menu scripts' Awake and Start.
		Engine.build = Build;
		Engine.quit = false;
		Engine.Load(0);
		Frames(1);
		return Status();
	}

	// Runs one typed command and what follows it, then says what a player sees.
	public static string Run(string line)
	{
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A trailing integer is the count, and otherwise it is 1: "touch f 300" gives 300, while
		// "SpawnCar" and "hold W" give 1.
		int n = word.Length > 1 && int.TryParse(word[^1], out int number) ? number : 1;
		switch (word.FirstOrDefault())
		{
			case null:
			case "wait":
				break;
			case "hold":
				// Each letter of the second word is a key name, so "hold WA 10" holds W and A. A
				// letter that isn't a KeyCode makes Enum.Parse throw.
				Engine.keys.UnionWith(word[1].Select(key => Enum.Parse<KeyCode>(key.ToString())).ToList());
				break;
			case "touch":
				Touch(word[1], true);
				break;
			case "click":
				GameObject.Find(word[1]).GetComponent<Button>().onClick.Invoke();
				break;
			default:
				// Picks the first script on an active object that declares a public method with
				// this name. A method with one parameter gets n, as in "BuyAMap 1".
				MonoBehaviour script = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(s => s.GetType().GetMethod(word[0], flags) != null);
				if (script == null)
					return "unknown command: " + word[0];
				MethodInfo method = script.GetType().GetMethod(word[0], flags);
				method.Invoke(script, method.GetParameters().Length == 1 ? new object[] { n } : null);
				break;
		}
		// Only hold, touch and wait run for n frames; every other command, and an empty line, runs
		// one frame.
		Frames(word.Length > 0 && word[0] is "hold" or "touch" or "wait" ? n : 1);
		// Clearing the keys after the frames means they are held only for this command, so the
		// next frame's GetKeyUp sees them released.
		Engine.keys.Clear();
		if (word.FirstOrDefault() == "touch")
			Touch(word[1], false);
		return Status();
	}

	// Sets the on-screen buttons that GameManager reads: f gas, s brake, l left, r right.
	static void Touch(string buttons, bool down)
	{
		GameManager gm = Object.FindObjectOfType<GameManager>();
		// Each letter names a public bool field, so "fr" sets gas and right together. A letter
		// with no such field makes GetField return null, and SetValue then throws.
		foreach (char button in buttons)
			typeof(GameManager).GetField(button.ToString()).SetValue(gm, down);
	}

	// Runs n frames, and one more after a scene load so that the new scene has started.
	static void Frames(int n)
	{
		int before = scene;
		for (int i = 0; i < n && !Engine.quit; i++)
			Engine.Frame();
		// Build changes scene when a load left pending at the end of a frame is carried out. The
		// extra frame runs the new scripts' Awake and Start before Status reads them.
		if (scene != before)
			Engine.Frame();
	}

	public static string Status()
	{
		if (scene == 0)
		{
			PlayerCarController shown = Object.FindObjectOfType<PlayerCarController>();
			// Every Text is listed, hidden or not, except CarCost, which counts only while
			// LockPanel is active, because Find skips inactive objects.
			var texts = ui.Select(g => g.GetComponent<Text>()).Where(t => t != null && (t.gameObject.name != "CarCost" || GameObject.Find("LockPanel") != null));
			return "menu | money " + PlayerPrefs.GetInt("money") + " | car " + PlayerPrefs.GetInt("currCar") + " shown " + (shown == null ? "none" : shown.gameObject.name)
				+ " | " + string.Join(" ", texts.Select(t => t.gameObject.name + "=" + t.text))
				+ " | shown: " + string.Join(" ", ui.Where(g => g.activeInHierarchy && g.GetComponent<Text>() == null).Select(g => g.name));
		}
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		return "game | x " + player.transform.position.x.ToString("0.0") + " z " + player.transform.position.z.ToString("0.0")
			+ " speed " + player.GetComponent<PlayerCarController>().speed.ToString("0.0")
			+ " | blocks " + GameObject.FindGameObjectsWithTag("road").Length + " | bots " + GameObject.FindGameObjectsWithTag("botcar").Length
			+ " | camera z " + Object.FindObjectOfType<CameraController>().transform.position.z.ToString("0.0") + " | money " + PlayerPrefs.GetInt("money");
	}

	static void Build(int n)
	{
		scene = n;
		ui.Clear();
		if (n == 0)
		{
			MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
			menu.car = cars;
			menu.Cylinder = Engine.Prefab(new GameObject("Cylinder"));
			// Each Text, Button and GameObject that the menu holds is an object named after its field
			foreach (FieldInfo field in typeof(MenuManager).GetFields(flags).Where(f => f.Name != "car" && f.Name != "Cylinder"))
			{
				// An array field gets three objects named with 1 to 3 appended, so lockers gives
				// lockers1, lockers2 and lockers3. A field of any type other than GameObject gets
				// a component added through the generic AddComponent.
				if (field.FieldType == typeof(GameObject[]))
					field.SetValue(menu, new[] { Make(field.Name + 1), Make(field.Name + 2), Make(field.Name + 3) });
				else if (field.FieldType == typeof(GameObject))
					field.SetValue(menu, Make(field.Name));
				else
					field.SetValue(menu, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(Make(field.Name), null));
			}
			menu.GradePanel.SetActive(false);
			menu.LockPanel.SetActive(false);
			menu.mustext.SetActive(false);
			GameObject panel = Make("Panel"); // the loading panel
			panel.transform.parent = new GameObject("Canvas").transform;
			panel.SetActive(false);
			new GameObject("LANRIDORFlurry").AddComponent<LANRIDORFlurry>();
			return;
		}
		// Frame sends Awake in scene order, so creating GameManager first lets it instantiate the
		// player before MapGenerator's scripts are woken.
		new GameObject("GameManager").AddComponent<GameManager>().car = cars;
		MapGenerator map = new GameObject("MapGenerator").AddComponent<MapGenerator>();
		map.block_Jungle = new[] { Block("Jungle") };
		map.block_Desert = new[] { Block("Desert") };
		map.block_Grass = new[] { Block("Grass") };
		map.block_Winter = new[] { Block("Winter") };
		// Bots get a box but no Rigidbody, so the player's car, the only body, is the one told of
		// contacts.
		map.botsCar = new[] { Engine.Prefab(Body("botcar", "botcar")) };
		GameObject sound = new GameObject("SoundManager");
		sound.AddComponent<AudioSource>();
		SoundManager sounds = sound.AddComponent<SoundManager>();
		// The stub AudioSource counts a clip as playing for its length in game time. The engine
		// clip's 2 s is 100 frames of 0.02 s each.
		sounds.carSound = new AudioClip { name = "engine", length = 2 };
		sounds.ccrashSound = new AudioClip { name = "crash", length = 1 };
		new GameObject("Camera").AddComponent<CameraController>();
	}

	static GameObject Make(string name)
	{
		var go = new GameObject(name);
		ui.Add(go);
		return go;
	}

	static Transform Child(GameObject parent, string name)
	{
		Transform child = new GameObject(name).transform;
		child.parent = parent.transform;
		return child;
	}

	// A road block: four children, the fourth at the block's origin, where the next block begins.
	static GameObject Block(string theme)
	{
		var block = new GameObject(theme) { tag = "road" };
		for (int i = 0; i < 4; i++)
			Child(block, theme + i);
		return Engine.Prefab(block);
	}

	static GameObject Body(string name, string tag)
	{
		var body = new GameObject(name) { tag = tag };
		// Two such boxes touch when their centres are less than 2 apart in x, 1 in y and 4 in z,
		// which is half the summed sizes. A bot 3 ahead of the car therefore touches it at once.
		body.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		return body;
	}

	static GameObject Car(int i)
	{
		GameObject car = Body("car" + i, "Player");
		car.AddComponent<Rigidbody>();
		PlayerCarController pcc = car.AddComponent<PlayerCarController>();
		// Stats grow with the index: car0 has top speed 40 and acceleration 3, and car9 has 130
		// and 12.
		pcc.maxSpeed = 40 + 10 * i;
		pcc.acceleration = 3 + i;
		pcc.handling = 10 + i;
		pcc.prestige = 1 + i;
		pcc.Mesh = Child(car, "Mesh");
		pcc.wheel = Enumerable.Range(0, 4).Select(w => Child(car, "wheel" + w)).ToArray();
		return Engine.Prefab(car);
	}
}
