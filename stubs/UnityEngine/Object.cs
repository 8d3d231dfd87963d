// Stand-in for the Unity engine: Object with Unity's null rule, Instantiate, Destroy and lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _Name = string.Empty;
        internal bool Destroyed;

        public virtual string name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public override string ToString()
        {
            // Unity's ToString adds the type in parentheses after the name, but this stub gives
            // the name alone.
            return name;
        }

        private static bool IsNull(Object inObject)
        {
            return ReferenceEquals(inObject, null) || inObject.Destroyed;
        }

        public static bool operator ==(Object inA, Object inB)
        {
            bool aNull = IsNull(inA);
            bool bNull = IsNull(inB);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(inA, inB);
        }

        public static bool operator !=(Object inA, Object inB)
        {
            return !(inA == inB);
        }

        public static implicit operator bool(Object inObject)
        {
            return !IsNull(inObject);
        }

        public override bool Equals(object inOther)
        {
            return inOther is Object o ? this == o : inOther == null && Destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object inObject)
        {
            if (!ReferenceEquals(inObject, null))
            {
                Runtime.PendingDestroy.Add(inObject);
            }
        }

        public static void DontDestroyOnLoad(Object inObject)
        {
            GameObject go = inObject as GameObject ?? (inObject as Component)?.gameObject;
            go.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public static T Instantiate<T>(T inOriginal) where T : Object
        {
            return (T)Runtime.Clone(inOriginal, null, null);
        }

        public static Object Instantiate(Object inOriginal, Vector3 inPosition, Quaternion inRotation)
        {
            return Runtime.Clone(inOriginal, inPosition, inRotation);
        }
    }

    /// <summary>
    /// The engine's state and its object work: the scene's objects, messages, clones and frame steps.
    /// </summary>
    internal static partial class Runtime
    {
        public static readonly List<GameObject> SceneObjects = new List<GameObject>();
        public static readonly HashSet<Object> PendingDestroy = new HashSet<Object>();
        public static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        public static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        public static readonly List<(MonoBehaviour Owner, string Method, double Due)> Invokes = new List<(MonoBehaviour, string, double)>();
        public static readonly List<AsyncOperation> SceneLoads = new List<AsyncOperation>();
        public static int Loading;
        public static double Time;
        public static int Frame;
        public static string ActiveScene = string.Empty;

        private static readonly Dictionary<(Type, string), MethodInfo> _Messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> LiveObjects()
        {
            return SceneObjects.Where(go => !go.Destroyed).ToList();
        }

        public static void SendMessage(Component inTarget, string inMethod)
        {
            Type type = inTarget.GetType();
            if (!_Messages.TryGetValue((type, inMethod), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(inMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _Messages[(type, inMethod)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(inTarget, null);
                // Here any message whose method returns an IEnumerator runs as a coroutine, Awake
                // and OnEnable included. Unity lets Start run as a coroutine but not Awake.
                if (result is IEnumerator routine && inTarget is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable for the behaviours of objects that are active, as an activation does.
        /// </summary>
        public static void Wake(IEnumerable<GameObject> inObjects)
        {
            foreach (GameObject go in inObjects.ToList())
            {
                foreach (Behaviour behaviour in go.Components.OfType<Behaviour>().ToList())
                {
                    if (!go.activeInHierarchy || go.Destroyed)
                    {
                        break;
                    }
                    WakeBehaviour(behaviour);
                }
            }
        }

        public static void WakeBehaviour(Behaviour inBehaviour)
        {
            if (!inBehaviour.Awoken)
            {
                inBehaviour.Awoken = true;
                SendMessage(inBehaviour, "Awake");
            }
            if (inBehaviour.enabled && !inBehaviour.Destroyed && inBehaviour.gameObject.activeInHierarchy)
            {
                SendMessage(inBehaviour, "OnEnable");
            }
        }

        public static Object Clone(Object inOriginal, Vector3? inPosition, Quaternion? inRotation)
        {
            // Only a GameObject or a Component can be cloned here, because any other Object fails
            // this cast. Unity's Instantiate also copies assets such as a Material.
            GameObject source = inOriginal as GameObject ?? ((Component)inOriginal).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<GameObject> created = new List<GameObject>();
            Loading++;
            GameObject copy = CloneHierarchy(source, null, map, created);
            Loading--;
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            if (inPosition.HasValue)
            {
                copy.transform.position = inPosition.Value;
                copy.transform.rotation = inRotation.Value;
            }
            if (Loading == 0)
            {
                Wake(created);
            }
            return (Object)map[inOriginal];
        }

        private static GameObject CloneHierarchy(GameObject inSource, Transform inParent, Dictionary<object, object> inMap, List<GameObject> inCreated)
        {
            GameObject copy = new GameObject(inSource.name);
            inCreated.Add(copy);
            inMap[inSource] = copy;
            copy.SetActiveSilently(inSource.activeSelf);
            copy.layer = inSource.layer;
            copy.tag = inSource.tag;
            Transform from = inSource.transform;
            copy.transform.SetParentLocal(inParent);
            copy.transform.localPosition = from.localPosition;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            inMap[from] = copy.transform;
            foreach (Component component in inSource.Components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component clone = copy.AddComponent(component.GetType());
                if (component is Behaviour b)
                {
                    ((Behaviour)clone).SetEnabledSilently(b.enabled);
                }
                inMap[component] = clone;
            }
            foreach (Transform child in from.Children.ToList())
            {
                CloneHierarchy(child.gameObject, copy.transform, inMap, inCreated);
            }
            return copy;
        }

        /// <summary>
        /// A script's serialized fields, or all of a stand-in component's own fields but those marked
        /// NonSerialized, copied with references into the original hierarchy pointed at the copies.
        /// </summary>
        private static void CopyFields(object inFrom, object inTo, Dictionary<object, object> inMap)
        {
            for (Type t = inFrom.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType ? !field.IsNotSerialized : IsSerialized(field))
                    {
                        field.SetValue(inTo, Remap(field.GetValue(inFrom), inMap));
                    }
                }
            }
        }

        public static bool IsSerialized(FieldInfo inField)
        {
            if (inField.IsStatic || inField.IsInitOnly || inField.IsNotSerialized || typeof(Delegate).IsAssignableFrom(inField.FieldType))
            {
                return false;
            }
            return inField.IsPublic || inField.GetCustomAttribute<SerializeField>() != null;
        }

        private static object Remap(object inValue, Dictionary<object, object> inMap)
        {
            if (inValue == null || inValue is string || inValue.GetType().IsPrimitive || inValue.GetType().IsEnum)
            {
                return inValue;
            }
            if (inMap.TryGetValue(inValue, out object mapped))
            {
                return mapped;
            }
            if (inValue is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), inMap), i);
                }
                return copy;
            }
            if (inValue is IList list && inValue.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(inValue.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, inMap));
                }
                return copy;
            }
            if (!(inValue is Object) && inValue.GetType().IsClass && inValue.GetType().IsSerializable)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inValue, null);
                // Every field of a serializable class is copied here, private ones included. Unity
                // copies only the fields it serializes, so a private field without SerializeField
                // is not carried into a Unity clone.
                foreach (FieldInfo field in inValue.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    field.SetValue(copy, Remap(field.GetValue(inValue), inMap));
                }
                return copy;
            }
            return inValue;
        }

        /// <summary>
        /// Ends the frame: the objects given to Destroy go, with OnDisable and OnDestroy.
        /// </summary>
        public static void FlushDestroyed()
        {
            while (PendingDestroy.Count > 0)
            {
                List<Object> batch = PendingDestroy.ToList();
                PendingDestroy.Clear();
                foreach (Object item in batch)
                {
                    DestroyNow(item);
                }
            }
        }

        public static void DestroyNow(Object inObject)
        {
            if (inObject.Destroyed)
            {
                return;
            }
            if (inObject is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                bool wasActive = go.activeInHierarchy;
                foreach (Component component in go.Components.ToList())
                {
                    DestroyComponent(component, wasActive);
                }
                go.Destroyed = true;
                go.transform.SetParentLocal(null);
                SceneObjects.Remove(go);
            }
            else if (inObject is Component component)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.Components.Remove(component);
            }
            else
            {
                inObject.Destroyed = true;
            }
        }

        private static void DestroyComponent(Component inComponent, bool inWasActive)
        {
            if (inComponent is Behaviour behaviour && behaviour.Awoken)
            {
                if (inWasActive && behaviour.enabled)
                {
                    SendMessage(behaviour, "OnDisable");
                }
                SendMessage(behaviour, "OnDestroy");
            }
            inComponent.Destroyed = true;
        }
    }
}
