// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Coroutine and the yield instructions): a scene of live objects with components.
// Destroy is deferred to the end of the frame; a destroyed object equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		// Every live object, scene objects and assets alike, in creation order.
		internal static readonly List<Object> live = new List<Object>();
		internal bool destroyed;
		string objectName = string.Empty;

		public Object() { live.Add(this); }

		public virtual string name { get => objectName; set => objectName = value; }

		// A scene object: a GameObject that is not an asset, or a component on one.
		internal virtual bool InScene => false;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here, as any other Object fails this cast, while
			// Unity's Instantiate also copies components and assets.
			GameObject source = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = source.CloneTree(null, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values) {
				(o as SkinnedMeshRenderer)?.Remap(map);
			}
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (obj) {
				Engine.pendingDestroys.Add(obj);
			}
		}

		// Destroy's work, done by the player loop at the end of the frame.
		internal virtual void DestroyNow()
		{
			destroyed = true;
			live.Remove(this);
		}

		public static Object[] FindObjectsOfType(Type type) =>
			live.Where(o => o.InScene && type.IsInstanceOfType(o)).ToArray();

		// A copy registered as a new live object.
		internal Object Copy()
		{
			Object copy = (Object)MemberwiseClone();
			live.Add(copy);
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public Transform transform { get; }
		public int layer { get; set; }
		internal override bool InScene => !isAsset;

		public static GameObject Find(string name) =>
			(GameObject)live.FirstOrDefault(o => o is GameObject go && go.InScene && go.name == name);

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(string className) => AddComponent(FindType(className));
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string className) => GetComponent(FindType(className));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		// A class by its plain name: the engine's own or a game script.
		internal static Type FindType(string className) =>
			AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className) ?? a.GetType("UnityEngine." + className)).First(t => t != null);

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(name);
			map[this] = go;
			map[transform] = go.transform;
			go.layer = layer;
			go.transform.SetParent(parent, transform.localPosition, transform.localRotation);
			foreach (Component c in components.Skip(1)) {
				// This is a shallow copy, so fields that point into the copied hierarchy still
				// point at the originals, while Unity remaps them to the copies; here only skinned
				// bones are remapped. A copied script also keeps its started flag, so it gets no
				// Start, unlike an instantiated script in Unity.
				Component copy = (Component)c.Copy();
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in transform) {
				child.gameObject.CloneTree(go.transform, map);
			}
			return go;
		}

		internal override void DestroyNow()
		{
			foreach (Transform child in transform) {
				child.gameObject.DestroyNow();
			}
			transform.SetParent(null, transform.localPosition, transform.localRotation);
			foreach (Component c in components.ToArray()) {
				c.DestroyNow();
			}
			base.DestroyNow();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal override bool InScene => gameObject.InScene;

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			Collect(transform, type, found);
			return found.ToArray();
		}

		static void Collect(Transform t, Type type, List<Component> found)
		{
			found.AddRange(t.gameObject.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			foreach (Transform child in t) {
				Collect(child, type, found);
			}
		}

		// Calls the named method on every component of this object that has it.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in gameObject.components.ToArray()) {
				// A method that no component has is skipped silently, while Unity's SendMessage by
				// default logs an error.
				c.GetType().GetMethod(methodName, Engine.AnyMethod, null, new[] { value.GetType() }, null)?.Invoke(c, new[] { value });
			}
		}

		internal override void DestroyNow()
		{
			gameObject.components.Remove(this);
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

		public Coroutine StartCoroutine(string methodName) =>
			Engine.StartCoroutine(this, (IEnumerator)GetType().GetMethod(methodName, Type.EmptyTypes).Invoke(this, null), methodName);

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this && c.methodName == methodName)) {
				c.done = true;
			}
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		// What the coroutine waits for: null (the next frame), a time, the end of the frame or another coroutine.
		internal object waitFor;
		internal double resumeAt;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame
	{
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
	}
}
