// Stand-in for Unity's AssetBundle. Unity's binary bundle format is not rebuilt: a stand-in bundle
// is UTF-8 text, one directive a line, tokens split on spaces; blank lines and '#' lines ignored:
//   texture <name> <W>x<H>                        a blank Texture2D of that size
//   controller <name> <defaultState>              an animator controller
//   state <controller> <state> <seconds>          a state's length (default 1)
//   trigger <controller> <from|*> <to> <param>    transition on SetTrigger(param) (* = any state)
//   bool <controller> <from|*> <to> <param> <true|false>
//   exit <controller> <from> <to>                 transition once <from> has played once
//   event <controller> <state> enter|end <method> animation event
//   prefab <name>                                 a prefab; its root GameObject is named <name>
//   object <prefab> <path> [item ...]             a child at <path> below the root ("." = the root);
//                                                 missing parents are made; items:
//      RectTransform | Image | Button | Text | Collider | ParticleSystem | inactive
//      MeshRenderer:<materials count> | SpriteRenderer:<texture name> | Animator:<controller name>
// Load(name) gives the texture, prefab or controller of that name. Prefabs are not in the scene
// until Object.Instantiate copies them. A bundle with an unknown directive fails to load (null).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		AssetBundle() { }

		public Object Load(string name)
		{
			Object o;
			return name != null && assets.TryGetValue(name, out o) ? o : null;
		}

		internal static AssetBundle Parse(byte[] data, string url)
		{
			if (data == null || data.Length == 0) return null;
			var b = new AssetBundle { name = Path.GetFileName(url ?? "bundle") };
			var controllers = new Dictionary<string, RuntimeAnimatorController>();
			var lines = new List<string[]>();
			foreach (string raw in Encoding.UTF8.GetString(data).Split('\n'))
			{
				string l = raw.Trim();
				if (l.Length > 0 && l[0] != '#') lines.Add(l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			}
			try
			{
				for (int pass = 0; pass < 3; pass++)
					foreach (string[] t in lines)
					{
						switch (t[0])
						{
						case "texture":
							if (pass != 0) break;
							string[] wh = t[2].Split('x');
							b.assets[t[1]] = new Texture2D(int.Parse(wh[0]), int.Parse(wh[1])) { name = t[1] };
							break;
						case "controller":
							if (pass == 0) b.assets[t[1]] = controllers[t[1]] = new RuntimeAnimatorController(t[1], t[2]);
							break;
						case "prefab":
							if (pass == 0) { var g = new GameObject(t[1], false); g.MarkAsPrefab(); b.assets[t[1]] = g; }
							break;
						case "state":
							if (pass == 1) controllers[t[1]].AddState(t[2], float.Parse(t[3], CultureInfo.InvariantCulture));
							break;
						case "trigger":
							if (pass == 1) controllers[t[1]].AddTrigger(Any(t[2]), t[3], t[4]);
							break;
						case "bool":
							if (pass == 1) controllers[t[1]].AddBool(Any(t[2]), t[3], t[4], bool.Parse(t[5]));
							break;
						case "exit":
							if (pass == 1) controllers[t[1]].AddExit(t[2], t[3]);
							break;
						case "event":
							if (pass == 1) controllers[t[1]].AddEvent(t[2], t[3] == "end", t[4]);
							break;
						case "object":
							if (pass == 2) b.MakeObject(t, controllers);
							break;
						default:
							throw new FormatException("unknown directive " + t[0]);
						}
					}
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle " + url + " could not be loaded: " + e.Message);
				return null;
			}
			return b;
		}

		static string Any(string s) { return s == "*" ? null : s; }

		void MakeObject(string[] t, Dictionary<string, RuntimeAnimatorController> controllers)
		{
			GameObject go = (GameObject)assets[t[1]];
			if (t[2] != ".")
				foreach (string part in t[2].Split('/'))
				{
					Transform child = null;
					for (int i = 0; i < go.transform.childCount && child == null; i++)
						if (go.transform.GetChild(i).name == part) child = go.transform.GetChild(i);
					if (child == null)
					{
						GameObject c = new GameObject(part, false);
						c.transform.SetParent(go.transform, false);
						child = c.transform;
					}
					go = child.gameObject;
				}
			for (int i = 3; i < t.Length; i++)
			{
				string[] kv = t[i].Split(new[] { ':' }, 2);
				switch (kv[0])
				{
				case "RectTransform": go.AddComponent<RectTransform>(); break;
				case "Image": go.AddComponent<Image>(); break;
				case "Button": go.AddComponent<Button>(); break;
				case "Text": go.AddComponent<Text>(); break;
				case "Collider": go.AddComponent<BoxCollider>(); break;
				case "ParticleSystem": go.AddComponent<ParticleSystem>(); break;
				case "inactive": go.SetActive(false); break;
				case "MeshRenderer":
					var mats = new Material[int.Parse(kv[1])];
					for (int m = 0; m < mats.Length; m++) mats[m] = new Material(Shader.Find("Standard")) { name = go.name + "_" + m };
					go.AddComponent<MeshRenderer>().materials = mats;
					break;
				case "SpriteRenderer":
					var tex = (Texture2D)assets[kv[1]];
					go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					break;
				case "Animator":
					go.AddComponent<Animator>().runtimeAnimatorController = controllers[kv[1]];
					break;
				default:
					throw new FormatException("unknown item " + t[i]);
				}
			}
		}
	}
}
