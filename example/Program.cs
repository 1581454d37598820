using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: loads the scene, runs the player loop in game time and reads commands, one a
/// line (README). At the end of input it saves PlayerPrefs, as Unity does on quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Load(Array.IndexOf(args, "press") >= 0);
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
            Execute(line, Console.Out);
        PlayerPrefs.Save();
    }

    public static void Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        GameObject target = words.Length > 1 ? Scene.Find(words[1]) : null;
        // Only what is shown can be clicked or touched; a button may open (SetActive) a hidden panel.
        if (words.Length > 1 && words[0] != "wait" && (target == null || !target.activeInHierarchy && !line.Contains(" SetActive ")))
        {
            output.WriteLine("no active object " + words[1]);
            return;
        }
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(target, words[2], words.Length > 3 ? words[3] : null, output);
                break;
            case "down":
            case "drag":
            case "up":
                Point(target, words);
                break;
            case "type":
                target.GetComponent<InputField>().text = string.Join(" ", words, 2, words.Length - 2);
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    static void Click(GameObject target, string methodName, string arg, TextWriter output)
    {
        if (methodName == "SetActive")
        {
            target.SetActive(bool.Parse(arg));
            return;
        }
        // A skin tile's buttons are on it only while they are shown.
        SkinGridItem tile = target.GetComponent<SkinGridItem>();
        GameObject button = tile == null ? null : methodName == "Buy" ? tile.buyBtn : methodName == "Select" ? tile.useBtn : tile.cancelBtn;
        if (button != null && !button.activeSelf)
        {
            output.WriteLine("the " + methodName + " button is not shown");
            return;
        }
        foreach (MonoBehaviour script in Scripts(target))
        {
            foreach (MethodInfo method in script.GetType().GetMethods())
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName || parameters.Length != (arg == null ? 0 : 1) && !(arg == null && parameters.Length == 1 && parameters[0].IsOptional))
                    continue;
                object[] values = parameters.Length == 0 ? null : new[] { arg == null ? parameters[0].DefaultValue : Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
                method.Invoke(script, values);
                return;
            }
        }
        output.WriteLine("no method " + methodName + " on " + target.name);
    }

    static void Point(GameObject target, string[] words)
    {
        PointerEventData data = new PointerEventData { position = target.transform.position };
        if (words.Length > 3)
            data.position += new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
        foreach (MonoBehaviour script in Scripts(target))
        {
            if (words[0] == "down" && script is IPointerDownHandler down) down.OnPointerDown(data);
            if (words[0] == "drag" && script is IDragHandler drag) drag.OnDrag(data);
            if (words[0] == "up" && script is IPointerUpHandler up) up.OnPointerUp(data);
        }
    }

    static IEnumerable<MonoBehaviour> Scripts(GameObject target)
    {
        foreach (MonoBehaviour script in Engine.Components<MonoBehaviour>())
            if (script.gameObject == target) yield return script;
    }

    /// <summary>What the screen shows: the active texts (world labels only within the camera's
    /// view), partly filled images, the selected skin, the camera, and the cars and counts.</summary>
    static void Show(TextWriter output)
    {
        GameManager game = GameManager.instance;
        Vector3 camera = game.myCamera.transform.position;
        float size = game.myCamera.orthographicSize;
        output.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:F2} s, camera ({1:F2}, {2:F2}) size {3:F2}", Time.time, camera.x, camera.y, size));
        output.WriteLine("selected skin: " + GUiManager.instance.selectedSkinImageOnMenu.sprite);
        foreach (Text text in Engine.Components<Text>())
        {
            Vector3 p = text.transform.position;
            if (text.transform.parent == game.nameCanvas)
            {
                if (text.text != "" && Math.Abs(p.x - camera.x) <= size * 16 / 9 && Math.Abs(p.y - camera.y) <= size)
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture, "label {0} at ({1:F2}, {2:F2})", text.text, p.x, p.y));
            }
            else if (text.text != "")
                output.WriteLine(text.gameObject.name + ": " + text.text.Replace("\n", " | "));
        }
        foreach (Image image in Engine.Components<Image>())
            if (image.fillAmount < 1)
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: fill {1:F2}", image.gameObject.name, image.fillAmount));
        Player player = game.myPlayer;
        if (game.gameState == GameState.InGame)
        {
            Vector2 ball = player.GetTrailPosition();
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player {0}: {1} at ({2:F2}, {3:F2}) facing {4:F0}, {5} at ({6:F2}, {7:F2}) {8}, mass {9:F2}, {10}",
                player.name, player.sprite.sprite, player.Position.x, player.Position.y, player.ForwardAngle,
                player.spring.GetComponent<SpriteRenderer>().sprite, ball.x, ball.y, player.tied ? "tied" : "loose", player.earnedMass,
                player.IsDeadable() ? "no protection" : "spawn protection, animation " + player.headTransform.GetComponent<Animation>().playing));
        }
        output.WriteLine(string.Format("field: {0} rivals, {1} food, {2} pellets, {3} pellets in the pool",
            game.allPlayers.FindAll(p => !p.IsPlayer()).Count, CollisionSystem.instance.eatables.Count,
            CollisionSystem.instance.deadMasess.Count, PoolManager.instance.deadMasses.Count));
    }
}
