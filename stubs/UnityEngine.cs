// Stand-in for the Unity engine, which is not rebuilt: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public class GameObject
{
    internal readonly List<Component> components = new List<Component>();
    public string name;
    public GameObject(string name) { this.name = name; }
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }
    // Calls the method, private too, on each component, as the engine sends Start.
    public void SendMessage(string methodName)
    {
        foreach (var component in components)
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }
}

public class Component
{
    public GameObject gameObject { get; internal set; }
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
    // Runs the routine to its end; a null yield waits a moment, as for the next frame.
    public void StartCoroutine(IEnumerator routine)
    {
        while (routine.MoveNext())
            if (routine.Current == null) Thread.Sleep(10);
    }
}

public class Texture { public int width, height; }

public enum TextureFormat { RGB24 }

public class Texture2D : Texture
{
    byte[] pixels;
    public Texture2D(int width, int height, TextureFormat format, bool mipChain) => (this.width, this.height, pixels) = (width, height, new byte[width * height * 4]);
    public byte[] EncodeToPNG()
    {
        var stream = new MemoryStream();
        new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
        return stream.ToArray();
    }
    public bool LoadImage(byte[] data)
    {
        try
        {
            var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            (width, height, pixels) = (image.Width, image.Height, image.Data);
            return true;
        }
        catch (Exception) { return false; }
    }
}

public class WWW
{
    static readonly HttpClient client = new HttpClient();
    public byte[] bytes = new byte[0];
    // Downloads at once; bytes stay empty when that fails.
    public WWW(string url)
    {
        try
        {
            var uri = new Uri(url);
            bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).Result;
        }
        catch (Exception) { }
    }
}

public static class Application
{
    static string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Directory.GetCurrentDirectory();
    // The engine makes this folder before the game runs.
    public static string persistentDataPath { get => Directory.CreateDirectory(path).FullName; set => path = value; }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

// Each pref is a file under persistentDataPath, so prefs outlive the process.
public static class PlayerPrefs
{
    static string PathOf(string key) => Path.Combine(Application.persistentDataPath, key + ".pref");
    public static string GetString(string key, string defaultValue = "") => File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : defaultValue;
    public static void SetString(string key, string value) => File.WriteAllText(PathOf(key), value);
    public static float GetFloat(string key) => float.Parse(GetString(key, "0"), CultureInfo.InvariantCulture);
    public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
}
