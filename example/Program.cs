using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Common.Managers;
using Common.Managers.States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

/// <summary>
/// The start: builds the first scene (GameScene), runs frames of 1/30 s and takes commands from
/// standard input, one a line: click NAME [N] (or a button's TEXT), type NAME TEXT, swap X Y DIR, tap X Y, wait SECONDS, screen, state, quit.
/// It ends after the frame that calls Application.Quit, as the engine's player does.
/// The engine's log is echoed when UNITY_LOG_CONSOLE=1; errors and exceptions are always printed.
/// </summary>
public static class Program
{
	const float FrameStep = 1f / 30f;

	public static void Main(string[] args)
	{
		bool echo = Environment.GetEnvironmentVariable("UNITY_LOG_CONSOLE") == "1";
		if (!echo)
		{
			EngineHost.Log += line =>
			{
				if (line.StartsWith("[Error]") || line.StartsWith("[Exception]"))
				{
					Console.WriteLine(line);
				}
			};
		}

		using (var scene = new GameScene())
		{
			// Boot: frames until the first screen settles.
			Run(1f);
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				if (words[0] == "quit")
				{
					EngineHost.Quit();
					return;
				}
				Console.WriteLine("> " + line.Trim());
				string stateBefore = StateLine(scene);
				string screenBefore = Screen(scene.canvas.transform);
				try
				{
					Command(scene, words);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
				if (words[0] != "screen" && words[0] != "state")
				{
					PrintChanges(stateBefore, StateLine(scene), screenBefore, Screen(scene.canvas.transform));
				}
			}
			if (EngineHost.QuitRequested)
			{
				EngineHost.Quit();
			}
		}
	}

