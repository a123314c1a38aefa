// Stand-in for the engine's static services: Time, Debug, Application, Screen, Handheld, Input, GUI and JsonUtility (Unity is not on this machine)
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        // Game time at the start of this frame.
        public static float time => (float)Engine.time;
        // 0.02 inside FixedUpdate, 1/30 elsewhere.
        public static float deltaTime => Engine.deltaTime;
    }

    // Writes one line each to StandIn.Engine.Log.
    public static class Debug
    {
        public static void Log(object message) => Engine.Log.WriteLine(message);
        public static void LogError(object message) => Engine.Log.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Engine.Log.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string version => Engine.Version;
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
    }

    public static class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
    }

    public static class Handheld
    {
        public static void Vibrate() => Engine.Log.WriteLine("Handheld.Vibrate");
    }

    // What the host gave for this frame.
    public static class Input
    {
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1
    }

    public static class GUI
    {
        // True when this frame's click falls inside the rect; the click is then used up.
        public static bool Button(Rect position, Texture image)
        {
            if (Engine.click.HasValue && position.Contains(Engine.click.Value))
            {
                Engine.click = null;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Handed on to System.Text.Json, fields only, as the engine's serializer keeps fields.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = Options();

        static JsonSerializerOptions Options()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind == JsonTypeInfoKind.Object)
                {
                    for (int i = info.Properties.Count - 1; i >= 0; i--)
                    {
                        if (info.Properties[i].AttributeProvider is PropertyInfo)
                        {
                            info.Properties.RemoveAt(i);
                        }
                    }
                }
            });
            return new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
        }

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
