// Part of the stand-in for Unity: EngineHost, the host's side (boot, frames, the player's commands and the screen listing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: InternalsVisibleTo("Spine")]

namespace UnityEngine
{
	/// <summary>A component with its own line in the screen listing.</summary>
	internal interface IScreenLine { string ScreenLine(); }

	public static class EngineHost
	{
		static bool quitRequested;

		public static float FrameStep { get; } = 1f / 30f;
		public static TextWriter Out { get; set; } = Console.Out;
		public static bool HasQuit { get; private set; }

		/// <summary>Points the engine at its folders; called again, it first destroys every object and clears the loop.</summary>
		public static void Boot(string assetsPath, string dataPath)
		{
			Engine.Reset();
			Time.Reset(); Input.EndFrame(); Random.InitState(0); Resources.Reset(); SceneManager.Reset();
			HasQuit = quitRequested = false;
			Screen.fullScreen = true;
			Application.streamingAssetsPath = Path.Combine(assetsPath, "StreamingAssets");
			Application.persistentDataPath = dataPath;
			Application.temporaryCachePath = Path.Combine(dataPath, "Cache");
			Resources.root = Path.Combine(assetsPath, "Resources");
			Directory.CreateDirectory(Application.temporaryCachePath);
			PlayerPrefs.Load();
		}

		public static void Frame() { Frame(null, null); }

