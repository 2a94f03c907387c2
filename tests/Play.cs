using System;
using System.IO;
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

    public static GUIManager Gui => GUIManager.GetInstance();
}
