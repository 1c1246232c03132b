// Stand-in for the Unity engine (UnityEngine): maths, time, sound, animation, prefs and the other parts the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics.Vector3;
using Q = System.Numerics.Quaternion;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    internal N n => new(x, y, z);
    internal static Vector3 V(N v) => new(v.X, v.Y, v.Z);
    public float magnitude => n.Length();
    public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
    public static Vector3 operator +(Vector3 a, Vector3 b) => V(a.n + b.n);
    public static Vector3 operator -(Vector3 a, Vector3 b) => V(a.n - b.n);
    public static Vector3 operator *(Vector3 a, float f) => V(a.n * f);
    public static Vector3 operator *(float f, Vector3 a) => V(a.n * f);
}

public struct Quaternion
{
    Q q;
    const float D = MathF.PI / 180;
    public Quaternion(float x, float y, float z, float w) => q = new(x, y, z, w);
    public static Quaternion identity => new(0, 0, 0, 1);
    public static Quaternion Euler(float x, float y, float z) => new() { q = Q.CreateFromYawPitchRoll(y * D, x * D, z * D) };
    internal Quaternion Inverse() => new() { q = Q.Inverse(q) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };
    public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.V(N.Transform(v.n, r.q));

    public Vector3 eulerAngles
    {
        get
        {
            var f = this * new Vector3(0, 0, 1);
            // Gives only the heading about y, with x and z always 0, unlike Unity, which gives all
            // three angles.
            return new Vector3(0, (MathF.Atan2(f.x, f.z) / D + 360) % 360, 0);
        }
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public static Color white => new(1, 1, 1);
    public static Color blue => new(0, 0, 1);
}

public static class Time
{
    public static float timeScale = 1;
    internal static float time, unscaledTime;
    /// <summary>
    /// Fixed at 0.02 s per frame scaled by timeScale, unlike Unity, where it follows each frame's
    /// real length.
    /// </summary>
    public static float deltaTime => 0.02f * timeScale;
}

public static class Random
{
    static System.Random r = new();
    public static float value => (float)r.NextDouble();
    public static int Range(int min, int max) => r.Next(min, max);
    public static float Range(float min, float max) => min + value * (max - min);
}

public static class Debug
{
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

public static class Gizmos
{
    public static Color color;
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public static class Application
{
    public static int targetFrameRate;
    public static string identifier = "Program";
    /// <summary>
    /// Fixed at true, whereas Unity gives true only when running inside its editor.
    /// </summary>
    public static bool isEditor => true;
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

public static class Resources
{
    public static Dictionary<string, Object> prefabs = new();
    /// <summary>
    /// An unknown path throws here, unlike Unity, whose Resources.Load returns null.
    /// </summary>
    public static Object Load(string path) => prefabs[path];
}

public class Camera : Behaviour
{
    /// <summary>
    /// Throws when no active object is tagged MainCamera, unlike Unity, which returns null.
    /// </summary>
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
}

public class Light : Behaviour { }

public class ParticleSystem : Component
{
    public void Play() { }
}

public class AudioSource : Behaviour
{
    public float pitch = 1;
    public bool isPlaying;
    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;
    public void Stop() => isPlaying = false;
}

// Plays its events (a time and a method name each) on its GameObject in unscaled time.
public class Animation : Behaviour
{
    public List<(float time, string method)> events = new();
    float start;
    int next;

    public void Play() => (start, next) = (Time.unscaledTime, 0);

    internal void Step()
    {
        while (next < events.Count && gameObject.activeInHierarchy && Time.unscaledTime - start >= events[next].time)
            gameObject.SendMessage(events[next++].method);
    }
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class HideInInspectorAttribute : Attribute { }

public class YieldInstruction
{
    internal virtual bool keepWaiting => false;
}

public class WaitForSeconds : YieldInstruction
{
    float end;
    public WaitForSeconds(float seconds) => end = Time.time + seconds;
    internal override bool keepWaiting => Time.time < end;
}

public class WaitForSecondsRealtime : YieldInstruction
{
    float end;
    public WaitForSecondsRealtime(float time) => end = Time.unscaledTime + time;
    internal override bool keepWaiting => Time.unscaledTime < end;
}

// Kept in a file of the working folder, read back at the next start.
public static class PlayerPrefs
{
    const string file = "PlayerPrefs.txt";
    static Dictionary<string, int> ints = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();
    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
    public static void Save() => File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
    public static void DeleteAll() => ints.Clear();
}
