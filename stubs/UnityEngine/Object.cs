// Stand-in for the engine's Object: the base of everything the engine keeps, with Instantiate and Destroy (Unity is not on this machine)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string objectName = "";
        // Gone: counts as null from then on.
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        // Gone at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.toDestroy.Add(obj);
            }
        }

        // Scenes are never unloaded here, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its children and their components;
        /// references inside the copied hierarchy point at the copies, everything else stays shared.
        /// </summary>
        static Object Clone(Object original, Transform parent)
        {
            if (!original)
            {
                throw new ArgumentException("Instantiate was given nothing to copy.");
            }
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                // A plain asset (a material, a clip): a shallow copy of its fields.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + " (Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyObjects(source, map);
            root.name = source.name + " (Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (parent != null)
            {
                root.transform.Attach(parent);
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        // Makes the GameObjects and components of the copy, without messages, and maps each original to its copy.
        static GameObject CopyObjects(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = GameObject.Make(source.name, source.transform.GetType());
            copy.active = source.active;
            map[source] = copy;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    map[component] = copy.transform;
                    continue;
                }
                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                added.go = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyObjects(child.gameObject, map).transform.Attach(copy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Copied(f))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        // The stand-in's own types keep all their state; the project's keep what the inspector would.
        static bool Copied(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (f.DeclaringType.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            // Public readonly fields of the project's types are copied here, while Unity's
            // serialization, which Instantiate goes through, skips readonly fields.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object copy) ? copy : o;
            }
            Type t = value.GetType();
            // A struct is returned whole, so an Object reference inside it still points at the
            // original, while Unity's Instantiate also redirects references in serialized structs
            // to the copies.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array newArray = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return newArray;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                bool plainNew = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
                object copy = plainNew ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, such as a Dictionary, ends up shared by original and copy,
            // while Unity does not serialize such fields, so its copy keeps whatever the new
            // instance's own field initializer gave it.
            return value;
        }
    }
}
