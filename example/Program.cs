// The host's part: loads the first scene and plays frames from a key script (standard input, or the
// file given as the argument). A line is "N KEY..." (N frames holding those keys), "show" or a comment.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        Host.Loaded += name => Console.WriteLine("scene " + name);
        Host.Launch("DiffSettingScreen");
        var script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while ((line = script.ReadLine()) != null)
        {
            int comment = line.IndexOf('#');
            var words = (comment < 0 ? line : line.Substring(0, comment)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "show")
            {
                Show();
                continue;
            }
            var keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
            for (int i = int.Parse(words[0]); i > 0; i--) Host.Frame(keys);
        }
    }

    /// <summary>The screen as text: each object with an enabled sprite or image.</summary>
    private static void Show()
    {
        Console.WriteLine("-- screen at " + Time.realtimeSinceStartup.ToString("0.00") + " s");
        foreach (var go in Host.Objects)
        {
            var group = go.GetComponent<CanvasGroup>();
            if (group != null) Console.WriteLine(go.name + " alpha " + group.alpha.ToString("0.00"));
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled) ShowLine(go, sprite.sprite, sprite.color);
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled) ShowLine(go, image.sprite, image.color);
        }
    }

    private static void ShowLine(GameObject go, Sprite sprite, Color color) =>
        Console.WriteLine(go.name + " " + go.transform.position + " scale " + go.transform.localScale + " " + sprite?.name + " " + color);
}
