// Stand-in for the Unity player loop. Host is not Unity's API: it is the one door through which
// the host program (example/, tests/) registers scenes, runs frames and plays the touch screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> destroyQueue = new List<GameObject>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int frame;

        /// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
        public static bool quit;

        /// <summary>The fingers on the screen, for Input.touchCount and Input.GetTouch.</summary>
        public static List<Touch> touches = new List<Touch>();

        public static void registerScene(string name, Action build) => scenes[name] = build;

        /// <summary>One frame: Start where due, Update, the coroutines, then the frame's Destroy calls.</summary>
        public static void runFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started).ToList())
            {
                b.started = true;
                if (b.call("Start") is System.Collections.IEnumerator routine)
                {
                    b.StartCoroutine(routine);
                }
            }
            foreach (var b in behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy))
            {
                b.call("Update");
            }
            foreach (var b in behaviours)
            {
                foreach (var c in b.coroutines.ToList())
                {
                    // A routine started in this frame has run to its first yield already.
                    if (b.coroutines.Contains(c) && c.startFrame != frame && !c.step())
                    {
                        b.coroutines.Remove(c);
                    }
                }
            }
            foreach (var go in destroyQueue.ToList())
            {
                Object.DestroyImmediate(go);
            }
            destroyQueue.Clear();
        }

        /// <summary>Destroys every object, so that a test can build its scenes afresh.</summary>
        public static void reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent is null).ToList())
            {
                Object.DestroyImmediate(go);
            }
            quit = false;
            touches.Clear();
        }
    }
}
