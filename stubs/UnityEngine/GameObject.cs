// Stand-in for the Unity engine: GameObject, Component and Behaviour with activation and lifecycle messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeepOnLoad;
        private bool _ActiveSelf = true;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string inName)
        {
            name = inName;
            transform = new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Runtime.SceneObjects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return _ActiveSelf && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get { return Runtime.SceneObjects.Contains(this); }
        }

        internal void SetActiveSilently(bool inValue)
        {
            _ActiveSelf = inValue;
        }

        public void SetActive(bool inValue)
        {
            if (_ActiveSelf == inValue)
            {
                return;
            }
            List<GameObject> before = Subtree().Where(go => go.activeInHierarchy).ToList();
            _ActiveSelf = inValue;
            if (Runtime.Loading > 0 || !InScene)
            {
                return;
            }
            if (inValue)
            {
                Runtime.Wake(Subtree().Where(go => go.activeInHierarchy && !before.Contains(go)));
            }
            else
            {
                foreach (GameObject go in before)
                {
                    foreach (Behaviour behaviour in go.Components.OfType<Behaviour>().ToList())
                    {
                        if (behaviour.enabled && behaviour.Awoken)
                        {
                            Runtime.SendMessage(behaviour, "OnDisable");
                        }
                    }
                }
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToList())
            {
                foreach (GameObject go in child.gameObject.Subtree())
                {
                    yield return go;
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type inType)
        {
            Component component = (Component)Activator.CreateInstance(inType, true);
            component.gameObject = this;
            Components.Add(component);
            if (Runtime.Loading == 0 && InScene && activeInHierarchy && component is Behaviour behaviour)
            {
                Runtime.WakeBehaviour(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type inType)
        {
            return Components.FirstOrDefault(c => !c.Destroyed && inType.IsInstanceOfType(c));
        }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Subtree())
            {
                if (go.activeInHierarchy && go.GetComponent(typeof(T)) is Component found)
                {
                    return (T)(object)found;
                }
            }
            return default(T);
        }

        public static GameObject Find(string inName)
        {
            return Runtime.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == inName);
        }

        public static GameObject FindGameObjectWithTag(string inTag)
        {
            return Runtime.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == inTag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type inType)
        {
            return gameObject.GetComponent(inType);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool _Enabled = true;
        internal bool Awoken;
        internal bool Started;

        internal void SetEnabledSilently(bool inValue)
        {
            _Enabled = inValue;
        }

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                {
                    return;
                }
                _Enabled = value;
                if (Awoken && gameObject.activeInHierarchy && Runtime.Loading == 0)
                {
                    Runtime.SendMessage(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }
}
