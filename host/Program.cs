using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does what the Unity player does for this game. Builds the scene, runs frames of
/// 1/60 s of game time, and takes one command a line from standard input:
///   wait SECONDS                  run the game for that long
///   call TARGET METHOD [ARGS...]  call a public method as a tap on its button would
///   click PATH                    click a Button, flip a Toggle, or tap a view
///   show                          print the screen as text
/// Options: --seed N fixes Random; --scene showcase loads the cube showcase instead of the game.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[i + 1]));
        if (args.Contains("showcase")) GameScene.BuildShowcase();
        else GameScene.Build();
        EngineLoop.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Execute(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
        }
    }

    public static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "wait": EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "call": Call(words[1], words[2], words.Skip(3).ToArray()); break;
            case "click": Click(words[1]); break;
            case "show": Console.Write(Screen.Show()); break;
            default: Console.WriteLine("commands: wait SECONDS | call TARGET METHOD [ARGS] | click PATH | show"); break;
        }
    }

    /// <summary>
    /// The target is a GameObject's name, or a type's name: its active instance, else its
    /// singleton Inst, else the type itself for a static method.
    /// </summary>
    public static object Call(string target, string method, params string[] args)
    {
        var candidates = new List<object>();
        GameObject go = FindObject(target);
        if (go != null) candidates.AddRange(go.GetComponents<Component>());
        Type type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == target || t.FullName == target);
        if (type != null)
        {
            if (typeof(Component).IsAssignableFrom(type))
                candidates.AddRange(Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType));
            PropertyInfo inst = type.GetProperty("Inst", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (inst != null) candidates.Add(inst.GetValue(null));
            candidates.Add(type);
        }
        foreach (object candidate in candidates)
        {
            bool isStatic = candidate is Type;
            Type t = isStatic ? (Type)candidate : candidate.GetType();
            MethodInfo m = t.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                .Where(x => x.Name == method && x.GetParameters().Length >= args.Length)
                .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null) continue;
            object result = m.Invoke(isStatic ? null : candidate, m.GetParameters().Select((p, i) => Argument(p, args, i)).ToArray());
            if (m.ReturnType != typeof(void)) Console.WriteLine(result);
            return result;
        }
        throw new ArgumentException("nothing named " + target + " has a public method " + method);
    }

    static object Argument(ParameterInfo p, string[] args, int i)
    {
        if (i >= args.Length)
            return p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        if (p.ParameterType.IsEnum) return Enum.Parse(p.ParameterType, args[i]);
        return Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture);
    }

    /// <summary>Clicks a Button, flips a Toggle, or taps a view that takes pointer clicks.</summary>
    public static void Click(string path)
    {
        GameObject go = FindObject(path);
        if (go == null) throw new ArgumentException("no active object at " + path);
        var handler = go.GetComponent<IPointerClickHandler>();
        if (handler == null) throw new ArgumentException(path + " takes no clicks");
        handler.OnPointerClick(new PointerEventData());
    }

    /// <summary>
    /// An active object by name or by a path of names ("EndGameUI/PlayButton"); a clone's name
    /// may be given without "(Clone)".
    /// </summary>
    public static GameObject FindObject(string path)
    {
        string[] parts = path.Trim('/').Split('/');
        Func<string, string, bool> same = (name, part) => name == part || name == part + "(Clone)";
        return Object.FindObjectsOfType<Transform>()
            .Where(t =>
            {
                Transform at = t;
                for (int i = parts.Length - 1; i >= 0; i--, at = at.parent)
                    if (at == null || !same(at.name, parts[i])) return false;
                return true;
            })
            .Select(t => t.gameObject).FirstOrDefault();
    }
}
