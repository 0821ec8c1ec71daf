// Host: the player's input side. One command line does what a user or the camera would do, then
// plays 1 s of game time; shared by Program and the tests.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public static class Commands
{
	/// <summary>
	/// Runs one command line and returns its output ("" if none, "error: ..." when it cannot be
	/// done; time does not pass then). tree and wait play no extra second.
	/// </summary>
	public static string Run(string line)
	{
		line = line.Trim();
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string error = null;
		switch (cmd)
		{
			case "":
			case "quit":
				return string.Empty;
			case "tree":
				return Tree();
			case "wait":
				Player.Run(Number(args, 0));
				return string.Empty;
			case "click":
				error = Click(rest);
				break;
			case "type":
				GameObject field = Find(args.Length > 0 ? args[0] : string.Empty, g => g.GetComponent<InputField>() != null);
				if (field == null)
				{
					error = "no active input field " + rest;
				}
				else
				{
					field.GetComponent<InputField>().text = rest.Substring(args[0].Length).Trim();
				}
				break;
			case "key":
				KeyCode key;
				if (args.Length == 1 && Enum.TryParse(args[0], true, out key)) Input.FeedKey(key);
				else error = "unknown key " + rest;
				break;
			case "tap":
				Input.FeedTap(new Vector2(Number(args, 0), Number(args, 1)));
				break;
			case "drag":
				Input.FeedDrag(new Vector2(Number(args, 0), Number(args, 1)));
				break;
			case "marker":
				error = Marker(args);
				break;
			default:
				error = "unknown command " + cmd;
				break;
		}
		if (error != null)
		{
			return "error: " + error;
		}
		Player.Run(1f);
		return string.Empty;
	}

	static float Number(string[] args, int i)
	{
		return args.Length > i ? float.Parse(args[i], CultureInfo.InvariantCulture) : 0f;
	}

	static string Click(string path)
	{
		GameObject g = Find(path, o => o.GetComponent<Button>() != null);
		if (g == null)
		{
			return "no active button " + path;
		}
		Button b = g.GetComponent<Button>();
		if (!b.enabled)
		{
			return "button disabled " + path;
		}
		b.onClick.Invoke();
		return null;
	}

	static string Marker(string[] args)
	{
		if (args.Length != 2 || (args[1] != "found" && args[1] != "lost"))
		{
			return "usage: marker NAME found|lost";
		}
		foreach (TrackableBehaviour tb in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
		{
			if (tb.TrackableName == args[0])
			{
				tb.OnTrackerUpdate(args[1] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
				return null;
			}
		}
		return "no marker " + args[0];
	}

	/// <summary>
	/// The active object at a path of names from a root ("A/B/C"); a name may end in [n] for the n-th
	/// (from 0) active sibling of that name. Among equal names the first that leads to a match wins.
	/// </summary>
	public static GameObject Find(string path, Predicate<GameObject> accept = null)
	{
		string[] parts = path.Trim('/').Split('/');
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (root.parent == null)
			{
				Transform found = Walk(root, parts, 0, accept, 0);
				if (found != null) return found.gameObject;
			}
		}
		return null;
	}

	static Transform Walk(Transform t, string[] parts, int i, Predicate<GameObject> accept, int seen)
	{
		string name = parts[i];
		int index = -1;
		int br = name.LastIndexOf('[');
		if (br > 0 && name.EndsWith("]") && int.TryParse(name.Substring(br + 1, name.Length - br - 2), out index))
		{
			name = name.Substring(0, br);
		}
		if (!t.gameObject.activeInHierarchy || t.name != name || (index >= 0 && index != seen)) return null;
		if (i == parts.Length - 1) return accept == null || accept(t.gameObject) ? t : null;
		int count = 0;
		for (int c = 0; c < t.childCount; c++)
		{
			Transform child = t.GetChild(c);
			if (!child.gameObject.activeSelf || child.name != Strip(parts[i + 1])) continue;
			Transform found = Walk(child, parts, i + 1, accept, count++);
			if (found != null) return found;
		}
		return null;
	}

	static string Strip(string name)
	{
		int br = name.LastIndexOf('[');
		return br > 0 && name.EndsWith("]") ? name.Substring(0, br) : name;
	}

	/// <summary>
	/// The active objects, indented by depth: name, "text" of a Text, [texture] of an Image's sprite.
	/// </summary>
	public static string Tree()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (root.parent == null && root.gameObject.activeInHierarchy) Print(root, 0, sb);
		}
		return sb.ToString().TrimEnd('\n');
	}

	static void Print(Transform t, int depth, StringBuilder sb)
	{
		sb.Append(' ', depth * 2).Append(t.name);
		Text text = t.GetComponent<Text>();
		if (text != null) sb.Append(" \"").Append(text.text).Append('"');
		InputField field = t.GetComponent<InputField>();
		if (field != null) sb.Append(" \"").Append(field.text).Append('"');
		Image image = t.GetComponent<Image>();
		if (image != null && image.sprite != null && image.sprite.texture != null && !string.IsNullOrEmpty(image.sprite.texture.name)) sb.Append(" [").Append(image.sprite.texture.name).Append(']');
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++)
		{
			if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), depth + 1, sb);
		}
	}
}
