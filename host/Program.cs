// The example that plays the engine's part: builds the main scene, runs its frames and hands over
// the player's touches, reading one command a line until the input ends (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        PlayerPrefs.KeepIn(Path.Combine(AppContext.BaseDirectory, "playerprefs.json"));
        MainScene scene = MainScene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            float[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.TryParse(w, out float f) ? f : 0).ToArray();
            try
            {
                Run(scene, words[0], rest, numbers);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    static void Run(MainScene scene, string command, string rest, float[] numbers)
    {
        switch (command)
        {
            case "down":
            case "move":
            case "up":
                scene.Touch(command, numbers.ElementAtOrDefault(0), numbers.ElementAtOrDefault(1));
                break;
            case "wait":
                Engine.Run(numbers[0]);
                PrintScreen(scene);
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(rest));
                break;
            case "click":
                Find(rest).GetComponent<Button>().onClick.Invoke();
                break;
            case "show":
                Show(Find(rest), rest);
                break;
            case "pay":
                scene.payPage.gameObject.SetActive(true);
                GUILayout.Type(rest);
                GUILayout.Press("Call Pay");
                Engine.Step();
                Console.WriteLine("pay page: " + scene.payPage.LastResponse);
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    /// <summary>An object by its path of names from a root, inactive ones included.</summary>
    static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in Engine.Roots().Where(r => r.name == parts[0]))
        {
            Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (found != null) return found.gameObject;
        }
        throw new ArgumentException("no object at " + path);
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    static void PrintScreen(MainScene scene)
    {
        Console.WriteLine($"-- {Time.time:0.00} s");
        Transform ui = GameObject.Find("UI").transform;
        foreach (Text text in ui.GetComponentsInChildren<Text>()) Console.WriteLine($"text {PathOf(text.transform)}: {text.text}");
        string open = string.Join(", ", Enumerable.Range(0, ui.childCount).Select(ui.GetChild).Where(c => c.gameObject.activeSelf && c.GetComponent<Text>() == null).Select(c => c.name));
        string pad = string.Join(", ", Enumerable.Range(0, scene.pad.transform.childCount).Select(scene.pad.transform.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name));
        Console.WriteLine($"shown: {open}; on the pad: {pad}");
        foreach (BaseBallScript ball in new BaseBallScript[] { scene.player }.Concat(scene.balls).Where(b => b != null))
        {
            TextMeshPro tag = ball.GetComponentInChildren<TextMeshPro>();
            string label = tag == null ? "" : tag.gameObject.activeSelf ? $" \"{tag.text}\"" : " (name hidden)";
            WeaponTrail trail = ball.GetComponentInChildren<WeaponTrail>();
            Console.WriteLine($"ball {ball.name}{label} at {ball.transform.position} size {ball.transform.localScale.x:0.00} {ball.mBallStatus} grown {ball.biggerTimes}"
                + $", hands {ball.GetComponentInChildren<MeshRenderer>().material?.name}, {trail?.name} of {trail?.points.Count} points");
        }
    }

    static void Show(GameObject go, string path)
    {
        Transform t = go.transform;
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
        Image image = go.GetComponent<Image>();
        Console.WriteLine($"{path}: active {go.activeInHierarchy}, at {t.position}, scale {t.localScale}"
            + (text != null ? $", text \"{text}\"" : "")
            + (image != null ? $", colour {image.color}, shown {image.enabled}" : "")
            + (go.GetComponent<Animator>() != null ? $", animator {go.GetComponent<Animator>().state}" : "")
            + (go.GetComponent<MeshRenderer>() != null ? $", material {go.GetComponent<MeshRenderer>().material?.name}" : ""));
    }
}
