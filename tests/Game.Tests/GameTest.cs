using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a reset engine, the game's singletons cleared and a fresh save folder;
    /// and the few steps a scene file and a player take.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected const float FrameTime = 0.05f;

        protected GameTest()
        {
            Host.Reset();
            foreach (Type type in new[] { typeof(GameInstance), typeof(PersistentData), typeof(Inventory), typeof(LocalizationManager), typeof(ChangeFont) })
            {
                ClearInstance(type);
            }
            typeof(ScreenFadeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Drops a game singleton, so its next use makes a new one.
        /// </summary>
        protected static void ClearInstance(Type inType)
        {
            inType.GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(Host.PersistentDataPath))
            {
                Directory.Delete(Host.PersistentDataPath, true);
            }
        }

        protected static GameObject Make(string inName, Vector3 inPosition = default(Vector3), Transform inParent = null)
        {
            GameObject go = new GameObject(inName);
            go.transform.parent = inParent;
            go.transform.position = inPosition;
            return go;
        }

        /// <summary>
        /// A component with its serialized fields set, as a scene file gives them.
        /// </summary>
        protected static T Add<T>(GameObject inObject, params (string Field, object Value)[] inFields) where T : Component
        {
            T component = inObject.AddComponent<T>();
            foreach ((string field, object value) in inFields)
            {
                Host.SetField(component, field, value);
            }
            return component;
        }

        protected static AudioClip Clip(string inName, float inLength = 1f)
        {
            return Host.Asset<AudioClip>(inName, inLength);
        }

        protected static AudioSource Source(string inName, AudioClip inClip = null)
        {
            AudioSource source = Make(inName).AddComponent<AudioSource>();
            source.clip = inClip;
            return source;
        }

        protected static Animation AnimationWith(GameObject inObject, params string[] inClips)
        {
            Animation animation = inObject.AddComponent<Animation>();
            foreach (string clip in inClips)
            {
                animation.AddClip(Host.Asset<AnimationClip>(clip, 1f), clip);
            }
            animation.clip = Host.Asset<AnimationClip>(inClips[0], 1f);
            return animation;
        }

        /// <summary>
        /// Registers the scene and loads it at once, as the engine opens a scene.
        /// </summary>
        protected static void Load(string inSceneName, Action inBuilder)
        {
            Host.RegisterScene(inSceneName, inBuilder);
            SceneManager.LoadScene(inSceneName);
        }

        protected static void Run(float inSeconds)
        {
            for (float t = 0; t < inSeconds - 1e-4f; t += FrameTime)
            {
                Host.Frame(FrameTime);
            }
        }

        protected static void RunUntil(Func<bool> inCondition, float inMaxSeconds = 60f)
        {
            Assert.True(Host.RunUntil(inCondition, FrameTime, inMaxSeconds), "the awaited state never came");
        }

        /// <summary>
        /// Turns the controller from where it is held toward a point and lets a frame pass.
        /// </summary>
        protected static void PointFrom(Vector3 inFrom, Vector3 inTarget)
        {
            Host.PointController(Quaternion.LookRotation(inTarget - inFrom));
            Host.Frame(FrameTime);
        }

        protected static void Click()
        {
            Host.Click(true);
            Host.Frame(FrameTime);
            Host.Click(false);
            Host.Frame(FrameTime);
        }

        /// <summary>
        /// A touch moved across the pad, one frame for each point, then let go.
        /// </summary>
        protected static void Swipe(float inDeltaX, float inDeltaY)
        {
            Host.Touch(new Vector2(0.5f, 0.5f));
            Host.Frame(FrameTime);
            Host.Touch(new Vector2(0.5f + inDeltaX, 0.5f + inDeltaY));
            Host.Frame(FrameTime);
            Host.ReleaseTouch();
            Host.Frame(FrameTime);
        }

        protected static string ActiveScene
        {
            get { return SceneManager.GetActiveScene().name; }
        }
    }
}
