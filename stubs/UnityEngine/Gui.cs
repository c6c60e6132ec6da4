// Stand-in for the Unity engine: the immediate-mode GUI. Each OnGUI pass records what it draws in
// Host.Drawn; a button returns true when the host clicked its caption or texture name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
	}

	public class GUISkin : Object
	{
	}

	public sealed class GUILayoutOption
	{
		internal float width = -1, height = -1;
	}

	public static class GUI
	{
		/// <summary>
		/// GUI.skin is kept but never used when drawing, whereas Unity draws every control with the
		/// current skin.
		/// </summary>
		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// Each OnGUI call starts with the default skin, an identity matrix and an empty layout.
		internal static void Begin()
		{
			skin = null;
			matrix = Matrix4x4.identity;
			GUILayout.Begin();
		}

		internal static void Draw(string kind, string text, Rect position) =>
			Host.Drawn.Add(new GuiItem { kind = kind, text = text, rect = matrix.Apply(position) });

		static bool Clicked(string text, Rect position)
		{
			Draw("button", text, position);
			if (text is null || text != Host.PendingClick)
				return false;
			Host.PendingClick = null;
			return true;
		}

		public static bool Button(Rect position, string text) => Clicked(text, position);
		public static bool Button(Rect position, Texture image) => Clicked(image?.name, position);
		public static void Label(Rect position, string text) => Draw("label", text, position);
		public static void Label(Rect position, Texture image) => Draw("label", image?.name, position);
		/// <summary>
		/// The style argument is ignored here, while Unity draws the label with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) => Draw("label", text, position);
		public static void Box(Rect position, Texture image) => Draw("box", image?.name, position);
		public static void DrawTexture(Rect position, Texture image) => Draw("texture", image?.name, position);

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			// The slider never moves: it returns value unchanged and ignores its range, where
			// Unity returns the value the user dragged to.
			Draw("slider", value.ToString(CultureInfo.InvariantCulture), position);
			return value;
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			var pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0);
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	// Layout items are stacked top to bottom in the current area or scroll view.
	public static class GUILayout
	{
		static Rect area;
		static float y;
		static readonly Stack<(Rect area, float y, float height)> outer = new Stack<(Rect, float, float)>();

		internal static void Begin()
		{
			area = new Rect(0, 0, Screen.width, Screen.height);
			y = 0;
			outer.Clear();
		}

		static float Option(GUILayoutOption[] options, bool width, float otherwise) =>
			options.Select(o => width ? o.width : o.height).Where(v => v >= 0).DefaultIfEmpty(otherwise).Last();

		public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };
		public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };

		public static void Space(float pixels) => y += pixels;

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			float height = Option(options, false, 20);
			var position = new Rect(area.x, area.y + y, Option(options, true, area.width), height);
			y += height;
			return GUI.Button(position, text);
		}

		public static void BeginArea(Rect screenRect)
		{
			outer.Push((area, y, 0));
			area = screenRect;
			y = 0;
		}

		public static void EndArea() => (area, y, _) = outer.Pop();

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			float height = Option(options, false, -1);
			outer.Push((area, y, height));
			area = new Rect(area.x, area.y + y, Option(options, true, area.width), Math.Max(height, 0));
			y = 0;
			// The scroll position comes back unchanged, while Unity returns it updated by the
			// user's scrolling.
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			float inner = y;
			(area, y, float height) = outer.Pop();
			y += height >= 0 ? height : inner;
		}
	}
}
