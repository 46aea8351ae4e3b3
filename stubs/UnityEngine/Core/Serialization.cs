// Stand-in for Unity's serialization rules, used by Instantiate and JsonUtility: a script's public fields and its
// [SerializeField] fields, of serializable types, are its state; the stand-in's own components copy all their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    internal static class Serialization {
        static readonly Type[] engineBases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool allFields) {
            for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly && !allFields) continue;
                    // A public or [SerializeField] field is taken whatever its type, unlike Unity,
                    // which skips fields of types it cannot serialize, such as interfaces or
                    // classes without [Serializable]. Clone then shares such a value by reference
                    // with the copy, where Unity's Instantiate leaves the copy with its own value.
                    if (allFields || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        // Unity's serializer never leaves a script's serialized string, list, array or [Serializable] object null.
        internal static void FillDefaults(object target, int depth = 0) {
            if (depth > 7 || IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in SerializedFields(target.GetType(), false)) {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
                    value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        // Copies the state of one object into another; references to objects in the map point at their copies.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map) {
            bool all = IsEngineType(source.GetType());
            foreach (FieldInfo f in SerializedFields(source.GetType(), all)) f.SetValue(target, Clone(f.GetValue(source), map, all));
            if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
        }

        static object Clone(object value, Dictionary<Object, Object> map, bool all) {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out Object copy) ? copy : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType && IsEngineType(t)) return value;
            if (value is Array a) {
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) c.SetValue(Clone(a.GetValue(i), map, all), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList c = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)value) c.Add(Clone(e, map, all));
                return c;
            }
            if (all && value is IDictionary d) {
                IDictionary c = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) c[e.Key] = Clone(e.Value, map, all);
                return c;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate)) {
                object c = t.IsValueType ? value : Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SerializedFields(t, false)) f.SetValue(c, Clone(f.GetValue(value), map, false));
                return c;
            }
            return value;
        }
    }
}
