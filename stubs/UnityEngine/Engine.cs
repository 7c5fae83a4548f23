// Stand-in for the rest of the Unity engine that src/ calls: time, the application, touch input,
// scene loading, async operations, audio, cameras, asset bundles and the editor attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        /// <summary>A setting here, so that each run or test can use a folder of its own.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
        public static void Quit() => Host.quit = true;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static int touchCount => Host.touches.Count;
        public static Touch GetTouch(int index) => Host.touches[index];
    }

    public class AsyncOperation
    {
        internal Func<bool> done = () => true;
        public bool isDone => done();
        public float progress => isDone ? 1 : 0;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        float playingUntil;
        public bool isPlaying => Time.time < playingUntil;
        public void Stop() => playingUntil = 0;
        public void PlayOneShot(AudioClip clip) => playingUntil = Math.Max(playingUntil, Time.time + clip.length);
    }

    public class Camera : Component
    {
        public float fieldOfView { get; set; } = 60;
    }

    public class Sprite : Object { }

    public class AssetBundle : Object
    {
        string[] assetNames;

        /// <summary>The stand-in's bundle is a text file of asset names, one a line.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
            new AssetBundleCreateRequest { assetBundle = new AssetBundle { assetNames = File.ReadAllLines(path) } };

        public string[] GetAllAssetNames() => assetNames;

        /// <summary>A blank placeholder object of that name.</summary>
        public T LoadAsset<T>(string name) where T : Object => (T)(Object)new GameObject(name);

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public class HideInInspector : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Builds the scene that the host registered under that name.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.scenes[sceneName]();
            return new AsyncOperation();
        }
    }
}
