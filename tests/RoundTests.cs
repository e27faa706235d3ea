/*
 * Plays rounds through the scene. Play resets the prefs and opens the game, can swap in a
 * one-verse song of its own for song 1, then clicks play and lets 40 frames pass. The tiles in
 * PlayMap's listNodesInWork are then tapped with TestGame.Tap, or played by TestGame.AutoPlay
 * until a condition holds. Printed sound lines, the score text, effect objects found by name, and
 * the saved prefs show what each step did. The tests cover tapping short and pair tiles, holding
 * long tiles, the star count and endless bonus phase, and a miss followed by retry and a return to
 * the menu.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    /// <summary>Opens the game and starts song 1, given here as this test's own first and second hand.</summary>
    static GameScene Play(string firstHand, string secondHand)
    {
        TestGame.NewPrefs();
        GameScene game = TestGame.Open();
        if (firstHand != null)
        {
            // The two hands are pasted inside JSON string literals with baseBeats 0.5 and speed 3,
            // so neither may contain a double quote; replacing song_data of the first loaded song
            // changes what play 1 starts.
            SongController.listLoadedSongDatas[0].song_data = "{\"musics\":[{\"baseBeats\":\"0.5\",\"speed\":3,\"scores\":[\"" + firstHand + "\",\"" + secondHand + "\"]}]}";
        }
        TestGame.Capture(() => game.Run("click play 1"));
        // The 40 frames let the switch into play finish, so that listNodesInWork holds the first
        // tiles when the test reads them.
        game.Frames(40);
        return game;
    }

    static List<NodeData> Work(GameScene game) => game.core.mc_PlayMap.listNodesInWork;

    /// <summary>
    /// Matches by name only, so any active object with that name counts.
    /// </summary>
    static bool Exists(string name) => Engine.ActiveObjects().Any(go => go.name == name);

    [Fact]
    public void TapSoundsTheTilesNotesScoresStartsTheScrollAndFadesAShortTile()
    {
        // The song's 0.1 s cascades read alike on a device whose decimal mark is a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // A bare U is a short tile that sounds its second hand alone.
            GameScene game = Play("0.1(c1.e1)[L],(d1.f1)[L],U,c1[L],e1[L],g1[L],c1[L],e1[L],g1[L],c1[L],e1[L]",
                "0.1(c.e)[L],(d.f)[L],g[L],c[L],e[L],g[L],c[L],e[L],g[L],c[L],e[L]");
            NodeData first = Work(game)[0], second = Work(game)[1], third = Work(game)[2];

            // The tap sounds only the first note of each hand; the second notes, e1 and e, follow
            // within six frames, since 6 frames at 1/60 s each make the 0.1 s cascade.
            Assert.Equal(new[] { "sound: c1", "sound: c" }, TestGame.Lines(TestGame.Tap(game, first)));
            Assert.Equal(new[] { "sound: e1", "sound: e" }, TestGame.Lines(TestGame.Capture(() => game.Frames(6))));
            Assert.Equal("1", game.core.score_GUI.text);
            Assert.True(game.core.mc_MoveCamera.IsMove());
            Assert.True(first.isUse);
            Assert.InRange(first.spr.color.a, 0, 0.7f);

            // Ends the touch so that the next Tap starts a new one.
            game.Run("release");
            // Without the 0.1 prefix, the pair tile sounds both first-hand notes and then both
            // second-hand notes in the same tap.
            Assert.Equal(new[] { "sound: d1", "sound: f1", "sound: d", "sound: f" }, TestGame.Lines(TestGame.Tap(game, second)));
            Assert.Equal("2", game.core.score_GUI.text);

            game.Run("release");
            // cod_id is the tile code plus "_0.5", as in the other tests, so the U entry ends up
            // with the code L.
            Assert.Equal("L_0.5", third.cod_id);
            Assert.Equal(new[] { "sound: g" }, TestGame.Lines(TestGame.Tap(game, third)));
        }
        finally
        {
            // Restored in finally so that a failed assert does not leave the German culture on for
            // other tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void HoldingALongTileSoundsItsPointsAndPaysTheTopBonusLettingGoEarlyPaysNone()
    {
        GameScene game = Play("f1[K],a1[KL],c1[L],e1[L],g1[L],c1[L],e1[L],g1[L],c1[L],e1[L],g1[L],c1[L]",
            "f[L],a[L],a[L],c[L],e[L],c[L],e[L],g[L],c[L],e[L],g[L],c[L],e[L],g[L],c[L]");
        NodeData k = Work(game)[0], kl = Work(game)[1];

        // After the tap sounds f1 and f, the finger is held until BelowTop turns false for the
        // tile, plus one frame; the next second-hand note, a, sounds during the hold.
        string held = TestGame.Tap(game, k) + TestGame.Capture(() =>
        {
            while (TestGame.BelowTop(game, k)) game.Frames(1);
            game.Frames(1);
        });
        Assert.Equal(new[] { "sound: f1", "sound: f", "sound: a" }, TestGame.Lines(held));
        Assert.Equal("5", game.core.score_GUI.text);
        Assert.True(game.core.num_effect_3.IsAlive());
        Assert.Equal(k.tr.position.x, game.core.num_effect_3.transform.position.x);

        // The KL tile is let go right after its tap: the next 60 frames print nothing, the score
        // rises by one only, to 6, and num_effect_5 never plays.
        game.Run("release");
        TestGame.Tap(game, kl);
        game.Run("release");
        Assert.Empty(TestGame.Capture(() => game.Frames(60)));
        Assert.Equal("6", game.core.score_GUI.text);
        Assert.False(game.core.num_effect_5.IsAlive());
    }

    [Fact]
    public void StarsThenTheEndlessPhaseWithBonusTilesThenCrowns()
    {
        GameScene game = Play(null, null);
        Stars_GUI stars = game.core.mc_Stars_GUI;
        PlayMap map = game.core.mc_PlayMap;
        float verseSpeed = game.core.mc_MoveCamera.GEtSpeedBeats();
        int bonusAtStart = -1, starsAtBanner = -1;
        // Spy is OR-ed into every AutoPlay condition and returns false on its only path, so it
        // never stops play itself. It records, once each, the bonus tile count when arcade mode
        // begins and the star count when the endless banner first shows.
        bool Spy()
        {
            if (map.isArcadaMode && bonusAtStart < 0) bonusAtStart = Work(game).Count(nd => nd.isBonus);
            if (game.core.endless.activeSelf && starsAtBanner < 0) starsAtBanner = stars.GetCurrentStars();
            return false;
        }
        // The unused tile with the lowest y, or null when every tile in work is used.
        NodeData Lowest() => Work(game).Where(nd => !nd.isUse).OrderBy(nd => nd.tr.position.y).FirstOrDefault();

        // Reaching the first star saves song 1's entry in SongsData as one star and bought.
        string sounds = TestGame.AutoPlay(game, () => Spy() || stars.GetCurrentStars() == 1);
        Assert.StartsWith("1,True^", PlayerPrefs.GetString("SongsData", ""));
        Assert.Equal("*-----", string.Concat(stars.listStars.Select(i => i.enabled ? "*" : "-")));

        // After the last verse: 30 bonus tiles; one tapped gives 3 in all, fades and sends the
        // bonus effect to the score.
        sounds += TestGame.AutoPlay(game, () => Spy() || Lowest()?.isBonus == true);
        Assert.Equal(30, bonusAtStart);
        NodeData bonus = Lowest();
        int before = StaticUserData.score;
        sounds += TestGame.Tap(game, bonus);
        Assert.Equal(before + 3, StaticUserData.score);
        Assert.True(Exists("effect_bonus"));
        // The tapped bonus tile stays in listNodesInWork while its alpha drops below 0.9, and
        // leaves it only later; the bonus effect is then awaited until it is gone.
        sounds += TestGame.AutoPlay(game, () => Spy() || bonus.spr.color.a < 0.9f);
        Assert.Contains(bonus, Work(game));
        sounds += TestGame.AutoPlay(game, () => Spy() || !Work(game).Contains(bonus));
        sounds += TestGame.AutoPlay(game, () => Spy() || !Exists("effect_bonus"));

        // At six stars the fireworks must have sounded, the scroll must run faster than in the
        // verse, and the song must still be in play; the banner must have shown at three to six
        // stars.
        sounds += TestGame.AutoPlay(game, () => Spy() || stars.GetCurrentStars() == 6);
        Assert.InRange(starsAtBanner, 3, 6);
        Assert.Contains("sound: FIREWORK", sounds);
        Assert.True(game.core.mc_MoveCamera.GEtSpeedBeats() > verseSpeed);
        Assert.Equal("******", string.Concat(stars.listStars.Select(i => i.enabled ? "*" : "-")));
        Assert.Equal(6, SongController.listLoadedSongDatas[0].stars);
        Assert.True(map.isGenerateSong);
    }

    [Fact]
    public void AMissEndsTheRoundAndRetryOrBackToMenuFollow()
    {
        GameScene game = Play(null, null);
        TestGame.AutoPlay(game, () => game.core.mc_Stars_GUI.GetCurrentStars() == 1);
        int score = StaticUserData.score;

        // The next tile reaches the bottom unused.
        string missed = TestGame.Capture(() => { for (int i = 0; i < 600 && game.core.mc_PlayMap.isGenerateSong; i++) game.Frames(1); });
        Assert.Equal(new[] { "sound: GAMEOVER" }, TestGame.Lines(missed));
        Assert.False(game.core.mc_MoveCamera.IsMove());
        Assert.True(Exists("effect_note_miss"));
        // 110 frames after the miss, the game-over panel is still hidden and the miss effect is
        // gone; the ten frames that follow show the panel.
        game.Frames(110);
        Assert.False(game.core.mc_GameOver_GUI.gameObject.activeSelf);
        Assert.False(Exists("effect_note_miss"));
        string over = TestGame.Capture(() => game.Frames(10)) + TestGame.Look(game);
        Assert.Contains($"game over  Ode to Joy  score {score}  total {score}  stars *--", over);
        // No interstitial follows the first game over; the second game over below shows one.
        Assert.DoesNotContain("ad:", over);
        Assert.Equal(score, PlayerPrefs.GetInt("total_score", 0));

        TestGame.Capture(() => game.Run("click retry"));
        game.Frames(40);
        Assert.False(game.core.mc_GameOver_GUI.gameObject.activeSelf);
        Assert.Equal("0", game.core.score_GUI.text);
        // new Vector3(0, 0, -10).y is 0, so the camera must be back at its start height after
        // retry.
        Assert.Equal(new Vector3(0, 0, -10).y, game.camera.transform.position.y);
        List<Note> song = SongController.GetSong(1)[0].listFirstHand;
        Assert.Equal(song.Take(10).Select(n => n.cod + "_0.5"), Work(game).Select(nd => nd.cod_id));
        Assert.All(Work(game), nd => Assert.False(nd.isUse));

        // A tap on an empty spot: the lane beside the first tile, at its height.
        NodeData first = Work(game)[0];
        var r = game.ScreenRect(first);
        // The tap goes 60 pixels to the right of the tile in lane 0, otherwise 60 to the left, at
        // 10 pixels above y0, so it lands beside the tile at its height.
        string empty = TestGame.Capture(() => game.Run($"tap {(first.way == 0 ? r.x1 + 60 : r.x0 - 60):0} {r.y0 + 10:0}"));
        Assert.Equal(new[] { "sound: GAMEOVER" }, TestGame.Lines(empty));
        Assert.True(Exists("effect_finger_miss"));
        game.Run("release");
        // The total stays at the first round's score because this round scored 0, and this second
        // game over brings the interstitial.
        string second = TestGame.Capture(() => game.Frames(130));
        Assert.False(Exists("effect_finger_miss"));
        Assert.Contains("ad: interstitial shown", second);
        Assert.Contains($"game over  Ode to Joy  score 0  total {score}  stars *--", TestGame.Look(game));

        // Back in the menu, the song shows the star it earned, and no tiles remain in work.
        TestGame.Capture(() => game.Run("click menu"));
        game.Frames(40);
        string menu = TestGame.Look(game);
        Assert.Contains($"menu  total {score}", menu);
        Assert.Contains("#1 Ode to Joy - L. van Beethoven  price 0  Play  stars *--", menu);
        Assert.DoesNotContain("play  score", menu);
        Assert.Empty(Work(game));
    }
}
