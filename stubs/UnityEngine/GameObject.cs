// Stand-in for the Unity engine, written from this project's callers: game objects, components and
// behaviours with their lifecycle messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            ChangeActivity(BehavioursInHierarchy().ToArray(), () => activeSelf = value);
        }

        IEnumerable<Behaviour> BehavioursInHierarchy()
        {
            return m_components.OfType<Behaviour>().Concat(transform.m_children.SelectMany(t => t.gameObject.BehavioursInHierarchy()));
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            m_components.Add(component);
            s_components.Add(component);
            // Awake is sent here even when the object is inactive in this stub, unlike Unity,
            // which waits to send Awake until the object first becomes active.
            SendMessage(component, "Awake");
            if (component is Behaviour b && b.isActiveAndEnabled)
                SendMessage(component, "OnEnable");
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set => ChangeActivity(new[] { this }, () => m_enabled = value);
        }

        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
