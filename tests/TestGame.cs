using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a fresh process would, with its own saves, and plays it like a player.
/// </summary>
static class TestGame
{
    public static string NewPrefs()
    {
        return PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    }

    /// <summary>Opens the game on the saves at PlayerPrefs.path.</summary>
    public static GameScene Open()
    {
        SongController.listLoadedSongDatas.Clear();
        StaticUserData.score = 0;
        return new GameScene();
    }

    /// <summary>Everything the game printed (sounds, URLs, looks) while act ran.</summary>
    public static string Capture(Action act)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Touches the tile 10 pixels above its bottom edge.</summary>
    public static string Tap(GameScene game, NodeData tile)
    {
        var r = game.ScreenRect(tile);
        return Capture(() => game.Run(FormattableString.Invariant($"tap {(r.x0 + r.x1) / 2} {Math.Max(r.y0, 0) + 10}")));
    }

    public static string Look(GameScene game) => Capture(() => game.Run("look"));

    /// <summary>Whether a held finger (as NodeData reads it, 1.19 ahead) has yet to pass the tile's top.</summary>
    public static bool BelowTop(GameScene game, NodeData tile) => game.camera.ScreenToWorldPoint(Input.mousePosition).y + 1.19f <= tile.top_point.position.y;

    public static string[] Lines(string output) => output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Plays as a player would until done, asked every frame: taps the lowest untapped tile and holds
    /// a long one until the finger passes its top. Returns what was printed.
    /// </summary>
    public static string AutoPlay(GameScene game, Func<bool> done)
    {
        PlayMap map = game.core.mc_PlayMap;
        return Capture(() =>
        {
            for (int guard = 0; guard < 5000 && !done() && map.isGenerateSong; guard++)
            {
                NodeData next = map.listNodesInWork.Where(nd => !nd.isUse).OrderBy(nd => nd.tr.position.y).FirstOrDefault();
                if (next == null || game.ScreenRect(next).y0 > 760)
                {
                    game.Frames(1);
                    continue;
                }
                Tap(game, next);
                while (next.listSecondHandPoints.Count > 0 && !done() && BelowTop(game, next))
                {
                    game.Frames(1);
                }
                game.Run("release");
            }
        });
    }
}
