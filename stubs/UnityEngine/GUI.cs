// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle ...): nothing is drawn, the text of each Label, Button, Toolbar tab and
// TextArea of the last frame is kept (Engine.GUIDrawn); Engine.ClickGUI(caption) makes the matching Button or Toolbar tab (one not
// already selected) answer true on the next frame.
namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onHover = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public FontStyle fontStyle;
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		static bool Clicked(string caption)
		{
			if (!Engine.inGUI || Engine.guiClick == null || Engine.guiClick != caption) return false;
			Engine.guiClick = null;
			return true;
		}

		static void Drawn(string kind, string text)
		{
			if (Engine.inGUI) Engine.guiDrawn.Add(kind + " text=\"" + (text ?? string.Empty).Replace("\n", "\\n") + "\"");
		}

		public static void Label(Rect position, string text) { Drawn("Label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Drawn("Label", text); }
		public static bool Button(Rect position, string text) { Drawn("Button", text); return Clicked(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { Drawn("Button", text); return Clicked(text); }
		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			foreach (string t in texts) Drawn("Toolbar", t);
			for (int i = 0; i < texts.Length; i++) if (i != selected && Clicked(texts[i])) return i;
			return selected;
		}
		public static string TextArea(Rect position, string text) { Drawn("TextArea", text); return text; }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
