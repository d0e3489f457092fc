// Stand-in for the Unity engine, written from this project's callers: object identity, destruction
// and the engine's messages, found by name as the engine finds them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660,661

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        /// <summary>Every live component in creation order; the frame loop walks it.</summary>
        internal static readonly List<Component> s_components = new List<Component>();

        readonly int m_id = ++s_nextId;
        bool m_destroyed;

        public string name;

        public int GetInstanceID() => m_id;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;

        public static bool operator ==(Object a, Object b) => a || b ? ReferenceEquals(a, b) : true;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component c in go.m_components.ToArray())
                    Destroy(c);
                go.transform.parent?.m_children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.isActiveAndEnabled)
                    SendMessage(c, "OnDisable");
                SendMessage(c, "OnDestroy");
                c.gameObject.m_components.Remove(c);
                s_components.Remove(c);
            }
            obj.m_destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return s_components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }

        internal static void SendMessage(Component c, string message)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs a change of active or enabled flags and sends OnEnable or OnDisable to each behaviour
        /// whose active-and-enabled state it changed.
        /// </summary>
        internal static void ChangeActivity(IEnumerable<Behaviour> behaviours, Action change)
        {
            var before = behaviours.Select(b => (b, b.isActiveAndEnabled)).ToArray();
            change();
            foreach (var (b, wasActive) in before)
            {
                if (b && b.isActiveAndEnabled != wasActive)
                    SendMessage(b, wasActive ? "OnDisable" : "OnEnable");
            }
        }
    }
}
