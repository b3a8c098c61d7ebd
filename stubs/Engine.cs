// Stand-in for the Unity player: the player loop (Engine, the stand-in's own host API, not Unity's), Time, Input,
// Screen, Application, Debug and Camera. A host (the example or a test) queues input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly List<KeyCode> nextKeys = new List<KeyCode>();
		static readonly List<Touch> nextTouches = new List<Touch>();
		internal static List<KeyCode> keys = new List<KeyCode>();
		internal static Touch[] touches = new Touch[0];
		internal static int frame;
		internal static double time;

		// How many times the game has called Application.Quit.
		public static int QuitRequests { get; internal set; }

		// The text that the last frame's OnGUI calls wrote.
		public static string ScreenText => string.Join("\n", GUILayout.lastScreen);

		public static void QueueKey(KeyCode key) => nextKeys.Add(key);

		public static void QueueTouch(TouchPhase phase, Vector2 position, Vector2 deltaPosition = default, float deltaTime = 0, int tapCount = 1) =>
			nextTouches.Add(new Touch { phase = phase, position = position, deltaPosition = deltaPosition, deltaTime = deltaTime, tapCount = tapCount });

		// In the next frame, the index-th button with this text returns true once.
		public static void Click(string text, int index = 0) => GUILayout.nextClick = (text, index);

		// In the next frame, the index-th slider returns this value.
		public static void SetSlider(int index, float value) => GUILayout.nextSlider = (index, value);

		// Forgets the whole scene and the engine's state, as a new start of the player does.
		public static void Reset()
		{
			Object.live.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			nextKeys.Clear();
			nextTouches.Clear();
			keys.Clear();
			touches = new Touch[0];
			frame = 0;
			time = 0;
			QuitRequests = 0;
			GUILayout.lastScreen.Clear();
			GUILayout.nextClick = null;
			GUILayout.nextSlider = null;
			Resources.cache.Clear();
			PlayerPrefs.Reload();
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) {
				StepFrame();
			}
		}

		static void StepFrame()
		{
			frame++;
			time += Time.deltaTime;
			keys = new List<KeyCode>(nextKeys);
			touches = nextTouches.ToArray();
			nextKeys.Clear();
			nextTouches.Clear();
			foreach (AudioSource audio in Object.FindObjectsOfType(typeof(AudioSource))) {
				audio.Advance(Time.deltaTime);
			}
			MonoBehaviour[] behaviours = Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToArray();
			// The loop sends only Start, Update, LateUpdate, OnPreCull and OnGUI; unlike Unity, no
			// script here ever gets Awake, OnEnable or OnDestroy.
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			Call(behaviours, "Update");
			ResumeCoroutines(false);
			Call(behaviours, "LateUpdate");
			Call(behaviours.Where(b => b.GetComponent(typeof(Camera))), "OnPreCull");
			GUILayout.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it several times a frame, once per
			// GUI event such as layout and repaint.
			Call(behaviours, "OnGUI");
			GUILayout.EndFrame();
			ResumeCoroutines(true);
			foreach (Object o in pendingDestroys.ToArray()) {
				if (!o.destroyed) {
					o.DestroyNow();
				}
			}
			pendingDestroys.Clear();
			coroutines.RemoveAll(c => c.done);
		}

		static void Call(IEnumerable<MonoBehaviour> behaviours, string method)
		{
			foreach (MonoBehaviour b in behaviours) {
				if (!b.destroyed) {
					Call(b, method);
				}
			}
		}

		static void Call(MonoBehaviour b, string method)
		{
			try {
				b.GetType().GetMethod(method, AnyMethod, null, Type.EmptyTypes, null)?.Invoke(b, null);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				bool ready = c.waitFor switch {
					WaitForEndOfFrame => endOfFrame,
					Coroutine other => !endOfFrame && other.done,
					WaitForSeconds => !endOfFrame && time >= c.resumeAt - 1e-6,
					_ => !endOfFrame && c.resumeAt < frame,
				};
				if (ready && !c.done) {
					Resume(c);
				}
			}
		}

		static void Resume(Coroutine c)
		{
			if (c.owner.destroyed || !c.routine.MoveNext()) {
				c.done = true;
				return;
			}
			c.waitFor = c.routine.Current;
			c.resumeAt = c.waitFor is WaitForSeconds w ? time + w.seconds : frame;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/30 s for every frame, while Unity measures deltaTime from the real frame
		/// time.
		/// </summary>
		public static float deltaTime => 1f / 30;
		public static float time => (float)Engine.time;
	}

	public enum KeyCode { Return, Escape }

	public enum TouchPhase { Began, Moved, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
		public static int touchCount => Engine.touches.Length;
		public static Touch[] touches => (Touch[])Engine.touches.Clone();
	}

	// A phone held upright.
	public static class Screen
	{
		/// <summary>
		/// Fixed sizes, while Unity reports the real screen or window.
		/// </summary>
		public static int width => 480;
		public static int height => 800;
		public static int sleepTimeout { get; set; }
	}

	public static class Application
	{
		/// <summary>
		/// Only counts the call, while Unity's Quit closes the player.
		/// </summary>
		public static void Quit() => Engine.QuitRequests++;

		public static void CaptureScreenshot(string filename)
		{
			Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			System.IO.File.WriteAllBytes(filename, screen.EncodeToPNG());
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// The first camera in the scene, whatever its tag, while Unity's is the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault();
	}
}
