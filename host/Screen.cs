/*
 * Renders the running game as text for the show command. Show writes its sections from the top
 * down: the UIStack's views in hierarchy order with hidden ones marked, every enabled Text that
 * has text, the Buttons and Toggles inside stackable views or the RecordingUI, rolling showcase
 * cubes, the session counters, and the leader, or else each cube. ShowMap then draws a fixed
 * window of tiles around the leader, or around Global.startPos when there is none, with creatures
 * and cubes drawn over the tile characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The screen as text: the UI stack bottom to top, the active texts, the session, the leader, and
/// the map rows around the leader, one character a tile, with creatures and cubes over the tiles.
/// </summary>
public static class Screen
{
    /// <summary>
    /// ShowMap looks up every map tile's type here by indexer, so each type the map can hold needs
    /// an entry.
    /// </summary>
    static readonly Dictionary<TileType, char> tileChars = new Dictionary<TileType, char> {
        { TileType.FLOOR, '.' }, { TileType.HOLE, '~' }, { TileType.FLOWER, '*' }, { TileType.SHOOTER_FLOWER, 'S' },
        { TileType.NAIL_BOARD, '^' }, { TileType.NAIL_BOARD_CRUSHED, '_' }, { TileType.TREE, 'T' }, { TileType.TRUNK, 'I' },
        { TileType.CHEST, 'C' }, { TileType.KEY, 'k' }, { TileType.FLOAT_LOG, '=' }, { TileType.LOTUS_LEAF, 'o' },
        { TileType.BOOSTER_AXE, 'A' }, { TileType.BOOSTER_LOG, 'L' }, { TileType.UNSTABLE_FLOOR, ',' },
        { TileType.UNSTABLE_FLOOR_SHAKING, ';' }, { TileType.EMPTY, ' ' },
    };

    public static string Show()
    {
        var s = new StringBuilder();
        UIStack stack = Object.FindObjectOfType<UIStack>();
        if (stack != null)
        {
            // Inactive children are included, and a view whose own object is inactive is marked
            // hidden.
            var views = stack.GetComponentsInChildren<StackableView>(true).Select(v => v.name.Replace("(Clone)", "") + (v.gameObject.activeSelf ? "" : " (hidden)"));
            s.AppendLine("UI stack: " + string.Join(" > ", views));
        }
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text.Length > 0))
            s.AppendLine("  " + text.transform.parent.name.Replace("(Clone)", "") + "/" + text.name + ": " + text.text);
        // Only selectables inside a stackable view or the RecordingUI are listed, so stray UI
        // elsewhere is left out.
        var buttons = Object.FindObjectsOfType<Selectable>().Where(b => b.GetComponentInParent<StackableView>() != null || b.GetComponentInParent<RecordingUI>() != null)
            .Select(b => b.name + (b is Toggle t ? (t.isOn ? " [on]" : " [off]") : "") + (b.interactable ? "" : " (disabled)"));
        if (buttons.Any()) s.AppendLine("  buttons: " + string.Join(", ", buttons));
        // anchor/default is the child path every cube prefab gets in GameScene.RegisterPrefabs.
        foreach (TestRoll roll in Object.FindObjectsOfType<TestRoll>())
            s.AppendLine("showing: " + roll.name.Replace("(Clone)", "") + " rolling, turned " + roll.transform.Find("anchor/default").localRotation.eulerAngles);

        GameManager game = Object.FindObjectOfType<GameManager>();
        CubeController controller = Object.FindObjectOfType<CubeController>();
        if (game != null && game.session != null)
        {
            // friends is a private field read by reflection. The count is 0 when there is no
            // controller.
            int friends = controller == null ? 0 : ((List<Cube>)typeof(CubeController).GetField("friends", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller)).Count;
            s.AppendLine(string.Format("session: score {0}, best before {1}, coins {2}, keys {3}, friends {4}; time scale {5:0.##}",
                game.session.score, game.session.prevHighestScore, game.session.coinCount, game.session.keyCount, friends, Time.timeScale));
        }

        Cube leader = controller == null ? null : controller.leaderCube;
        // Without a leader, the map window centres on the start position.
        IntVec2 center = Global.startPos;
        if (leader != null)
        {
            center = leader.transform.position.RoundToInt();
            s.AppendLine(string.Format("leader: {0} (hp {1}) on tile ({2}) at {3}", leader.spec.resId, leader.hp, center, leader.transform.position));
        }
        else foreach (Cube cube in Object.FindObjectsOfType<Cube>().Where(c => c.spec != null))
            s.AppendLine(string.Format("cube: {0} on tile ({1})", cube.spec.resId, cube.transform.position.RoundToInt()));
        // ROOT exists only in the game scene, so the showcase prints no map.
        if (GameObject.Find("ROOT") != null) ShowMap(s, center, leader);
        return s.ToString();
    }

    static void ShowMap(StringBuilder s, IntVec2 center, Cube leader)
    {
        Map map = Object.FindObjectOfType<Map>();
        var things = new Dictionary<IntVec2, char>();
        Mark(things, Object.FindObjectsOfType<BulletStraight>(), '-');
        Mark(things, Object.FindObjectsOfType<Snake>(), 's');
        Mark(things, Object.FindObjectsOfType<Frog>(), 'f');
        Mark(things, Object.FindObjectsOfType<Bee>(), 'b');
        Mark(things, Object.FindObjectsOfType<BunnyKing>(), 'B');
        // Later marks overwrite earlier ones on the same tile: cubes cover creatures, and the
        // leader's @ covers everything.
        Mark(things, Object.FindObjectsOfType<Cube>().Where(c => !c.IsFallingOrDead), 'c');
        if (leader != null) things[center] = '@';
        try
        {
            // The window spans 15 rows and 12 columns. For a centre at (3, 20), rows run from 30
            // down to 16 and columns from -3 to 8.
            for (int y = center.y + 10; y >= center.y - 4; y--)
            {
                var row = new StringBuilder(string.Format("{0,5} ", y));
                for (int x = center.x - 6; x <= center.x + 5; x++)
                {
                    var p = new IntVec2(x, y);
                    row.Append(things.TryGetValue(p, out char c) ? c : tileChars[map[p].tileType]);
                }
                s.AppendLine(row.ToString());
            }
        }
        catch (NullReferenceException)
        {
            // A missing map or missing tile ends the drawing here. Rows already appended stay in
            // the output.
            s.AppendLine("(no map)");
        }
    }

    static void Mark(Dictionary<IntVec2, char> things, IEnumerable<Component> found, char c)
    {
        // Positions are rounded to tiles, and the last object marked on a tile wins.
        foreach (Component o in found) things[o.transform.position.RoundToInt()] = c;
    }
}
