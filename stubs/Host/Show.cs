// Stand-in for the Unity player's screen: prints what is shown, as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Show
{
    public static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    public static IEnumerable<GameStateBase> States()
    {
        var field = typeof(GameStateManager).GetField("gameStates", BindingFlags.Static | BindingFlags.NonPublic);
        return ((IEnumerable<GameStateBase>)field.GetValue(null)).Reverse();
    }

    public static void Print()
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "frame {0}  time {1:F2}s", Time.frameCount, Time.time));
        Console.WriteLine("states: " + string.Join(" > ", States().Select(s => s.GetGameStateType().ToString()))
            + "  (focused: " + GameStateManager.GetFocusedGameStateType() + ")");
        Camera cam = GameRoot.CameraMain;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera: ({0:F0}, {1:F0}) size {2:F0}",
            cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
        Console.WriteLine("background: " + Private(GameRoot.BackgroundManager, "currentBackground") + "  music: " + GameRoot.Music.CurrentCategory
            + "  sound: " + (AudioListener.volume > 0f ? "on" : "off"));
        var panels = GameRoot.UIRootMain.GetComponentsInChildren<UIPanel>().Select(p => p.name).Distinct();
        Console.WriteLine("panels: " + string.Join(", ", panels));
        foreach (var label in GameRoot.UIRootMain.GetComponentsInChildren<UILabel>())
            if (!string.IsNullOrEmpty(label.text) && label.enabled)
                Console.WriteLine("  " + PathOf(label.gameObject) + ": \"" + label.text.Replace("\n", "\\n") + "\"");
        foreach (var drawn in GUI.Drawn) Console.WriteLine("  GUI " + drawn);
        PrintPlay();
        foreach (var url in Application.OpenedURLs) Console.WriteLine("opened URL: " + url);
        Application.OpenedURLs.Clear();
    }

    static string ColorName(Color c)
    {
        var pair = GameRoot.ColorMapping != null ? GameRoot.ColorMapping.FindColorPairByInputColor(c) : null;
        return pair != null ? pair.name : string.Format(CultureInfo.InvariantCulture, "({0:F2},{1:F2},{2:F2})", c.r, c.g, c.b);
    }

    static object Private(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
        return null;
    }

    static void PrintPlay()
    {
        Player player = GameRoot.PlayerMain;
        if (player == null || !(GameRoot.IsRealGameActive() || GameStateManager.IsActive(eGameStateType.HowToPlay)
            || GameStateManager.IsActive(eGameStateType.Practice))) return;
        object score = Private(player, "scoreState");
        var inventory = ((IDictionary<ItemType, List<ItemBase>>)Private(player, "itemTypeToInventoryMap")).Where(p => p.Value.Count > 0);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "player: colour {0}  health {1}  score {2}  kills {3}  round {4}  streak {5}  multiplier x{6}  item {7}  inventory [{8}]",
            ColorName(player.TrueColor), player.health.number, player.Score, player.Kills, GameRoot.EnemySpawnerMain.roundNumber,
            score.GetType().GetField("streakCount").GetValue(score), score.GetType().GetField("streakMultiplier").GetValue(score),
            (player.activeItem != null ? player.activeItem.GetType().Name : "none") + (player.IsShielded ? " (shielded)" : ""),
            string.Join(", ", inventory.Select(p => p.Key + " x" + p.Value.Count))));
        Camera cam = GameRoot.CameraMain;
        float playWidth = cam.orthographicSize * 2f * cam.aspect;
        foreach (Enemy e in GameRoot.EnemySpawnerMain.living)
        {
            if (e == null) continue;
            var extra = (List<Color>)Private(e, "extraColors");
            int shot = (int)Private(e, "extraColorIndex");
            string extras = string.Join("+", extra.Skip(shot + 1).Select(ColorName));
            float distance = (e.transform.position.x - player.transform.position.x) / playWidth * 100f;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  wolf {0}{1} at {2:F0}%{3}{4}{5}", ColorName(e.TrueColor),
                extras.Length > 0 ? " (+" + extras + ")" : "", distance, e.isMegaWolf ? " mega" : "", e.IsJumper ? " jumping" : "",
                e is Dummy ? " dummy" : ""));
        }
        foreach (Creature c in (IEnumerable<Creature>)Private(GameRoot.CreatureManager, "spawnedCreatures"))
            Console.WriteLine("  creature " + Utilities.RemoveCloneSuffix(c.transform.parent.name) + " " + typeof(Creature).GetProperty("CurrentBehavior", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c));
        foreach (ItemBase item in UnityEngine.Object.FindObjectsOfType(typeof(ItemBase)))
        {
            if (item.gathered) continue;
            Vector3 p = cam.WorldToScreenPoint(item.transform.position);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  item {0} at screen ({1:F0}, {2:F0})", item.GetType().Name, p.x, p.y));
        }
    }
}
