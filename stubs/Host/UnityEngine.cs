// Stand-in for UnityEngine (the game engine, not served): a MonoBehaviour whose Awake runs when it is
// added and whose OnDestroy runs when it is destroyed, as Unity runs them.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Runs OnDestroy at once; Unity defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => obj.RunMessage("OnDestroy");

        // Unity calls a component's messages by name, whatever their access.
        internal void RunMessage(string name) =>
            GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Object
    {
    }
}
