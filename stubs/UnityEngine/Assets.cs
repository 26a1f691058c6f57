// Part of the stand-in for Unity: assets (TextAsset, Sprite, Texture2D, AudioClip), Resources, AssetBundle and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}

	public enum TextureFormat { ASTC_RGBA_12x12 = 59 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Only the size is read from the PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data passes this check. Unity's LoadImage also decodes JPEG, but here a
			// .jpg gives false and its texture stays 0 by 0.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		/// <summary>
		/// The rect and pivot are ignored and no texture is kept, unlike Unity, whose sprite takes
		/// its rect, pivot and texture from these arguments.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
	}

	/// <summary>A clip is silent; its length comes from the WAV header.</summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; }

		internal static AudioClip FromWav(byte[] d)
		{
			var clip = new AudioClip();
			int byteRate = 0;
			for (int i = 12; i + 8 <= d.Length;)
			{
				string id = Encoding.ASCII.GetString(d, i, 4);
				int size = BitConverter.ToInt32(d, i + 4);
				if (id == "fmt " && i + 16 <= d.Length) byteRate = BitConverter.ToInt32(d, i + 16);
				if (id == "data") { clip.length = byteRate > 0 ? (float)Math.Min(size, d.Length - i - 8) / byteRate : 0; break; }
				i += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	internal static class AssetFiles
	{
		static readonly string[] textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		internal static readonly string[] known = textExt.Concat(new[] { ".png", ".jpg", ".wav" }).ToArray();

		/// <summary>Text files give a TextAsset, images a Texture2D (a Sprite when one is asked for), WAVs an AudioClip.</summary>
		internal static Object Make(string name, string ext, byte[] bytes, Type want)
		{
			ext = ext.ToLowerInvariant();
			Object o;
			if (textExt.Contains(ext)) o = new TextAsset { data = bytes };
			else if (ext == ".wav") o = AudioClip.FromWav(bytes);
			else
			{
				var tex = new Texture2D(0, 0);
				tex.LoadImage(bytes);
				tex.name = name;
				o = want == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
			}
			o.name = name;
			return o;
		}
	}

	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	/// <summary>Files under Assets/Resources (by path without extension) and prefabs registered by the layouts.</summary>
	public static class Resources
	{
		internal static string root = "";
		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>A prefab: built once, on first load, outside the scene.</summary>
		public static void Register(string path, Func<GameObject> build) { builders[path] = build; cache.Remove("prefab:" + path); }

		internal static void Reset() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type want = systemTypeInstance;
			Object o;
			if (builders.TryGetValue(path, out Func<GameObject> build))
			{
				if (!cache.TryGetValue("prefab:" + path, out o)) cache["prefab:" + path] = o = Engine.Build(build, true);
				if (typeof(Component).IsAssignableFrom(want)) return ((GameObject)o).GetComponent(want);
			}
			else
			{
				string key = path + "|" + (want == typeof(Sprite) ? "sprite" : "");
				if (!cache.TryGetValue(key, out o) || !o)
				{
					string file = Find(path);
					if (file == null) return null;
					cache[key] = o = AssetFiles.Make(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), File.ReadAllBytes(file), want);
				}
			}
			return want.IsInstanceOfType(o) ? o : null;
		}

		static string Find(string path)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			var files = Directory.GetFiles(dir).Where(f => AssetFiles.known.Contains(Path.GetExtension(f).ToLowerInvariant())).ToList();
			return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
				?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The asset is loaded before the request is returned, whereas Unity's ResourceRequest
		/// completes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		/// <summary>
		/// Nothing is unloaded here, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>
	/// A bundle is a zip archive whose entries are asset files; an asset's name is its entry's file name
	/// without extension, and the first entry is the main asset.
	/// </summary>
	public class AssetBundle : Object
	{
		readonly List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();

		internal static AssetBundle FromBytes(byte[] data)
		{
			try
			{
				var b = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries.Where(x => x.Name != ""))
					{
						var ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						b.entries.Add(new KeyValuePair<string, byte[]>(e.Name, ms.ToArray()));
					}
				return b;
			}
			catch (InvalidDataException) { return null; }
		}

		KeyValuePair<string, byte[]> Entry(string name)
		{
			return entries.FirstOrDefault(e => string.Equals(Path.GetFileNameWithoutExtension(e.Key), name, StringComparison.OrdinalIgnoreCase));
		}

		public Object mainAsset { get { return entries.Count == 0 ? null : LoadAsset(Path.GetFileNameWithoutExtension(entries[0].Key)); } }
		public bool Contains(string name) { return Entry(name).Key != null; }
		public Object LoadAsset(string name)
		{
			var e = Entry(name);
			return e.Key == null ? null : AssetFiles.Make(Path.GetFileNameWithoutExtension(e.Key), Path.GetExtension(e.Key), e.Value, typeof(Object));
		}
		/// <summary>
		/// The flag is ignored, so objects already loaded from the bundle stay alive, whereas Unity
		/// destroys them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); destroyed = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	/// <summary>Scenes are the layouts' builders, registered by name.</summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string current = "", pending;

		public static void Register(string sceneName, Action build) { scenes[sceneName] = build; }

		public static Scene GetActiveScene() { return new Scene { name = current }; }

		/// <summary>Takes effect at the end of the current frame (at once when called between frames).</summary>
		public static void LoadScene(string sceneName)
		{
			if (!scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered."); return; }
			pending = sceneName;
			if (!Engine.inFrame) LoadPending();
		}

		internal static void Reset() { current = ""; pending = null; }

		internal static void LoadPending()
		{
			if (pending == null) return;
			string name = pending;
			pending = null;
			foreach (GameObject r in Engine.roots.ToArray()) if (!r.ddol) Engine.DestroyNow(r);
			current = name;
			EngineHost.Print("scene: " + name);
			Engine.Build(() => { scenes[name](); return 0; }, false);
		}
	}
}
