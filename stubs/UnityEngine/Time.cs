// Stand-in for the Unity engine, written from this project's callers: time, play mode and the
// edit-mode attribute.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static int frameCount { get; internal set; }

        public static float deltaTime => 1f / 60f;

        public static float fixedDeltaTime => 0.02f;
    }

    public static class Application
    {
        /// <summary>True, as in play mode; a test may set it.</summary>
        public static bool isPlaying { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditModeAttribute : Attribute
    {
    }
}
