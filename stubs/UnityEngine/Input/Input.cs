// Stand-in for the engine's UnityEngine.Input: reads a key, button, axis and mouse state that the host or a test sets through the Set* calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        // A change made between frames (or during one) is seen by the next frame, for that frame only:
        // each press and release remembers the frame that sees it, and Down/Up compare it with Time.frameCount.
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_KeyDownFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_KeyUpFrame = new Dictionary<KeyCode, int>();
        static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static readonly Dictionary<string, int> s_ButtonDownFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, int> s_ButtonUpFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string s_InputString = "";
        static int s_InputStringFrame = -1;
        static Vector2 s_ScrollDelta;
        static int s_ScrollFrame = -1;

        static int NextFrame { get { return Time.frameCount + 1; } }

        static bool IsFrame(Dictionary<KeyCode, int> frames, KeyCode key) { return frames.TryGetValue(key, out int f) && f == Time.frameCount; }
        static bool IsFrame(Dictionary<string, int> frames, string name) { return frames.TryGetValue(name, out int f) && f == Time.frameCount; }

        // ---- the stand-in's own calls: the host or a test sets the state ----

        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? !s_Keys.Add(key) : !s_Keys.Remove(key)) return;
            (down ? s_KeyDownFrame : s_KeyUpFrame)[key] = NextFrame;
        }

        public static void SetButton(string buttonName, bool down)
        {
            if (down ? !s_Buttons.Add(buttonName) : !s_Buttons.Remove(buttonName)) return;
            (down ? s_ButtonDownFrame : s_ButtonUpFrame)[buttonName] = NextFrame;
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        /// <summary>The scroll of the next frame.</summary>
        public static void SetMouseScrollDelta(Vector2 delta) { s_ScrollDelta = delta; s_ScrollFrame = NextFrame; }

        /// <summary>The characters typed in the next frame.</summary>
        public static void SetInputString(string typed) { s_InputString = typed ?? ""; s_InputStringFrame = NextFrame; }

        /// <summary>Releases everything: a fresh keyboard and mouse for the next test.</summary>
        public static void ResetInputState()
        {
            s_Keys.Clear(); s_KeyDownFrame.Clear(); s_KeyUpFrame.Clear();
            s_Buttons.Clear(); s_ButtonDownFrame.Clear(); s_ButtonUpFrame.Clear();
            s_Axes.Clear();
            s_InputStringFrame = s_ScrollFrame = -1;
            mousePosition = Vector3.zero;
        }

        // ---- the engine's calls ----

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return IsFrame(s_KeyDownFrame, key); }
        public static bool GetKeyUp(KeyCode key) { return IsFrame(s_KeyUpFrame, key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return IsFrame(s_ButtonDownFrame, buttonName); }
        public static bool GetButtonUp(string buttonName) { return IsFrame(s_ButtonUpFrame, buttonName); }

        /// <summary>The value set for the axis; no smoothing is simulated, so GetAxis and GetAxisRaw agree.</summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get { return s_ScrollFrame == Time.frameCount ? s_ScrollDelta : Vector2.zero; } }
        public static string inputString { get { return s_InputStringFrame == Time.frameCount ? s_InputString : ""; } }
        public static bool anyKey { get { return s_Keys.Count > 0 || s_Buttons.Count > 0; } }
        public static bool anyKeyDown { get { return s_KeyDownFrame.Values.Contains(Time.frameCount) || s_ButtonDownFrame.Values.Contains(Time.frameCount); } }
    }
}
