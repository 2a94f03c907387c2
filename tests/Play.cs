using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, and runs its typed commands.</summary>
public static class Play
{
    public static StringWriter Out;
    public static string Prefs;

    /// <summary>
    /// A new start of the app: the game's and the plug-in's statics fresh, as in a new process, the
    /// scene built, <paramref name="before"/> run, then half a second of frames.
    /// </summary>
    public static void Start(string prefs = null, Action before = null, int seed = 1)
    {
        foreach (Assembly assembly in new[] { typeof(Core).Assembly, typeof(AndroidInAppPurchaseManager).Assembly })
            foreach (Type type in assembly.GetTypes())
                if (!type.ContainsGenericParameters)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Prefs);
        UnityEngine.Random.InitState(seed);
        Out = new StringWriter();
        Console.SetOut(Out);
        Scene.Build();
        before?.Invoke();
        Run("wait 0.5");
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Exec(command);
    }

    /// <summary>The lines printed since the last call.</summary>
    public static string Printed()
    {
        string text = Out.ToString();
        Out.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>A save file that holds the given `key<TAB>value` lines.</summary>
    public static string PrefsWith(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>Presses the piece where the start puts it, at (0,-1).</summary>
    public static void Press() => Run("down 0 -1");

    /// <summary>Presses the piece and jerks it up into the start block's wall: game over, no continue.</summary>
    public static void CrashInStartBlock()
    {
        Press();
        Run("move 2 0", "wait 1", "up");
    }

    /// <summary>
    /// Drags the pressed piece to a world point in steps of half a unit, first up or down in the
    /// middle of the track, then sideways, one frame a step.
    /// </summary>
    public static void DragTo(float x, float y)
    {
        Vector3 p = Generator.GetInstance().GetUser().GetPosUser();
        int n = (int)Math.Ceiling(Math.Abs(y - p.y) / 0.5f);
        for (int i = 1; i <= n; i++) Finger(p.x, p.y + (y - p.y) * i / n);
        n = (int)Math.Ceiling(Math.Abs(x - p.x) / 0.5f);
        for (int i = 1; i <= n; i++) Finger(p.x + (x - p.x) * i / n, y);
    }

    static void Finger(float x, float y) =>
        Run(FormattableString.Invariant($"move {x} {y - Camera.main.transform.position.y}"));

    public static T Find<T>(string name) where T : class =>
        Engine.Objects.First(g => g.name == name && g.activeInHierarchy).GetComponent<T>();

    public static GUIManager Gui => GUIManager.GetInstance();
}
