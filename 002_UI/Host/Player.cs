/*
 * Drives the scenes from text commands. Start registers the scenes, loads the common scene and
 * runs one second. Each Tap line becomes a key press, pointer action, pause or quit event, or a
 * call to a public method, after which time runs forward. After each second of run time, every
 * enabled Text whose string changed since it was last printed is written out. Once Running is
 * false, Tap, Quit and Advance do nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unityのプレイヤーの代わり：シーンを読み込み、フレームを回し、タップを渡し、画面の文字を出力する
/// </summary>
public sealed class Player
{
    private readonly TextWriter output;
    /// <summary>
    /// Holds the last string printed for each Text, so only changes are printed.
    /// </summary>
    private readonly Dictionary<Text, string> shownTexts = new Dictionary<Text, string>();

    public bool Running { get; private set; }

    public Player(TextWriter output)
    {
        this.output = output;
        // The engine's log goes to the same writer as the screen text.
        Engine.log = output;
    }

    /// <summary>
    /// シーンを登録してscnCommon（ビルド番号0）を読み込む
    /// </summary>
    public void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene(CommonFunction.C_SceneName_Common);
        Running = true;
        // One second runs so the common scene's first texts are printed before any input.
        Advance(1f);
    }

    /// <summary>
    /// 入力1行を処理する（その後1秒分のフレームを回す）
    /// </summary>
    public void Tap(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Empty lines and lines after quit are ignored, and no time passes for them.
        if (!Running || words.Length == 0)
        {
            return;
        }

        // Every command except wait runs one second afterwards; wait 2.5 runs 2.5 seconds.
        float seconds = 1f;
        try
        {
            switch (words[0])
            {
                case "quit":
                    Quit();
                    return;
                case "wait":
                    // A missing argument or a bad number throws and is printed by the catch below,
                    // and time still advances afterwards.
                    seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
                    break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                    // The key is held for exactly one frame and released before time advances.
                    Input.PressKey(key);
                    Engine.Frame();
                    Input.ReleaseKey(key);
                    break;
                case "down":
                    // 押した状態は1フレームだけ進めて、続く「up」とでフリックになる
                    Input.MovePointer(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    Input.PressKey(KeyCode.Mouse0);
                    Engine.Frame();
                    // No time advances here, so a following up line arrives one frame after the
                    // press.
                    return;
                case "up":
                    Input.MovePointer(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    Input.ReleaseKey(KeyCode.Mouse0);
                    break;
                case "pause":
                case "resume":
                    // The argument is true for pause and false for resume.
                    Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                    break;
                default:
                    Call(words[0], words.Skip(1).ToArray());
                    break;
            }
        }
        catch (Exception e)
        {
            // Errors thrown inside an invoked method arrive wrapped in TargetInvocationException,
            // so the inner exception is shown instead.
            output.WriteLine("Exception: " + (e is TargetInvocationException ? e.InnerException : e));
        }
        Advance(seconds);
    }

    /// <summary>
    /// 終了：OnApplicationQuitを送り、PlayerPrefsを保存する
    /// </summary>
    public void Quit()
    {
        // A second Quit does nothing, so OnApplicationQuit is sent once.
        if (!Running)
        {
            return;
        }
        Running = false;
        Engine.Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 「Method」は最初に見つかった部品、「Type#n.Method」はその型のn番目の部品の公開メソッドを呼ぶ。
    /// シーンがボタンにつないだハンドラーは、そのボタンが押せる時だけ呼ぶ
    /// </summary>
    private void Call(string target, string[] args)
    {
        string typeName = null;
        int index = 1;
        string methodName = target;
        // Only a dot after the first character splits off a type name; a leading dot leaves the
        // whole text as the method name.
        int dot = target.IndexOf('.');
        if (dot > 0)
        {
            var typePart = target.Substring(0, dot).Split('#');
            typeName = typePart[0];
            // Example: HomeItemObject#2.OnSelectButtonClicked picks the second HomeItemObject that
            // has that method, and without #n the first is used. A non-number after # throws.
            index = typePart.Length > 1 ? int.Parse(typePart[1]) : 1;
            methodName = target.Substring(dot + 1);
        }

        foreach (var component in Engine.behaviours.Where(c => typeName == null || c.GetType().Name == typeName))
        {
            // Takes the first public instance method with that name and the given number of
            // arguments, so overloads with the same count are not told apart.
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            // index counts down only on components that have the method, so #2 skips exactly one
            // match.
            if (method == null || --index > 0)
            {
                continue;
            }
            var unpressable = Scenes.Unpressable(component, methodName);
            if (unpressable != null)
            {
                output.WriteLine(unpressable + ": cannot be pressed");
                // When the chosen match cannot be pressed, nothing is called and no later
                // component is tried.
                return;
            }
            var parameters = method.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Each text argument is converted to its parameter type with invariant culture, so
                // 1.5 parses the same on every system.
                values[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            }
            method.Invoke(component, values);
            return;
        }
        output.WriteLine("No component has " + target);
    }

    /// <summary>
    /// 1秒ごとにフレームを回して、表示中で文字の変わったTextを「名前: 文字」で出力する
    /// </summary>
    private void Advance(float seconds)
    {
        // Longer spans run as whole one-second steps, with output after each. For example, 2.5
        // seconds becomes 1, 1, then 0.5, and 3 becomes 1, 1, 1. The steps stop if one of them
        // ends the run.
        for (; seconds > 1f && Running; seconds -= 1f)
        {
            Advance(1f);
        }
        if (!Running)
        {
            return;
        }
        Engine.Run(seconds);

        foreach (var text in Engine.behaviours.OfType<Text>())
        {
            string shown;
            // A Text seen for the first time is compared with an empty string, so an empty text is
            // not printed.
            if (!text.enabled || (shownTexts.TryGetValue(text, out shown) ? shown : string.Empty) == text.text)
            {
                continue;
            }
            shownTexts[text] = text.text;
            // Newlines are printed as \n so each text stays on one output line.
            output.WriteLine(text.name + ": " + text.text.Replace("\r\n", "\\n").Replace("\n", "\\n"));
        }

        // A quit requested by the game takes effect after that step's texts are printed.
        if (Engine.quitRequested)
        {
            Quit();
        }
    }
}