	static void Command(GameScene scene, string[] words)
	{
		switch (words[0])
		{
			case "wait":
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "click":
				int nth = 1;
				bool numbered = words.Length > 2 && int.TryParse(words[words.Length - 1], out nth);
				Click(scene, string.Join(" ", words.Skip(1).Take(words.Length - (numbered ? 2 : 1))), numbered ? nth : 1);
				break;
			case "swap":
				Swap(int.Parse(words[1]), int.Parse(words[2]), words[3]);
				break;
			case "tap":
				Tap(int.Parse(words[1]), int.Parse(words[2]));
				break;
			case "type":
				Type(words[1], string.Join(" ", words.Skip(2)));
				break;
			case "screen":
				Console.Write(Screen(scene.canvas.transform));
				break;
			case "state":
				foreach (State state in Stack(scene.stateMachine))
				{
					Console.WriteLine(state.GetType().Name);
				}
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	/// <summary>Runs frames of game time, none after the frame that called Application.Quit.</summary>
	public static void Run(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Frame(FrameStep);
		}
	}

	/// <summary>
	/// A click on the active, interactable button of that name (the nth of them, from 1, in the order they
	/// were made), else on the one that shows that text (an entry of a list).
	/// </summary>
	public static void Click(GameScene scene, string name, int nth = 1)
	{
		Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled && b.interactable).ToArray();
		Button button = buttons.Where(b => b.gameObject.name == name).Skip(nth - 1).FirstOrDefault()
			?? buttons.FirstOrDefault(b => b.GetComponentsInChildren<Text>().Any(t => t.text == name) || b.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name));
		if (button == null)
		{
			Console.WriteLine("no active, interactable button " + name);
			return;
		}
		button.OnPointerClick(null);
		Run(1f);
	}

	/// <summary>Typing into the active input field of that name: its text becomes the given one, then the edit ends.</summary>
	public static void Type(string name, string text)
	{
		InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.gameObject.name == name && f.isActiveAndEnabled);
		if (field != null)
		{
			field.text = text;
			field.onEndEdit.Invoke(text);
		}
		TMP_InputField tmpField = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.gameObject.name == name && f.isActiveAndEnabled);
		if (tmpField != null)
		{
			tmpField.text = text;
		}
		if (field == null && tmpField == null)
		{
			Console.WriteLine("no active input field " + name);
			return;
		}
		Run(1f);
	}

	/// <summary>A swipe on the board from slot x,y towards dir, through the engine's pointer input.</summary>
	public static void Swap(int x, int y, string dir)
	{
		Side side;
		switch (dir)
		{
			case "up": side = Side.Up; break;
			case "down": side = Side.Down; break;
			case "left": side = Side.Left; break;
			case "right": side = Side.Right; break;
			default: Console.WriteLine("direction is up, down, left or right"); return;
		}
		Int2 step = side.ToInt2();
		Vector3 from = SlotOnScreen(x, y);
		Vector3 to = SlotOnScreen(x + step.x, y + step.y);
		Input.HostSetMouse(from, true);
		EngineHost.Frame(FrameStep);
		Input.HostSetMouse(to, true);
		EngineHost.Frame(FrameStep);
		Input.HostSetMouse(to, false);
		Run(2f);
	}

	/// <summary>A tap on slot x,y (e.g. a booster's target).</summary>
	public static void Tap(int x, int y)
	{
		Vector3 at = SlotOnScreen(x, y);
		Input.HostSetMouse(at, true);
		EngineHost.Frame(FrameStep);
		Input.HostSetMouse(at, false);
		Run(2f);
	}

	static Vector3 SlotOnScreen(int x, int y)
	{
		Slot slot;
		if (!Slot.all.TryGetValue(new Int2(x, y), out slot))
		{
			throw new ArgumentException("no slot " + x + "," + y);
		}
		return GameCamera.camera.WorldToScreenPoint(slot.transform.position);
	}

	static string StateLine(GameScene scene)
	{
		return string.Join(" < ", Stack(scene.stateMachine).Select(state => state.GetType().Name));
	}

	/// <summary>What a command changed: the state stack, and the screen's lines that went (-) or came (+).</summary>
	static void PrintChanges(string stateBefore, string stateAfter, string screenBefore, string screenAfter)
	{
		if (stateBefore != stateAfter)
		{
			Console.WriteLine("state: " + stateAfter);
		}
		List<string> before = screenBefore.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
		List<string> after = screenAfter.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
		foreach (string gone in Except(before, after))
		{
			Console.WriteLine("- " + gone);
		}
		foreach (string came in Except(after, before))
		{
			Console.WriteLine("+ " + came);
		}
	}

	/// <summary>The lines of a that b does not hold (as many times as a holds them more often).</summary>
	static IEnumerable<string> Except(List<string> a, List<string> b)
	{
		var left = new List<string>(b);
		foreach (string line in a)
		{
			if (!left.Remove(line))
			{
				yield return line;
			}
		}
	}

	/// <summary>The state stack, top first.</summary>
	public static IEnumerable<State> Stack(StateMachineManager machine)
	{
		var stack = (List<State>)typeof(StateMachineManager)
			.GetField("stack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);
		return Enumerable.Reverse(stack);
	}

	/// <summary>
	/// The renderer's stand-in: the active UI under the canvas, then under each other canvas at the
	/// top of the scene (a room, a story dialogue), one object a line, indented; an object is shown
	/// when it or something under it holds a text, a button, an image with a sprite, a slider or a filled bar.
	/// </summary>
	public static string Screen(Transform root)
	{
		var text = new StringBuilder();
		foreach (Transform child in root)
		{
			Describe(child, 0, text);
		}
		foreach (Canvas other in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null && c.transform != root))
		{
			var below = new StringBuilder();
			foreach (Transform child in other.transform)
			{
				Describe(child, 1, below);
			}
			if (below.Length > 0)
			{
				text.Append(other.name).Append('\n').Append(below);
			}
		}
		return text.ToString() + Board();
	}

	/// <summary>
	/// The match-3 board while a level is played: a line per row (y from the top, x from the left), a
	/// letter per slot: a plain chip's colour (R G B Y P O K), a bomb's colour in lower case, another
	/// chip *, a block's layers as a digit (a block without layers #), an empty slot "."; then a line
	/// per content that is not a plain chip: "x,y Name" and what its level-file form holds (layer,
	/// health, colour...), " over C" for the chip held under a block.
	/// </summary>
	static string Board()
	{
		if (Slot.all.Count == 0 || Slot.all.Values.All(slot => slot == null))
		{
			return "";
		}
		int width = Slot.all.Keys.Max(p => p.x) + 1, height = Slot.all.Keys.Max(p => p.y) + 1;
		var text = new StringBuilder("board\n");
		var legend = new StringBuilder();
		for (int y = 0; y < height; y++)
		{
			text.Append("  ");
			for (int x = 0; x < width; x++)
			{
				Slot slot;
				char c = ' ';
				if (Slot.all.TryGetValue(new Int2(x, y), out slot) && slot != null)
				{
					if (slot.block != null)
						c = slot.block is ILayered layered ? (char)('0' + Math.Min(layered.layer, 9)) : '#';
					else if (slot.chip == null)
						c = '.';
					else if (slot.chip is IBomb)
						c = char.ToLowerInvariant(Letter(slot.color));
					else if (slot.chip is SimpleChip)
						c = Letter(slot.color);
					else
						c = '*';
					foreach (ISlotContent content in new ISlotContent[] { slot.block, slot.chip }.Concat(slot.modifiers))
					{
						if (content != null && content.slot == slot && content.GetType() != typeof(SimpleChip) && !(content is SlotGeneratorExtended))
						{
							legend.Append("  " + x + "," + y + " " + DescribeContent(content));
							if (content == slot.block && slot.chip != null) legend.Append(" over " + Letter(slot.color));
							legend.Append('\n');
						}
					}
				}
				text.Append(c);
			}
			text.Append('\n');
		}
		return text.ToString() + legend;
	}

	/// <summary>A colour's letter (U for one that never matches).</summary>
	static char Letter(ItemColor color)
	{
		return "RGBYPOKU"[Math.Min((int)color, 7)];
	}

	/// <summary>A content's name, its colour and the attributes of its level-file form (graphics and false flags left out).</summary>
	static string DescribeContent(ISlotContent content)
	{
		var form = new XElement("content");
		content.Serialize(form);
		var words = new List<string> { content.name };
		if (content.colored != null && content.colored.color < ItemColor.Uncolored && form.Attribute("color") == null)
			words.Add("color=" + content.colored.color);
		foreach (XAttribute attribute in form.Attributes())
		{
			string name = attribute.Name.LocalName, value = attribute.Value;
			if (name == "sprite" || name.EndsWith("GraphicSet") || value.ToLowerInvariant() == "false")
				continue;
			int number;
			if (name == "color" && int.TryParse(value, out number))
				value = ((ItemColor)number).ToString();
			words.Add(name + "=" + value);
		}
		return string.Join(" ", words);
	}

	static bool Describe(Transform node, int depth, StringBuilder text)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return false;
		}
		var below = new StringBuilder();
		foreach (Transform child in node)
		{
			Describe(child, depth + 1, below);
		}
		var what = new List<string>();
		Text uiText = node.GetComponents<Text>().FirstOrDefault();
		if (uiText != null && !string.IsNullOrEmpty(uiText.text)) what.Add("\"" + uiText.text + "\"");
		TMP_Text tmpText = node.GetComponents<TMP_Text>().FirstOrDefault();
		if (tmpText != null && !string.IsNullOrEmpty(tmpText.text)) what.Add("\"" + tmpText.text + "\"");
		Button button = node.GetComponents<Button>().FirstOrDefault();
		if (button != null) what.Add(button.interactable ? "[button]" : "[button, not interactable]");
		Image icon = node.GetComponents<Image>().FirstOrDefault();
		if (icon != null && icon.sprite != null) what.Add("[image " + icon.sprite.name + "]");
		InputField input = node.GetComponents<InputField>().FirstOrDefault();
		if (input != null) what.Add("[input \"" + input.text + "\"]");
		TMP_InputField tmpInput = node.GetComponents<TMP_InputField>().FirstOrDefault();
		if (tmpInput != null) what.Add("[input \"" + tmpInput.text + "\"]");
		Image bar = node.GetComponents<Image>().FirstOrDefault();
		if (bar != null && bar.type == Image.Type.Filled) what.Add("[fill " + bar.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]");
		Slider slider = node.GetComponents<Slider>().FirstOrDefault();
		if (slider != null) what.Add("[slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
		if (what.Count == 0 && below.Length == 0 && depth > 0)
		{
			return false;
		}
		text.Append(new string(' ', depth * 2)).Append(node.gameObject.name);
		if (what.Count > 0) text.Append(' ').Append(string.Join(" ", what));
		text.Append('\n').Append(below);
		return true;
	}
}
