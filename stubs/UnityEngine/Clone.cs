// Stand-in for the Unity engine: Instantiate, which clones a whole hierarchy the way Unity serializes it.
// Copied: public and [SerializeField] fields (not static/readonly/[NonSerialized]) of primitives, strings, enums,
// UnityEngine structs, UnityEngine.Object references (remapped into the clone), [Serializable] game classes/structs,
// List<T>/T[] of these (new instances), and UnityEvents. The stand-in's own components keep their state in such
// fields, so Transform, SpriteRenderer, Text, Button, ... are copied by the same code.
// UnityEvent listeners are treated like Unity's persistent listeners: a listener bound to an object of the cloned
// hierarchy, or a lambda that captured such objects (also through outer scopes), is re-bound to the clone's counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        enum Kind { None, Plain, Reference, Event, List, Array, Deep }

        static readonly Dictionary<Type, Kind> s_Kinds = new Dictionary<Type, Kind>();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<object, object> s_Closures = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        internal static T Instantiate<T>(T original, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Name = original.m_Name + "(Clone)";
                copy.m_DestroyPending = false;
                return (T)copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_Closures.Clear();
            GameObject root = CloneTree(source, null, map);
            root.m_Name = source.m_Name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                }
            }
            s_Closures.Clear();
            Engine.Roots.Add(root.m_Transform);
            if (place)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            // Awake/OnEnable only now, after every field of the clone is in place.
            if (root.m_ActiveSelf)
            {
                Engine.Refresh(root);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.m_Name, source.m_Transform.GetType(), false);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Layer = source.m_Layer;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            for (int i = 1; i < source.m_Components.Count; i++)
            {
                Component original = source.m_Components[i];
                Component c;
                try
                {
                    c = (Component)Activator.CreateInstance(original.GetType(), true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                    c = (Component)RuntimeHelpers.GetUninitializedObject(original.GetType());
                }
                go.Attach(c);
                map[original] = c;
            }
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                CloneTree(child.m_GameObject, go.m_Transform, map);
            }
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && KindOf(f.FieldType) != Kind.None)
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static Kind KindOf(Type t)
        {
            if (s_Kinds.TryGetValue(t, out Kind kind))
            {
                return kind;
            }
            s_Kinds[t] = Kind.None; // guards against recursive types while classifying
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Assembly == typeof(Object).Assembly))
            {
                kind = Kind.Plain;
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                kind = Kind.Reference;
            }
            else if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                kind = Kind.Event;
            }
            else if (t.IsArray)
            {
                kind = t.GetArrayRank() == 1 && IsElement(t.GetElementType()) ? Kind.Array : Kind.None;
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                kind = IsElement(t.GetGenericArguments()[0]) ? Kind.List : Kind.None;
            }
            else if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                && !t.Assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal))
            {
                kind = Kind.Deep;
            }
            s_Kinds[t] = kind;
            return kind;
        }

        static bool IsElement(Type t)
        {
            Kind k = KindOf(t);
            return k == Kind.Plain || k == Kind.Reference || k == Kind.Deep;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null string, list, array or [Serializable] class field stays null in the clone
            // here, while Unity's serializer has no null for these kinds and gives the clone an
            // empty string, an empty collection or a new default instance.
            if (value == null)
            {
                return null;
            }
            switch (KindOf(type))
            {
                case Kind.Reference:
                    return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
                case Kind.Event:
                    UnityEventBase source = (UnityEventBase)value;
                    UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(value.GetType(), true);
                    foreach (Delegate d in source.m_Calls)
                    {
                        copy.m_Calls.Add(Rebind(d, map));
                    }
                    return copy;
                case Kind.List:
                    Type elementType = type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in (IList)value)
                    {
                        list.Add(CopyValue(item, elementType, map, depth));
                    }
                    return list;
                case Kind.Array:
                    Array array = (Array)value;
                    Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, depth), i);
                    }
                    return newArray;
                case Kind.Deep:
                    if (depth >= 10)
                    {
                        return null;
                    }
                    // The copy takes the runtime type of the value, so a subclass instance stays a
                    // subclass with all its fields; Unity serializes such a field by its declared
                    // type (without [SerializeReference]), rebuilding the base type and dropping
                    // the subclass's fields.
                    Type actual = value.GetType();
                    object deep = actual.IsValueType ? RuntimeHelpers.GetUninitializedObject(actual) : Activator.CreateInstance(actual, true);
                    CopyFields(value, deep, actual, map, depth + 1);
                    return deep;
                default:
                    return value;
            }
        }

        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate[] parts = d.GetInvocationList();
            if (parts.Length > 1)
            {
                Delegate combined = null;
                foreach (Delegate part in parts)
                {
                    combined = Delegate.Combine(combined, Rebind(part, map));
                }
                return combined;
            }
            object target = d.Target;
            if (target is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
            }
            object closure = target != null ? CopyClosure(target, map, 0) : null;
            return closure == null ? d : Delegate.CreateDelegate(d.GetType(), closure, d.Method);
        }

        // A lambda's closure (and the closures of outer scopes it holds) is copied when it captured objects of
        // the cloned hierarchy; null when nothing in it needs remapping. One copy per closure and Instantiate.
        static object CopyClosure(object closure, Dictionary<Object, Object> map, int depth)
        {
            if (depth > 8 || !closure.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return null;
            }
            if (s_Closures.TryGetValue(closure, out object done))
            {
                return done;
            }
            s_Closures[closure] = null;
            object copy = null;
            foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = f.GetValue(closure);
                object mapped = null;
                if (value is Object o)
                {
                    mapped = map.TryGetValue(o, out Object m) ? m : null;
                }
                else if (value != null && !value.GetType().IsValueType)
                {
                    mapped = CopyClosure(value, map, depth + 1);
                }
                if (mapped != null)
                {
                    copy = copy ?? typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(closure, null);
                    f.SetValue(copy, mapped);
                }
            }
            s_Closures[closure] = copy;
            return copy;
        }
    }
}
