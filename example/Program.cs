// The engine's part: starts the scene and runs it from typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    static Vector3 pointer;
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main()
    {
        Scene.Build();
        // The scene runs for a moment before the first command, as it would while the player looks at it.
        Exec("wait 0.5");
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // As Unity's console logs a script's exception and the game runs on, a command that
            // fails prints one line and the next is read.
            try { Exec(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.GetBaseException().Message); }
        }
    }

    /// <summary>
    /// wait S | down X Y | move X Y | up | key Escape | click NAME [ARG] | call OBJECT METHOD [ARG...] |
    /// set OBJECT FIELD VALUE | screen. X and Y are world units from the centre of the view.
    /// </summary>
    public static void Exec(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "wait":
                for (int i = (int)Math.Round(float.Parse(w[1], Invariant) / Engine.deltaTime); i > 0 && !Engine.quit; i--) Engine.Frame();
                break;
            case "down":
            case "move":
                // A finger that comes down again lifts first.
                if (w[0] == "down") Engine.Pointer(pointer, false);
                float unit = Screen.height / 2f / Camera.main.orthographicSize;
                pointer = new Vector3(Screen.width / 2f + float.Parse(w[1], Invariant) * unit, Screen.height / 2f + float.Parse(w[2], Invariant) * unit, 0);
                Engine.Pointer(pointer, true);
                Engine.Frame();
                break;
            case "up":
                Engine.Pointer(pointer, false);
                Engine.Frame();
                break;
            case "key":
                Engine.Key(Enum.Parse<KeyCode>(w[1]));
                Engine.Frame();
                break;
            case "click":
                Click(w[1], w.Skip(2).ToArray());
                break;
            case "call":
                Invoke(Script(w[1], c => Method(c, w[2], w.Length - 3) != null), w[2], w.Skip(3).ToArray());
                break;
            case "set":
                Component owner = Script(w[1], c => c.GetType().GetField(w[2]) != null);
                FieldInfo field = owner?.GetType().GetField(w[2]);
                if (field == null) Console.WriteLine("no field " + w[2] + " on " + w[1]);
                else field.SetValue(owner, Convert.ChangeType(w[3], field.FieldType, Invariant));
                break;
            case "screen":
                PrintScreen();
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    static GameObject Find(string name) =>
        Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(g => g.name == name);

    /// <summary>The first of the object's game scripts (classes in src/) that matches.</summary>
    static Component Script(string name, Func<Component, bool> match) =>
        Find(name)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Assembly == typeof(Core).Assembly && match(c));

    static MethodInfo Method(object target, string name, int args) =>
        target.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);

    static void Invoke(object target, string name, string[] args)
    {
        MethodInfo m = target == null ? null : Method(target, name, args.Length);
        if (m == null) { Console.WriteLine("no method " + name); return; }
        m.Invoke(target, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, Invariant)).ToArray());
    }

    /// <summary>Pointer down and up on the active button, then the handler that it is named after.</summary>
    static void Click(string name, string[] args)
    {
        GameObject button = Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        if (button == null || !Scene.handlers.ContainsKey(name)) { Console.WriteLine("no button " + name + " on screen"); return; }
        button.GetComponent<IPointerDownHandler>()?.OnPointerDown(new PointerEventData());
        button.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData());
        Invoke(Scene.handlers[name], name, args);
    }

    static string Name(Sprite s) => s == null ? "none" : s.name != string.Empty ? s.name : s.texture.width + "x" + s.texture.height;

    /// <summary>Each active object's text, image, sprite or particle system, and the camera's height.</summary>
    static void PrintScreen()
    {
        Console.WriteLine("camera: " + Camera.main.transform.position.y.ToString("0.##", Invariant));
        foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            Image image = go.GetComponent<Image>();
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (text) Console.WriteLine(go.name + ": \"" + text.text + "\"");
            if (image && image.enabled) Console.WriteLine(go.name + ": image " + Name(image.sprite) + " fill " + image.fillAmount.ToString("0.##", Invariant));
            if (sprite) Console.WriteLine(go.name + ": sprite " + Name(sprite.sprite) + " " + sprite.color + " at " + sprite.transform.position + " scale " + go.transform.localScale.x.ToString("0.##", Invariant));
            if (particles) Console.WriteLine(go.name + ": particles lifetime " + particles.startLifetime.ToString("0.##", Invariant) + " at " + go.transform.position);
        }
    }
}
