// Engine stand-in: Unity's objects (Object with its destroyed-equals-null rule, GameObject, Component,
// Behaviour, MonoBehaviour with coroutines and Invoke), written from how the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
	}

	public class UnityException : Exception {
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public class Object {
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) {
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Unity prints the full type name, such as UnityEngine.GameObject, but this stub prints
		/// only the short name.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Unity throws ArgumentException for a null original, but in this stub Cloner.Clone
		/// reaches original.GetType() and throws NullReferenceException.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T clone = (T)Cloner.Clone(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			T clone = (T)Cloner.Clone(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
			t.SetParent(parent, false);
			return clone;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			Transform root = go.transform;
			while (root.parent != null) root = root.parent;
			root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return PlayerLoop.FindObjects(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return PlayerLoop.FindObjects(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return PlayerLoop.FindObjects(type).ToArray(); }
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal Transform transformComponent;
		[NonSerialized] internal bool activeFlag = true;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool isAsset;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform))) {
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect) {
			this.name = name;
			isAsset = PlayerLoop.assetDepth > 0;
			transformComponent = rect ? new RectTransform() : new Transform();
			transformComponent.owner = this;
			this.components.Add(transformComponent);
			PlayerLoop.Register(this);
		}

		public Transform transform { get { return transformComponent; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = transformComponent; t != null; t = t.parentTransform)
					if (!t.owner.activeFlag) return false;
				return true;
			}
		}
		public GameObject gameObject { get { return this; } }

		public void SetActive(bool value) {
			if (activeFlag == value) return;
			activeFlag = value;
			PlayerLoop.RefreshTree(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> found = new List<T>();
			Collect(this, typeof(T), includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, Type type, bool includeInactive, List<T> found) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add((T)(object)c);
			foreach (Transform child in go.transformComponent.children.ToList()) Collect(child.owner, type, includeInactive, found);
		}
		/// <summary>
		/// Unity returns only components on active GameObjects here, but this stub walks up through
		/// inactive objects too.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform t = transformComponent; t != null; t = t.parentTransform) {
				Component c = t.owner.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 }) {
					if (req == null) continue;
					if (req == typeof(RectTransform)) MakeRect();
					else if (GetComponent(req) == null) AddComponent(req);
				}
			}
			if (type == typeof(RectTransform)) { MakeRect(); return transformComponent; }
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			PlayerLoop.Refresh(c);
			return c;
		}
		internal void Attach(Component c) {
			c.owner = this;
			components.Add(c);
			PlayerLoop.Register(c);
		}
		internal void MakeRect() {
			if (transformComponent is RectTransform) return;
			Transform old = transformComponent;
			RectTransform rt = new RectTransform();
			rt.owner = this;
			rt.localRotation = old.localRotation;
			rt.localScale = old.localScale;
			rt.parentTransform = old.parentTransform;
			if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (Transform c in rt.children) c.parentTransform = rt;
			transformComponent = rt;
			components[0] = rt;
			rt.localPosition = old.localPosition;
		}

		public static GameObject Find(string name) {
			// Unity treats a name containing '/' as a path through the hierarchy, but this stub
			// only compares whole names.
			return PlayerLoop.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToList())
				if (c is MonoBehaviour mb && !c.destroyed) PlayerLoop.Call(mb, methodName, value);
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject owner;
		[NonSerialized] internal bool awakened;
		[NonSerialized] internal bool enabledState;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transformComponent; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; PlayerLoop.Refresh(this); }
		}
		public bool isActiveAndEnabled { get { return enabledState; } }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		/// <summary>
		/// Unity reports progress between 0 and 1 while an operation runs, but this stub gives 0
		/// until isDone is set and then 1.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool endOfFrame;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return PlayerLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
	}
}
