// Stand-in for Unity's Instantiate: copies a GameObject with its children and components, copying
// the fields Unity serializes (public or [SerializeField]; Unity objects, plain values, strings,
// [Serializable] classes, arrays and lists of them) and pointing references inside the copy at the
// copies. Engine components copy all their state but what is marked [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, Action<Transform> place, bool worldPositionStays) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            Transform t = copy.transform;
            if (parent != null)
            {
                if (worldPositionStays)
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                    t.localScale = source.transform.lossyScale;
                    t.SetParent(parent, true);
                }
                else parent.Adopt(t);
            }
            if (place != null) place(t);
            Runtime.objects.AddRange(map.Values.OfType<GameObject>());
            if (!Runtime.loading) Runtime.WakeAll(map.Values.OfType<GameObject>());
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                copy.transform.Adopt(CopyTree(child.gameObject, map).transform);
            }
            return copy;
        }

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly && !IsEngine(t)) continue;
                    if (IsEngine(t) ? t == typeof(Object) || t == typeof(Component) || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            // Arrays of arrays and lists of lists pass these checks and are copied; Unity's
            // serializer skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return IsEngine(t) && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field of a [Serializable] class stays null in the copy; Unity's Instantiate
            // gives it a new default instance instead.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType && IsEngine(t)) return value;
            // The clone keeps the value's runtime type; Unity's serializer builds the field's
            // declared type, so a subclass instance loses its extra fields there.
            object clone = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
