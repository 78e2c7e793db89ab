// Engine stand-in: Object.Instantiate. It copies a GameObject tree with its components and their
// serialized fields as Unity does, re-pointing references inside the tree to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	static class Cloner {
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Clone(Object original) {
			if (original is GameObject || original is Component) {
				GameObject source = original as GameObject ?? ((Component)original).gameObject;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				GameObject copy;
				PlayerLoop.buildDepth++;
				try {
					copy = CopyTree(source, null, map);
					copy.name = source.name + "(Clone)";
					foreach (KeyValuePair<Object, Object> pair in map)
						if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				} finally { PlayerLoop.buildDepth--; }
				if (PlayerLoop.buildDepth == 0) PlayerLoop.RefreshTree(copy);
				return map[original];
			}
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, o, new Dictionary<Object, Object>());
			o.name = original.name + "(Clone)";
			return o;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name, source.transform is RectTransform);
			go.activeFlag = source.activeFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) { go.transform.parentTransform = parent; parent.children.Add(go.transform); }
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f)) continue;
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f) {
			if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.IsLiteral) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (f.DeclaringType.Assembly == engine) return true;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return Serializable(f.FieldType);
		}

		static bool Serializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == engine) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth) {
			// A null field of a [Serializable] class stays null in the copy here, while Unity's
			// serializer fills such a field with a new default instance.
			if (value == null) return null;
			if (value is Object o) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (value is Array a) {
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(Copy(item, map, depth));
				return copy;
			}
			if (t.IsValueType) return value;
			if (depth > 8 || !(t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false))) return value;
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(n, Copy(f.GetValue(value), map, depth + 1));
			return n;
		}
	}
}
