// Stand-in for the Unity engine's Camera, Debug, Input, Time and Application; not Unity's code.
// Nothing renders: a camera only stores its stereo settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum StereoTargetEyeMask
    {
        None,
        Left,
        Right,
        Both
    }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Left,
            Right,
            Mono
        }

        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public bool stereoEnabled => stereoTargetEye != StereoTargetEyeMask.None;
        public MonoOrStereoscopicEye stereoActiveEye { get; } = MonoOrStereoscopicEye.Mono;
        public float stereoConvergence { get; set; } = 10f;
        public float stereoSeparation { get; set; } = 0.022f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class Gyroscope
    {
    }

    public static class Input
    {
        public static string compositionString => "";
        public static Gyroscope gyro { get; } = new Gyroscope();
    }

    public static class Time
    {
        // The length of the current frame; the host sets it.
        public static float unscaledDeltaTime { get; set; } = 1f / 90f;
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }
}
