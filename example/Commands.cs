using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's acts, one typed line each:
/// click OBJECT METHOD [ARG], press X Y, move X Y, release, key NAME, wait SECONDS, show.
/// </summary>
public static class Commands
{
    public static void Execute(string line, TextWriter output)
    {
        List<string> words = Split(line);
        if (words.Count == 0)
            return;
        try
        {
            switch (words[0])
            {
                case "click":
                    Click(words[1], words[2], words.Count > 3 ? words[3] : null, output);
                    Host.Frame();
                    break;
                case "press":
                    Host.Press(Number(words[1]), Number(words[2]));
                    Host.Frame();
                    break;
                case "move":
                    Host.Move(Number(words[1]), Number(words[2]));
                    Host.Frame();
                    break;
                case "release":
                    Host.Release();
                    Host.Frame();
                    break;
                case "key":
                    Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Host.Frame();
                    break;
                case "wait":
                    Host.Run(Number(words[1]));
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (ArgumentOutOfRangeException)
        {
            output.WriteLine("missing argument: " + line);
        }
        catch (Exception e)
        {
            // A script's exception is logged and the game goes on, as in the engine.
            e = e is TargetInvocationException ? e.InnerException : e;
            output.WriteLine(e.GetType().Name + ": " + e.Message);
        }
    }

    /// <summary>
    /// As a button's OnClick: the public method on a component of the object (or the object's own,
    /// SetActive), with its argument converted to the parameter's type.
    /// </summary>
    static void Click(string name, string method, string arg, TextWriter output)
    {
        GameObject go = Find(name, method == "SetActive");
        if (go == null)
        {
            output.WriteLine("no active object named " + name);
            return;
        }
        int count = arg == null ? 0 : 1;
        foreach (Type type in Targets())
        {
            object target = go;
            if (type != typeof(GameObject))
            {
                Component component = go.GetComponent(type);
                if (component == null)
                    continue;
                target = component;
            }
            foreach (MethodInfo info in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.Name != method || info.GetParameters().Length != count)
                    continue;
                object[] args = count == 0 ? new object[0]
                    : new[] { Convert.ChangeType(arg, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                info.Invoke(target, args);
                return;
            }
        }
        output.WriteLine("no method " + method + (count == 0 ? "()" : "(ARG)") + " on " + name);
    }

    // The game's own components first, then the engine's, then GameObject.
    static IEnumerable<Type> Targets()
    {
        foreach (Assembly assembly in new[] { typeof(LevelManager).Assembly, typeof(GameObject).Assembly })
            foreach (Type type in assembly.GetExportedTypes())
                if (typeof(Component).IsAssignableFrom(type))
                    yield return type;
        yield return typeof(GameObject);
    }

    // An active object by name; for SetActive also a closed one right under an active object.
    static GameObject Find(string name, bool closedToo)
    {
        foreach (GameObject go in Host.ActiveObjects())
            if (go.name == name)
                return go;
        if (closedToo)
            foreach (GameObject go in Host.ActiveObjects())
                foreach (Transform child in go.transform)
                    if (child.name == name)
                        return child.gameObject;
        return null;
    }

    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Host.Scene);
        foreach (GameObject go in Host.ActiveObjects())
        {
            Text text = go.GetComponent<Text>();
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            string shown = text != null ? text.text : tmp != null ? tmp.text : null;
            if (!string.IsNullOrEmpty(shown))
                output.WriteLine(go.name + ": " + shown);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // Words split at spaces; "double quotes" keep a name with spaces together.
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        string[] parts = line.Trim().Split('"');
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 1)
                words.Add(parts[i]);
            else
                words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
        }
        return words;
    }
}
