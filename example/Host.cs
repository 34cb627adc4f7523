/*
 * The host's part that a person drives: typed commands, one a line, for waiting, touches, button
 * taps (a public method of a script on a named object, as a button's On Click calls it), taps on
 * 3D objects, sending the app to the background, and a one-line state of the game.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Turns each typed line into engine calls and writes an echo and any result or error to the writer
/// it was given. Apart from that writer it keeps no state, so commands are independent of one
/// another.
/// </summary>
public class Host
{
    /// <summary>
    /// Receives every echo, error and state line. Program passes Console.Out.
    /// </summary>
    readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Carries out one command; false when the command is quit.</summary>
    public bool Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps,
        // so "  press  A  B " gives three words. A blank or whitespace-only line gives none and
        // returns true with no echo and no Flush.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // The echo comes before any output of the command, so a transcript shows each command
        // above its result.
        output.WriteLine("> " + line.Trim());
        switch (words[0])
        {
            case "quit":
                return false;
            // InvariantCulture makes "0.5" parse with a dot under any system locale. A non-number
            // or a second argument fails the guard, and the line falls to default as an unknown
            // command.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Engine.Run(seconds);
                break;
            case "touch" when words.Length == 2 && (words[1] == "left" || words[1] == "right" || words[1] == "off"):
                // Left is a quarter of the screen width and right is three quarters, both at half
                // height. On an 800x600 screen, "left" gives (200, 300). "off" passes null.
                Input.SetTouch(words[1] == "off" ? (Vector2?)null : new Vector2(Screen.width * (words[1] == "left" ? 0.25f : 0.75f), Screen.height * 0.5f));
                break;
            // The object and method words are required. Any words after them become the method's
            // arguments, converted one by one in Press.
            case "press" when words.Length >= 3:
                Press(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "tap" when words.Length == 2:
                GameObject target = FindActive(words[1]);
                if (target == null)
                    output.WriteLine("No active object named " + words[1]);
                else
                    Engine.Send(target, "OnMouseDown");
                break;
            case "background":
                // Every object gets OnApplicationPause(true). No command here sends false.
                Engine.SendToAll("OnApplicationPause", true);
                break;
            case "state":
                output.WriteLine(State());
                break;
            // Also reached by known words whose guard fails, such as "tap" with no object or "wait
            // 1 2".
            default:
                output.WriteLine("Unknown command: " + line.Trim());
                break;
        }
        // Runs after every command except quit and blank lines.
        Engine.Flush();
        return true;
    }

    // OBJECT is a name, or Name[i] for the i-th active object of that name.
    static GameObject FindActive(string name)
    {
        // The index stays 0 unless a valid "[n]" suffix is found, so a plain name means the first
        // active object.
        int index = 0;
        int bracket = name.LastIndexOf('[');
        // bracket > 0 needs at least one character before '['. For "Enemy[2]", bracket is 5, the
        // substring at 6 of length 8-5-2=1 is "2", and the name becomes "Enemy". If the number
        // fails to parse, TryParse leaves index 0 and the whole text, brackets included, is
        // searched as the name.
        if (bracket > 0 && name.EndsWith("]") && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out index))
            name = name.Substring(0, bracket);
        // ElementAtOrDefault gives null when the index is negative or past the last match, and the
        // callers report that as a missing object.
        return Engine.ActiveObjects(name).ElementAtOrDefault(index);
    }

    void Press(string objectName, string methodName, string[] args)
    {
        GameObject target = FindActive(objectName);
        if (target == null)
        {
            output.WriteLine("No active object named " + objectName);
            return;
        }
        // Scripts are tried in component order. Only the first one that has a public instance
        // method with this name and argument count is used, taking the first such method
        // GetMethods returns. A conversion failure on that script ends the command without trying
        // later scripts.
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
                continue;
            object[] values = new object[args.Length];
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = Convert(args[i], parameters[i].ParameterType, script);
                // Convert signals failure with null, which also covers a named field that is
                // missing or holds null.
                if (values[i] == null)
                {
                    output.WriteLine("Can't pass " + args[i] + " as " + parameters[i].ParameterType.Name);
                    return;
                }
            }
            try
            {
                // Invoke wraps exceptions thrown inside the called method in
                // TargetInvocationException. The inner exception is reported, so the game's own
                // error shows. Other exceptions from Invoke are not caught here.
                method.Invoke(script, values);
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException ?? e);
            }
            return;
        }
        // Reached only when no MonoBehaviour on the object has a matching method, including when
        // it has none at all.
        output.WriteLine("No public method " + methodName + " with " + args.Length + " argument(s) on " + objectName);
    }

    // Text becomes the parameter's type: a number, a flag, text, "x,y,z", or the value of the
    // script's field of that name (a clip, say).
    static object Convert(string text, Type type, MonoBehaviour script)
    {
        try
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(Vector3))
            {
                // "1,2,3" gives (1,2,3). Fewer than three parts throws IndexOutOfRangeException,
                // and extra parts are ignored. A bad number throws FormatException, and both end
                // in null.
                float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return script.GetType().GetField(text)?.GetValue(script);
            // Handles numbers and bools ("true" or "false", in any case) with invariant
            // formatting. Any exception outside the filter below propagates.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is IndexOutOfRangeException || e is OverflowException)
        {
            return null;
        }
    }

    public static string State()
    {
        GameManager gm = UnityEngine.Object.FindObjectOfType<GameManager>();
        // FindObjectOfType returns null while only the splash scene exists, since GameManager is
        // created in the game scene.
        if (gm == null)
            return "state: the game scene is not loaded yet";
        // With no player, the line shows player=none and health=0.
        Player player = gm.player != null ? gm.player.GetComponent<Player>() : null;
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        return string.Format(CultureInfo.InvariantCulture,
            "score={0} best={1} coins={2} level={3} kills={4}/{5} started={6} paused={7} over={8} player={9} health={10} enemies={11} panels={12}",
            gm.score, gm.bestScore, gm.numCoins, gm.currentLevel, gm.currentLevelNumKills, gm.nextLevelNumKills,
            Flag(gm.isStarted), Flag(gm.isPaused), Flag(gm.isGameOver), player != null ? player.name : "none",
            player != null ? player.health : 0, gm.spawnedEnemies.Count, string.Join(",", ui.panelNamesStack));
    }

    /// <summary>
    /// Fixed lowercase words, unlike bool.ToString's "True" and "False".
    /// </summary>
    static string Flag(bool value) { return value ? "true" : "false"; }
}
