// Stand-in for the Unity engine: immediate-mode GUI (nothing is drawn and no control is ever clicked; values pass through).
using System;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        /// <summary>
        /// GUIContent.none gives a fresh instance on every read in this stub, whereas Unity keeps
        /// one shared static instance, so edits to it are not kept here.
        /// </summary>
        public static GUIContent none { get { return new GUIContent(""); } }

        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(string text, Texture image) : this(text, image, string.Empty) { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) : this(src.text, src.image, src.tooltip) { }
    }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public string name { get; set; } = string.Empty;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; }
        public bool stretchHeight { get; set; }

        public GUIStyle() { }
        /// <summary>
        /// The copy shares the GUIStyleState and RectOffset objects with the source, so changing
        /// copy.normal or copy.padding also changes the original; in Unity, the copy constructor
        /// gives the new style its own state.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name; normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
            onNormal = other.onNormal; onHover = other.onHover; onActive = other.onActive; onFocused = other.onFocused;
            border = other.border; margin = other.margin; padding = other.padding; overflow = other.overflow;
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
        }

        /// <summary>
        /// GUIStyle.none also builds a new style on every read here, unlike Unity's single shared
        /// one.
        /// </summary>
        public static GUIStyle none { get { return new GUIStyle(); } }

        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
    }

    public sealed class Event
    {
        static readonly Event s_Current = new Event();

        /// <summary>
        /// Unity's Event.current is null outside GUI event handling; here it is always the same
        /// instance, and its type stays Layout until a caller sets it.
        /// </summary>
        public static Event current { get { return s_Current; } }

        public EventType type { get; set; } = EventType.Layout;
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
        public bool alt { get; set; }
        public bool command { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type >= EventType.MouseDown && type <= EventType.MouseDrag; } }

        public void Use() { type = EventType.Used; }
    }

    public class GUI
    {
        static GUISkin s_Skin;
        static string s_NextControlName = string.Empty;

        public static GUISkin skin
        {
            // Unity throws when GUI.skin is read outside OnGUI; this stub never checks and creates
            // a GUISkin on the first read, which the string-to-GUIStyle conversion also depends
            // on.
            get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
            set { s_Skin = value; }
        }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static string tooltip { get; set; } = string.Empty;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, GUIContent content) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
        public static bool Button(Rect position, GUIContent content) { return false; }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { return text; }
        /// <summary>
        /// The maxLength argument is ignored, so longer text comes back whole; Unity clips it.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return value; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        /// <summary>
        /// No Window overload ever calls func, so code in a window function never runs here; Unity
        /// calls it to lay out the window's contents.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text) { return clientRect; }
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, GUIStyle style) { return clientRect; }
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, GUIContent content) { return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        /// <summary>
        /// The stored name is never read back: GetNameOfFocusedControl always returns an empty
        /// string and FocusControl does nothing, whereas Unity reports and moves keyboard focus by
        /// these names.
        /// </summary>
        public static void SetNextControlName(string name) { s_NextControlName = name ?? string.Empty; }
        public static string GetNameOfFocusedControl() { return string.Empty; }
        public static void FocusControl(string name) { }

        public delegate void WindowFunction(int id);
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(Texture image, params GUILayoutOption[] options) { }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public sealed class GL
    {
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void MultMatrix(Matrix4x4 mat) { }
    }
}