		static void Frame(Action beforeUpdate, Action afterUpdate)
		{
			if (HasQuit) return;
			Engine.Frame(beforeUpdate, afterUpdate);
			if (quitRequested) DoQuit();
		}

		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-3));
			for (int i = 0; i < n && !HasQuit; i++) Frame();
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = Time.now + maxSeconds;
			while (!done() && !HasQuit && Time.now < end - 1e-6) Frame();
			return done();
		}

		internal static void RequestQuit()
		{
			quitRequested = true;
			if (!Engine.inFrame) DoQuit();
		}

		static void DoQuit()
		{
			if (HasQuit) return;
			quitRequested = false;
			Engine.Broadcast("OnApplicationQuit", null);
			foreach (GameObject r in Engine.roots.ToArray()) Engine.DestroyNow(r);
			PlayerPrefs.Save();
			HasQuit = true;
			Print("quit");
		}

		internal static void Print(string line) { Out.WriteLine(line); }

		/// <summary>The command loop: one command a line, echoed as "> command", until quit or end of input (which quits too).</summary>
		public static int RunCommands(TextReader input)
		{
			string line;
			while (!HasQuit && (line = input.ReadLine()) != null)
			{
				Print("> " + line.Trim());
				try { Execute(line); }
				catch (Exception e) { Print("error: " + e.Message); Debug.LogException(e); }
			}
			if (!HasQuit) RequestQuit();
			return 0;
		}

		/// <summary>One player command; false once the game has quit.</summary>
		public static bool Execute(string commandLine)
		{
			string[] parts = commandLine.Trim().Split(new[] { ' ' }, 2);
			string cmd = parts[0].ToLowerInvariant(), arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (cmd)
			{
				case "": break;
				case "click": Click(arg); break;
				case "hover":
				case "leave":
					GameObject g = Engine.Objects(true).FirstOrDefault(x => Matches(x, arg));
					if (g == null) Print("no active object " + arg);
					else Frame(() => Engine.Message(g, cmd == "hover" ? "OnMouseEnter" : "OnMouseExit", null, false), null);
					break;
				case "key":
				case "keyup":
					if (!Enum.TryParse(arg, true, out KeyCode key)) { Print("unknown key " + arg); break; }
					Frame(() => { if (cmd == "key") Input.KeyDown(key); else Input.KeyUp(key); }, null);
					break;
				case "mouse":
					if (!int.TryParse(arg, out int b) || b < 0 || b > 2) { Print("unknown mouse button " + arg); break; }
					Frame(() => Input.MouseDown(b), null);
					break;
				case "slider":
					int sp = arg.LastIndexOf(' ');
					if (sp < 0 || !float.TryParse(arg.Substring(sp + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) { Print("usage: slider NAME VALUE"); break; }
					Slider s = Controls<Slider>(arg.Substring(0, sp)).FirstOrDefault(x => x.IsActive());
					if (s == null) Print("no active slider " + arg.Substring(0, sp));
					else if (!s.IsInteractable()) Print("slider refused: " + PathOf(s.gameObject) + " is not interactable");
					else Frame(null, () => s.value = v);
					break;
				case "wait":
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float secs)) { Print("usage: wait SECONDS"); break; }
					Run(secs);
					break;
				case "screen": PrintScreen(); break;
				case "quit": RequestQuit(); break;
				default: Print("unknown command " + cmd); break;
			}
			return !HasQuit;
		}

		// ---- click ----

		static IEnumerable<T> Controls<T>(string name) where T : Selectable
		{
			return Engine.Objects().Where(g => Matches(g, name)).SelectMany(g => g.comps.OfType<T>());
		}

		static void Click(string name)
		{
			var cands = Controls<Selectable>(name).Where(s => s is Button || s is Toggle).ToList();
			Selectable target = cands.FirstOrDefault(s => s.IsActive() && s.IsInteractable() && Blocker(s) == null) ?? cands.FirstOrDefault(s => s.IsActive());
			if (target == null) { Print("no active button " + name); return; }
			string path = PathOf(target.gameObject);
			if (!target.IsInteractable()) { Print("click refused: " + path + " is not interactable"); return; }
			GameObject blocker = Blocker(target);
			if (blocker != null) { Print("click refused: " + path + " is covered by " + PathOf(blocker)); return; }
			// A click goes straight to the control's OnPointerClick with an event that has no
			// EventSystem. The pointer-down and pointer-up handlers, which a Unity click would
			// also reach, are never called.
			Frame(() => Input.MouseDown(0), () => ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(null)));
		}

		/// <summary>
		/// The active raycast-target Graphic stretched over the whole screen and drawn above the control (not its
		/// ancestor or child), if any. Drawn above: higher sortingOrder of the nearest Canvas, else later root, else
		/// later in depth-first order.
		/// </summary>
		static GameObject Blocker(Selectable target)
		{
			List<GameObject> objs = Engine.Objects();
			var index = new Dictionary<GameObject, int>();
			for (int i = 0; i < objs.Count; i++) index[objs[i]] = i;
			Func<GameObject, Tuple<int, long, int>> key = g => Tuple.Create(CanvasOrder(g), g.transform.root.gameObject.order, index[g]);
			var mine = key(target.gameObject);
			foreach (Graphic gr in objs.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Graphic>()))
			{
				if (!gr.enabled || !gr.raycastTarget || !(gr.transform is RectTransform rt) || !rt.FullScreen) continue;
				if (target.transform.IsChildOf(gr.transform) || gr.transform.IsChildOf(target.transform)) continue;
				if (Ancestors(gr.gameObject).SelectMany(g => g.GetComponents<CanvasGroup>()).Any(c => !c.blocksRaycasts)) continue;
				if (Comparer<Tuple<int, long, int>>.Default.Compare(key(gr.gameObject), mine) > 0) return gr.gameObject;
			}
			return null;
		}

		static IEnumerable<GameObject> Ancestors(GameObject g) { for (Transform t = g.transform; t != null; t = t.parent) yield return t.gameObject; }

		static int CanvasOrder(GameObject g)
		{
			Canvas c = Ancestors(g).Select(x => x.GetComponent<Canvas>()).FirstOrDefault(x => x != null && x.enabled);
			return c != null ? c.sortingOrder : 0;
		}

		// ---- names ----

		/// <summary>Names from the root, "/"-joined; a name shared by siblings gets "[n]" (1-based) to tell them apart.</summary>
		internal static string PathOf(GameObject g)
		{
			Transform p = g.transform.parent;
			List<GameObject> sibs = p == null ? Engine.roots : p.children.Select(c => c.gameObject).ToList();
			var same = sibs.Where(x => x.name == g.name).ToList();
			string n = same.Count > 1 ? g.name + "[" + (same.IndexOf(g) + 1) + "]" : g.name;
			return p == null ? n : PathOf(p.gameObject) + "/" + n;
		}

		static bool Matches(GameObject g, string name)
		{
			string p = PathOf(g), r = Engine.RawPath(g);
			return p == name || r == name || p.EndsWith("/" + name) || r.EndsWith("/" + name);
		}

		// ---- screen ----

		internal static string N(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

		static float Alpha(Graphic gr)
		{
			return Ancestors(gr.gameObject).SelectMany(g => g.GetComponents<CanvasGroup>()).Aggregate(gr.color.a, (a, c) => a * c.alpha);
		}

		static void PrintScreen()
		{
			Print("screen: " + SceneManager.GetActiveScene().name);
			foreach (GameObject g in Engine.Objects(true))
			{
				string p = PathOf(g);
				foreach (Component c in g.comps.ToArray())
				{
					string line = null;
					if (c is Behaviour bh && !bh.enabled) continue;
					if (c is Text t) line = t.text != "" && Alpha(t) > 0 ? "text " + p + ": " + t.text.Replace("\n", "\\n") : null;
					else if (c is Image im) line = Alpha(im) > 0 ? "image " + p + " sprite=" + (im.sprite != null ? im.sprite.name : "none") + " alpha=" + N(Alpha(im)) : null;
					else if (c is Button bt) line = "button " + p + (bt.IsInteractable() ? "" : " disabled");
					else if (c is Toggle tg) line = "toggle " + p + (tg.isOn ? " on" : " off") + (tg.IsInteractable() ? "" : " disabled");
					else if (c is Slider sl) line = "slider " + p + " value=" + N(sl.value) + (sl.IsInteractable() ? "" : " disabled");
					else if (c is SpriteRenderer sr) line = sr.enabled && sr.color.a > 0 ? "sprite " + p + " sprite=" + (sr.sprite != null ? sr.sprite.name : "none") + " alpha=" + N(sr.color.a) : null;
					else if (c is AudioSource au) line = au.isPlaying ? "audio " + p + " " + au.Describe() : null;
					else if (c is IScreenLine sc) line = sc.ScreenLine() is string s ? s.Replace("{path}", p) : null;
					if (line != null) Print(line);
				}
			}
		}
	}
}
