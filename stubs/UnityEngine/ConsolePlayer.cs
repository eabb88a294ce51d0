// Stand-in for UnityEngine (the player's window): the console player, typed commands in place of the window; one frame after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class ConsolePlayer
	{
		// Frames a drag takes to reach its end point.
		const int dragFrames = 5;

		// Where commands print (show, errors); the log goes to Debug.log.
		public static TextWriter output = Console.Out;

		// The window's player runs its frames in real time (network answers come in meanwhile); tests run them at once.
		public static bool realTime;

		// Runs the commands of the input until it ends or the application quits; OnApplicationQuit runs at the end of the input.
		public static void Run(TextReader input, TextWriter output)
		{
			ConsolePlayer.output = output;
			realTime = true;
			string line;
			while ((line = input.ReadLine()) != null)
				if (!Execute(line))
					return;
			PlayerLoop.Quit();
		}

		// Runs one command and its frames; false once the application has quit.
		public static bool Execute(string line)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return true;
			int frames = 1;
			try
			{
				frames = Command(words[0], words.Skip(1).ToArray());
			}
			catch (CommandError e)
			{
				output.WriteLine("error: " + e.Message);
			}
			catch (Exception e)
			{
				// As in Unity, what a handler throws is logged and the player goes on.
				Debug.LogException(e);
			}
			output.Flush();
			if (Application.wantsToQuit && PlayerLoop.Quit())
				return false;
			for (int i = 0; i < frames; i++)
			{
				PlayerLoop.Frame();
				if (realTime)
					System.Threading.Thread.Sleep((int)(Time.frameLength * 1000));
			}
			return !(Application.wantsToQuit && PlayerLoop.Quit());
		}

		class CommandError : Exception
		{
			public CommandError(string message) : base(message)
			{
			}
		}

		// Does the command and answers the frames still to run after it.
		static int Command(string name, string[] args)
		{
			switch (name)
			{
				case "frame":
					return args.Length == 0 ? 1 : Math.Max(0, Int(args[0]));
				case "wait":
					float frameTime = Time.frameLength * (Time.timeScale > 0 ? Time.timeScale : 1f);
					return Math.Max(1, Mathf.CeilToInt(Number(Arg(args, 0)) / frameTime - 0.001f));
				case "click":
					Widget<Button>(string.Join(" ", args)).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
					return 1;
				case "type":
					Type(args);
					return 1;
				case "select":
					Widget<Dropdown>(PathBeforeLast(args)).value = Int(args.Last());
					return 1;
				case "toggle":
					string state = Arg(args, 0) == null ? null : args.Last();
					if (state != "on" && state != "off")
						throw new CommandError("toggle <path> on|off");
					Widget<Toggle>(PathBeforeLast(args)).isOn = state == "on";
					return 1;
				case "slide":
					Widget<Slider>(PathBeforeLast(args)).value = Number(args.Last());
					return 1;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(Arg(args, 0), true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || char.IsDigit(args[0][0]))
						throw new CommandError("unknown key " + Arg(args, 0));
					Input.SetKey(key, true);
					PlayerLoop.Frame();
					Input.SetKey(key, false);
					return 1;
				case "mouse":
					Input.SetMousePosition(ScreenPoint(args));
					return 1;
				case "scroll":
					Input.mouseScrollDelta = new Vector2(0, Number(Arg(args, 0)));
					return 1;
				case "press":
				case "release":
					Input.SetKey(Button(args), name == "press");
					return 1;
				case "tap":
					Tap(Button(args));
					return 1;
				case "doubletap":
					KeyCode button = Button(args);
					Tap(button);
					PlayerLoop.Frame();
					Tap(button);
					return 1;
				case "drag":
					Drag(Button(args), ScreenPoint(args.Skip(1).ToArray()));
					return 1;
				case "show":
					Show(args.Length == 0 ? null : Find(string.Join(" ", args)));
					return 1;
				case "quit":
					Application.Quit();
					return 1;
				default:
					throw new CommandError("unknown command " + name);
			}
		}

		static void Type(string[] args)
		{
			// The path may hold spaces: the shortest leading words that name an input field.
			for (int n = 1; n <= args.Length; n++)
			{
				GameObject go = GameObject.Find(string.Join(" ", args.Take(n)));
				if (go != null && go.GetComponent<InputField>() != null)
				{
					string text = string.Join(" ", args.Skip(n));
					InputField field = Widget<InputField>(string.Join(" ", args.Take(n)));
					field.text = text;
					field.onEndEdit.Invoke(text);
					return;
				}
			}
			throw new CommandError("no InputField at " + string.Join(" ", args));
		}

		static void Tap(KeyCode button)
		{
			Input.SetKey(button, true);
			PlayerLoop.Frame();
			Input.SetKey(button, false);
		}

		static void Drag(KeyCode button, Vector3 end)
		{
			Vector3 start = Input.mousePosition;
			Input.SetKey(button, true);
			PlayerLoop.Frame();
			for (int i = 1; i <= dragFrames; i++)
			{
				Input.SetMousePosition(Vector3.Lerp(start, end, i / (float)dragFrames));
				PlayerLoop.Frame();
			}
			Input.SetKey(button, false);
		}

		static T Widget<T>(string path) where T : Selectable
		{
			T widget = Find(path).GetComponent<T>();
			if (widget == null)
				throw new CommandError("no " + typeof(T).Name + " at " + path);
			if (!widget.IsInteractable())
				throw new CommandError(path + " is not interactable");
			return widget;
		}

		static GameObject Find(string path)
		{
			GameObject go = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
			if (go == null)
				throw new CommandError("no active object at " + path);
			return go;
		}

		static string Arg(string[] args, int index)
		{
			return index < args.Length ? args[index] : null;
		}

		static string PathBeforeLast(string[] args)
		{
			return string.Join(" ", args.Take(args.Length - 1));
		}

		static int Int(string word)
		{
			int value;
			if (!int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				throw new CommandError("not a whole number: " + word);
			return value;
		}

		static float Number(string word)
		{
			float value;
			if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				throw new CommandError("not a number: " + word);
			return value;
		}

		static KeyCode Button(string[] args)
		{
			int button = Int(Arg(args, 0));
			if (button < 0 || button > 2)
				throw new CommandError("mouse button is 0, 1 or 2");
			return KeyCode.Mouse0 + button;
		}

		// The screen point over the world point x y z, through the main camera.
		static Vector3 ScreenPoint(string[] args)
		{
			if (args.Length != 3)
				throw new CommandError("expected <x> <y> <z>");
			Camera camera = Camera.main;
			if (camera == null)
				throw new CommandError("no main camera");
			Vector3 screen = camera.WorldToScreenPoint(new Vector3(Number(args[0]), Number(args[1]), Number(args[2])));
			return new Vector3(screen.x, screen.y, 0);
		}

		// One active object a line, indented two spaces a level: name, world position of what is rendered, widget values.
		static void Show(GameObject top)
		{
			if (top != null)
				Show(top, 0);
			else
				foreach (GameObject root in GameObject.roots.ToArray())
					if (root.activeSelf)
						Show(root, 0);
		}

		static void Show(GameObject go, int depth)
		{
			var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
			TextMesh textMesh = go.GetComponent<TextMesh>();
			if (textMesh != null || go.GetComponents<Renderer>().Any(r => r.enabled))
				line.Append(' ').Append(go.transform.position.ToString("F2"));
			Text text = go.GetComponent<Text>();
			if (text != null)
				line.Append(" [Text ").Append(Quote(text.text)).Append(']');
			if (textMesh != null)
				line.Append(" [TextMesh ").Append(Quote(textMesh.text)).Append(']');
			InputField field = go.GetComponent<InputField>();
			if (field != null)
				line.Append(" [InputField ").Append(Quote(field.text)).Append(']');
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
				line.Append(" [Toggle ").Append(toggle.isOn ? "on" : "off").Append(']');
			Dropdown dropdown = go.GetComponent<Dropdown>();
			if (dropdown != null)
			{
				line.Append(" [Dropdown ").Append(dropdown.value);
				if (dropdown.value < dropdown.options.Count)
					line.Append(' ').Append(Quote(dropdown.options[dropdown.value].text));
				line.Append(']');
			}
			Slider slider = go.GetComponent<Slider>();
			if (slider != null)
				line.Append(" [Slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(']');
			if (go.GetComponent<Button>() != null)
				line.Append(" [Button]");
			output.WriteLine(line);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Show(child.gameObject, depth + 1);
		}

		static string Quote(string text)
		{
			return "\"" + (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
		}
	}
}
