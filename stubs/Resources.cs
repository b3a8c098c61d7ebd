// Stand-in for Unity's asset side: Resources (loading from the Resources folder copied beside the build),
// AudioClip and AudioSource (the clock of a playing sound, no sound), Texture, Texture2D (real pixels, real PNG
// files) and Material. Asset files in their plainest form: .wav, .png, .mat, .prefab (a text template, one node
// a line: "path|x y z|Component;Component=argument") and .asset (JSON naming a ScriptableObject class and its fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			if (!cache.TryGetValue(path, out Object asset)) {
				string dir = Path.Combine(Root, Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file == null) {
					return null;
				}
				asset = LoadFile(file);
				asset.name = Path.GetFileName(path);
				cache[path] = asset;
			}
			return asset;
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) {
				return new Object[0];
			}
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
				.Select(f => Load(Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))).ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type) => Object.live.Where(type.IsInstanceOfType).ToArray();

		// Every loaded asset stays cached: the stand-in has no memory to give back.
		public static void UnloadUnusedAssets() { }

		static Object LoadFile(string file)
		{
			byte[] bytes = File.ReadAllBytes(file);
			switch (Path.GetExtension(file)) {
				case ".wav":
					return new AudioClip(WavLength(bytes));
				case ".png":
					// The PNG's pixels are never decoded: only the width and height are read from
					// the header, at bytes 16 and 20, and every pixel stays an all-zero Color,
					// whereas Unity loads the image itself.
					return new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20), TextureFormat.RGB24, false);
				case ".mat":
					// The .mat file's contents are ignored, so every material loads as white with
					// no texture; Unity would load the saved settings.
					return new Material();
				case ".prefab":
					return LoadPrefab(File.ReadAllLines(file));
				default:
					return LoadScriptableObject(JsonDocument.Parse(bytes).RootElement);
			}
		}

		static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

		// Seconds of sound in a PCM WAV file: the data chunk's size over the format's bytes per second.
		static float WavLength(byte[] b)
		{
			int bytesPerSecond = 0;
			for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4)) {
				string chunk = System.Text.Encoding.ASCII.GetString(b, at, 4);
				if (chunk == "fmt ") {
					bytesPerSecond = BitConverter.ToInt32(b, at + 16);
				} else if (chunk == "data") {
					return (float)BitConverter.ToInt32(b, at + 4) / bytesPerSecond;
				}
			}
			throw new InvalidDataException("no data chunk");
		}

		static GameObject LoadPrefab(string[] lines)
		{
			GameObject root = new GameObject(string.Empty) { isAsset = true };
			List<(GameObject go, string[] components)> nodes = new List<(GameObject, string[])>();
			foreach (string text in lines.Where(l => l.Trim().Length > 0)) {
				string[] fields = text.Split('|');
				int slash = fields[0].LastIndexOf('/');
				GameObject go = new GameObject(fields[0].Substring(slash + 1)) { isAsset = true };
				float[] p = fields.Length > 1 && fields[1].Trim().Length > 0 ? fields[1].Trim().Split(' ').Select(float.Parse).ToArray() : new float[3];
				go.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(fields[0].Substring(0, slash)), new Vector3(p[0], p[1], p[2]), Quaternion.identity);
				nodes.Add((go, fields.Length > 2 ? fields[2].Split(';') : new string[0]));
			}
			foreach ((GameObject go, string[] components) in nodes) {
				foreach (string[] c in components.Select(c => c.Split('='))) {
					Component component = go.AddComponent(c[0]);
					if (component is MeshFilter filter) {
						filter.sharedMesh = new Mesh { vertices = new Vector3[int.Parse(c[1])] };
					} else if (component is SkinnedMeshRenderer smr) {
						smr.sharedMesh = new Mesh();
						smr.bones = c.Length > 1 ? c[1].Split(',').Select(root.transform.Find).ToArray() : new Transform[0];
					} else if (component is Renderer renderer && c.Length > 1) {
						renderer.material = (Material)Load(c[1]);
					}
				}
			}
			return root;
		}

		static Object LoadScriptableObject(JsonElement json)
		{
			Type type = GameObject.FindType(json.GetProperty("class").GetString());
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
			foreach (JsonProperty field in json.EnumerateObject().Where(f => f.Name != "class")) {
				System.Reflection.FieldInfo info = type.GetField(field.Name);
				info.SetValue(asset, field.Value.Deserialize(info.FieldType, options));
			}
			return asset;
		}
	}

	public class AudioClip : Object
	{
		internal AudioClip(float length) { this.length = length; }
		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		AudioClip playing;
		bool paused = true;

		public AudioClip clip { set { playing = value; paused = true; time = 0; } }
		public bool isPlaying => !paused;
		/// <summary>
		/// Time can only be read in this stub, while Unity's AudioSource.time can also be set to
		/// seek within the clip.
		/// </summary>
		public float time { get; private set; }
		public void Play() => paused = playing == null;
		public void Pause() => paused = true;

		// The player loop moves a playing sound on; at the clip's end it stops and rewinds.
		internal void Advance(float deltaTime)
		{
			if (!paused) {
				time += deltaTime;
				if (time >= playing.length) {
					paused = true;
					time = 0;
				}
			}
		}
	}

	public enum TextureFormat { RGB24 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		/// <summary>
		/// Height is an internal field here; in Unity, Texture.height is a public property like
		/// width.
		/// </summary>
		internal int height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		/// <summary>
		/// The mipmap argument is ignored and only one level of pixels is kept, while Unity builds
		/// a mipmap chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public TextureFormat format { get; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
		public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

		// Uploads to the graphics card: there is none.
		public void Apply() { }

		// Reads the screen, which the stand-in never draws: opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++) {
				for (int x = 0; x < (int)source.width; x++) {
					SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
				}
			}
		}

		// An 8-bit RGB PNG, top row first.
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[(width * 3 + 1) * height];
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = pixels[(height - 1 - y) * width + x];
					int at = y * (width * 3 + 1) + 1 + x * 3;
					raw[at] = (byte)(Mathf.Clamp01(c.r) * 255);
					raw[at + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
					raw[at + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
				}
			}
			MemoryStream idat = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true)) {
				z.Write(raw);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			WriteChunk(png, "IHDR", BigEndianBytes((uint)width).Concat(BigEndianBytes((uint)height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
			WriteChunk(png, "IDAT", idat.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			s.Write(BigEndianBytes((uint)data.Length));
			s.Write(typed);
			s.Write(BigEndianBytes(~crc));
		}

		static byte[] BigEndianBytes(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;
		public void SetColor(string propertyName, Color value) => colors[propertyName] = value;

		// The renderer's own copy, "<name> (Instance)".
		internal Material Instance()
		{
			Material copy = (Material)Copy();
			copy.name = name + " (Instance)";
			copy.colors = new Dictionary<string, Color>(colors);
			return copy;
		}
	}
}
