// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUILayoutUtility, GUISkin, GUIStyle)
// and for Graphics and GL. Nothing is drawn: the calls made in OnGUI write the frame's screen as text, one line
// per item or per horizontal group; labels show their text, buttons [text], sliders <value>.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin current;

		// Null stands for the default skin.
		public static GUISkin skin { get => current ?? (current = new GUISkin()); set => current = value; }
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void Label(Rect position, string text) => GUILayout.Write(text);
		/// <summary>
		/// Draws nothing, unlike Unity; GUI.color and GUI.matrix are only stored and change no
		/// call's result.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUISkin : Object
	{
		/// <summary>
		/// Any name gives a new style that holds only that name, while Unity returns the style the
		/// skin defines under it.
		/// </summary>
		public GUIStyle GetStyle(string styleName) => new GUIStyle { name = styleName };
	}

	public class GUIStyle
	{
		internal string name;
		public static implicit operator GUIStyle(string styleName) => new GUIStyle { name = styleName };
	}

	public class GUILayoutOption
	{
		internal float width = -1, height = -1;
	}

	public static class GUILayoutUtility
	{
		internal static Rect lastRect;
		/// <summary>
		/// Only EndScrollView sets this, so it holds the last scroll view's rect rather than the
		/// last element's, as Unity's would.
		/// </summary>
		public static Rect GetLastRect() => lastRect;
	}

	public static class GUILayout
	{
		const float LineHeight = 24;
		internal static readonly List<string> lastScreen = new List<string>();
		static readonly List<string> lines = new List<string>();
		static readonly StringBuilder line = new StringBuilder();
		static readonly Dictionary<string, int> buttonsSeen = new Dictionary<string, int>();
		static readonly Stack<Rect> scrollViews = new Stack<Rect>();
		static int horizontal, slidersSeen;
		internal static (string text, int index)? nextClick, click;
		internal static (int index, float value)? nextSlider, slider;

		internal static void BeginFrame()
		{
			lines.Clear();
			buttonsSeen.Clear();
			horizontal = slidersSeen = 0;
			click = nextClick;
			slider = nextSlider;
			nextClick = null;
			nextSlider = null;
		}

		internal static void EndFrame()
		{
			lastScreen.Clear();
			lastScreen.AddRange(lines);
			if (click != null) {
				throw new System.InvalidOperationException($"no button [{click.Value.text}] #{click.Value.index} on the screen:\n{Engine.ScreenText}");
			}
		}

		internal static void Write(string item)
		{
			if (horizontal == 0) {
				lines.Add(item);
			} else if (!string.IsNullOrEmpty(item)) {
				line.Append(line.Length > 0 ? " " : string.Empty).Append(item);
			}
		}

		public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };
		public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };
		/// <summary>
		/// Areas and vertical groups change nothing in the text screen, while Unity's lay out their
		/// contents.
		/// </summary>
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => BeginHorizontal(options);

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			if (horizontal++ == 0) {
				line.Clear();
			}
		}

		public static void EndHorizontal()
		{
			if (--horizontal == 0 && line.Length > 0) {
				lines.Add(line.ToString());
			}
		}

		// The view's rect stands where its first line is; no scrolling is drawn.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Rect r = new Rect(0, lines.Count * LineHeight, 0, 0);
			foreach (GUILayoutOption o in options) {
				r.width = o.width >= 0 ? o.width : r.width;
				r.height = o.height >= 0 ? o.height : r.height;
			}
			scrollViews.Push(r);
			// Returned unchanged because nothing scrolls here, while Unity's returns the position
			// after the user scrolls.
			return scrollPosition;
		}

		public static void EndScrollView() => GUILayoutUtility.lastRect = scrollViews.Pop();
		public static void Label(string text, params GUILayoutOption[] options) => Write(text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Write(text);

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			Write("[" + text + "]");
			buttonsSeen.TryGetValue(text, out int n);
			buttonsSeen[text] = n + 1;
			if (click != null && click.Value.text == text && click.Value.index == n) {
				click = null;
				return true;
			}
			return false;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			if (slider != null && slider.Value.index == slidersSeen) {
				value = slider.Value.value;
				slider = null;
			}
			slidersSeen++;
			value = Mathf.Clamp(value, leftValue, rightValue);
			Write("<" + value.ToString("0.00") + ">");
			return value;
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
	}

	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 m) { }
	}
}
