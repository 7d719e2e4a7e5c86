using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene on a new data folder and drives it with the example's commands.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Console and Engine are static and shared, which is why the assembly turns off parallel
    /// tests. This writer collects everything printed.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string dir = Directory.CreateTempSubdirectory("neon").FullName;
    protected Scene scene;
    protected Game game => scene.game;

    protected GameTest()
    {
        Console.SetOut(log);
        // Set this before Start. Engine.Reset makes PlayerPrefs forget its cache, so the scene
        // then reads and writes only this test's folder.
        Application.persistentDataPath = dir;
        Start();
    }

    protected void Start()
    {
        Engine.Reset();
        scene = new Scene();
    }

    // Runs the commands and returns what they printed, which must hold no exception.
    protected string Do(params string[] commands)
    {
        // Only the output of this call is checked, not that of earlier steps.
        var from = log.ToString().Length;
        foreach (var c in commands) scene.Do(c);
        var printed = log.ToString().Substring(from);
        // Engine.Catch logs exceptions as "Exception: ..." instead of throwing them.
        Assert.DoesNotContain("Exception", printed);
        return printed;
    }

    protected T Get<T>(string path) => scene.Find(path).GetComponent<T>();
    protected RectTransform At(string path) => (RectTransform)scene.Find(path).transform;

    protected bool Shown(string path)
    {
        // A path that Find rejects counts as not shown.
        try { return scene.Find(path).activeInHierarchy; } catch (ArgumentException) { return false; }
    }

    // A picture of ShareArea (1000x1200).
    protected static void AssertShareAreaPng(string path)
    {
        var picture = new Texture2D(1, 1);
        picture.LoadImage(File.ReadAllBytes(path));
        Assert.Equal((1000, 1200), (picture.width, picture.height));
    }

    public void Dispose()
    {
        // Reset runs while output is still captured, so OnDisable and OnDestroy prints stay out of
        // the real console.
        Engine.Reset();
        Console.SetOut(console);
        Directory.Delete(dir, true);
    }
}
