// Stand-in for the Unity engine: input. There is no touch screen or keyboard: the one finger is the one the start puts
// down (Input.Finger), seen as the first touch and as the mouse's left button; there are no keys.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>The finger on the screen this frame (its phase Began on the frame it is put down), or null.</summary>
        public static Touch? Finger { get; set; }

        public static Touch[] touches { get { return Finger.HasValue ? new[] { Finger.Value } : new Touch[0]; } }
        public static int touchCount { get { return Finger.HasValue ? 1 : 0; } }
        public static Vector3 mousePosition { get { return Finger.HasValue ? (Vector3)Finger.Value.position : Vector3.zero; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Finger.HasValue && Finger.Value.phase == TouchPhase.Began; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
    }

    public sealed class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        public static bool isSupported { get { return true; } }
        public string text { get; set; } = "";
        public bool active { get; set; }
        public bool done { get; set; }
    }
}
