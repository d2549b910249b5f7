// Stand-in for the FMOD audio engine (FMODUnity, FMOD.Studio): prints and keeps what it is asked
// to play, start, stop, release and mute; no sound is made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute
    {
    }

    public sealed class StudioListener : MonoBehaviour
    {
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// Every request, as "play event:/…", "start …", "stop … ALLOWFADEOUT", "mute True".
        /// </summary>
        public static readonly List<string> calls = new List<string>();

        public static void PlayOneShot(string eventPath, Vector3 position) => Record("play " + eventPath);

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            Record("create " + path);
            return new FMOD.Studio.EventInstance(path);
        }

        public static void MuteAllEvents(bool muted) => Record("mute " + muted);

        internal static void Record(string call)
        {
            Host.Print("[fmod] " + call);
            calls.Add(call);
        }
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT
    }

    public struct EventInstance
    {
        private readonly string _path;

        internal EventInstance(string path) => _path = path;

        public void start() => FMODUnity.RuntimeManager.Record("start " + _path);
        public void stop(STOP_MODE mode) => FMODUnity.RuntimeManager.Record("stop " + _path + " " + mode);
        public void release() => FMODUnity.RuntimeManager.Record("release " + _path);
    }
}
