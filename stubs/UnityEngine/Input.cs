// Stand-in for UnityEngine (input): Input, KeyCode, Touch, Cursor; the state the console player sets, read by the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's numeric values.
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public sealed class Input
	{
		// Unity's default sensitivity of the "Mouse X"/"Mouse Y" axes: a tenth of the pointer's move in pixels.
		const float mouseAxisSensitivity = 0.1f;

		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static Vector3 position;
		static Vector3 positionAtFrameStart;

		public static Vector3 mousePosition { get { return position; } }

		// The console's pointer has no wheel.
		// The wheel's turn this frame (the console player's scroll command).
		public static Vector2 mouseScrollDelta { get; internal set; }

		public static bool simulateMouseWithTouches { get; set; } = true;

		// The pointer is a mouse: there are no touches.
		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Mouse X": return (position.x - positionAtFrameStart.x) * mouseAxisSensitivity;
				case "Mouse Y": return (position.y - positionAtFrameStart.y) * mouseAxisSensitivity;
				default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			}
		}

		internal static void SetMousePosition(Vector3 value)
		{
			position = value;
		}

		// Presses or releases a key (mouse buttons are Mouse0..Mouse2); down and up last until the end of the next frame.
		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed == held.Contains(key))
				return;
			if (pressed)
			{
				held.Add(key);
				down.Add(key);
			}
			else
			{
				held.Remove(key);
				up.Add(key);
			}
		}

		// Called at the end of each frame.
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mouseScrollDelta = Vector2.zero;
			positionAtFrameStart = position;
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			position = positionAtFrameStart = Vector3.zero;
		}
	}
}
