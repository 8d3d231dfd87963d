// Stand-in for the Unity engine: time, input, the console, application settings, Resources, JsonUtility and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Runtime.Time; } }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Only these keys exist, numbered from 0, so their values differ from Unity's (Space is 32
    /// there).
    /// </summary>
    public enum KeyCode
    {
        Space,
        Escape,
        A,
        F,
        I,
        N,
        P,
        R,
        S,
        V,
        Alpha3
    }

    /// <summary>
    /// Keys and mouse buttons as the host set them for this frame; "Down" and "Up" last one frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<object> Held = new HashSet<object>();
        internal static readonly HashSet<object> Down = new HashSet<object>();
        internal static readonly HashSet<object> Up = new HashSet<object>();

        public static bool GetKey(KeyCode inKey) { return Held.Contains(inKey); }
        public static bool GetKeyDown(KeyCode inKey) { return Down.Contains(inKey); }
        public static bool GetKeyUp(KeyCode inKey) { return Up.Contains(inKey); }
        public static bool GetMouseButton(int inButton) { return Held.Contains(inButton); }
        public static bool GetMouseButtonDown(int inButton) { return Down.Contains(inButton); }
        public static bool GetMouseButtonUp(int inButton) { return Up.Contains(inButton); }
    }

    public static class Debug
    {
        public static void Log(object inMessage) { Console.WriteLine(inMessage); }
        public static void LogWarning(object inMessage) { Console.WriteLine("Warning: " + inMessage); }
        public static void LogError(object inMessage) { Console.WriteLine("Error: " + inMessage); }
        public static void LogException(Exception inException) { Console.WriteLine("Exception: " + inException); }
        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 inStart, Vector3 inEnd, Color inColor) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Russian,
        Spanish,
        Unknown
    }

    public static class Application
    {
        /// <summary>
        /// The host runs the scripts as a player does, not as the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>
        /// A setting: the folder named by Host.PersistentDataPath (from GAME_DATA_PATH by default).
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath;
            }
        }

        /// <summary>
        /// From the current UI culture.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                // Only these eight language codes map to a value; any other language, such as
                // Portuguese, gives Unknown, whereas Unity would report that language.
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "es": return SystemLanguage.Spanish;
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "ko": return SystemLanguage.Korean;
                    case "ja": return SystemLanguage.Japanese;
                    case "de": return SystemLanguage.German;
                    case "ru": return SystemLanguage.Russian;
                    case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Ends the host's loop.
        /// </summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A prefab the host registered, or a text file from Resources/ beside the program.
        /// </summary>
        public static Object Load(string inPath)
        {
            if (Runtime.Prefabs.TryGetValue(inPath, out Object prefab))
            {
                return prefab;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", inPath + ".txt");
            return File.Exists(file) ? new TextAsset { name = inPath, text = File.ReadAllText(file) } : null;
        }

        public static T Load<T>(string inPath) where T : Object
        {
            Object found = Load(inPath);
            if (found is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            return found as T;
        }
    }

    /// <summary>
    /// Hands on to Newtonsoft.Json with Unity's rules: public and [SerializeField] fields, no properties,
    /// enums as numbers, objects made without a constructor that needs arguments.
    /// </summary>
    public static class JsonUtility
    {
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type inType)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                for (Type t = inType; t != null && t != typeof(object); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Runtime.IsSerialized));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo inMember, MemberSerialization inMemberSerialization)
            {
                JsonProperty property = base.CreateProperty(inMember, inMemberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type inType)
            {
                JsonObjectContract contract = base.CreateObjectContract(inType);
                if (inType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.OverrideCreator = null;
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(inType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }
        }

        private static readonly JsonSerializerSettings _Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static string ToJson(object inObject)
        {
            return JsonConvert.SerializeObject(inObject, _Settings);
        }

        public static T FromJson<T>(string inJson)
        {
            return JsonConvert.DeserializeObject<T>(inJson, _Settings);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped, whereas Unity shows it above the field in the Inspector.
        /// </summary>
        public HeaderAttribute(string inHeader)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is ignored, whereas Unity lists the script under that path in the
        /// Component menu.
        /// </summary>
        public AddComponentMenu(string inMenuName)
        {
        }
    }
}

namespace UnityEngine.VR
{
    public enum VRNode
    {
        Head
    }

    public static class InputTracking
    {
        /// <summary>
        /// Every node gives the host's head rotation, and this enum holds only Head, whereas
        /// Unity's VRNode also has eyes and hands.
        /// </summary>
        public static Quaternion GetLocalRotation(VRNode inNode)
        {
            return Host.HeadRotation;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Placeholder: the scripts import this namespace but use nothing from it.
    /// </summary>
    public static class Placeholder
    {
    }
}

namespace UnityEngine.Events
{
    /// <summary>
    /// Placeholder: the scripts import this namespace but use nothing from it.
    /// </summary>
    public static class Placeholder
    {
    }
}
