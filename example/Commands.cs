/*
 * Parses one typed line into words and runs the matching player act against the live scene through
 * Host, writing any result or error to the given writer. Execute splits the line and dispatches on
 * the first word. For click, slide, press, move, release and key it then advances one Host.Frame;
 * wait hands its seconds to Host.Run, and show only prints. Buttons and sliders are found by
 * object name among Host.ActiveObjects, so only objects active at that moment can be reached. Bad
 * or missing arguments are reported as text rather than ending the loop that calls Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's acts, one typed line each:
/// click BUTTON, slide SLIDER VALUE, press X Y, move X Y, release, key NAME, wait SECONDS, show.
/// </summary>
public static class Commands
{
    public static void Execute(string line, TextWriter output)
    {
        List<string> words = Split(line);
        // A blank or space-only line yields no words and is ignored without output.
        if (words.Count == 0)
            return;
        try
        {
            switch (words[0])
            {
                case "click":
                    Click(words[1], output);
                    Host.Frame();
                    break;
                case "slide":
                    Slide(words[1], Number(words[2]), output);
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
                    // Key names match KeyCode members ignoring case, so "escape" and "Escape" both
                    // work. An unknown name throws ArgumentException, which the general catch
                    // reports.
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
            // Indexing past the end of the word list throws this exception, so "slide Volume"
            // without a value lands here and the whole line is echoed.
            output.WriteLine("missing argument: " + line);
        }
        catch (Exception e)
        {
            // A script's exception is logged and the game goes on, as in the engine.
            output.WriteLine(e.GetType().Name + ": " + e.Message);
        }
    }

    // A press on a shown button runs its OnClick list, only while it is interactable.
    static void Click(string name, TextWriter output)
    {
        Button button = Shown<Button>(name);
        if (button == null)
            output.WriteLine("no button named " + name + " on the screen");
        else if (!button.interactable)
            output.WriteLine(name + " can't be pressed now");
        else
            button.onClick.Invoke();
    }

    static void Slide(string name, float value, TextWriter output)
    {
        Slider slider = Shown<Slider>(name);
        if (slider == null)
            output.WriteLine("no slider named " + name + " on the screen");
        else
            slider.value = value;
    }

    // The component on an active object of that name.
    static T Shown<T>(string name) where T : Component
    {
        // Returns the first match in Host.ActiveObjects order. An object with the right name but
        // no T is skipped, so a same-named label does not hide a button.
        foreach (GameObject go in Host.ActiveObjects())
            if (go.name == name && go.GetComponent<T>() != null)
                return go.GetComponent<T>();
        return null;
    }

    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Host.Scene);
        foreach (GameObject go in Host.ActiveObjects())
        {
            Text text = go.GetComponent<Text>();
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            // Text wins when an object has both kinds of label. Objects with empty or no text
            // print nothing here.
            string shown = text != null ? text.text : tmp != null ? tmp.text : null;
            if (!string.IsNullOrEmpty(shown))
                output.WriteLine(go.name + ": " + shown);
            Button button = go.GetComponent<Button>();
            // A button is listed after its own text, so a labelled button prints two lines.
            if (button != null)
                output.WriteLine("button " + go.name + (button.interactable ? "" : " (greyed out)"));
        }
    }

    static float Number(string word)
    {
        // InvariantCulture keeps '.' as the decimal point on any locale, so "0.5" always reads as
        // one half. A comma or a word throws FormatException, which Execute reports.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // Words split at spaces; "double quotes" keep a name with spaces together.
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        // Splitting at quotes leaves quoted text at odd indexes. Example: click "Play Button"
        // gives the parts "click ", "Play Button" and "", which become the words click and Play
        // Button.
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
