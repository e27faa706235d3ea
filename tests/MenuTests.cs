/*
 * Drives the menu on a fresh save. Each test resets the prefs, sets the point total and opens the
 * game. It then sends commands such as scroll and click through GameScene.Run. It checks the text
 * that TestGame.Look returns, the printed lines that TestGame.Capture catches, and the saved
 * prefs. The tests cover scrolling the song rows, buying songs, removing ads, and the like, more,
 * share and Escape controls.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// NewPrefs runs first so that the total written next goes into the fresh prefs before the game
    /// is opened on them.
    /// </summary>
    static GameScene Open(int points)
    {
        TestGame.NewPrefs();
        PlayerPrefs.SetInt("total_score", points);
        return TestGame.Open();
    }

    [Fact]
    public void ScrollingMovesTheRowsAStepAtATimeAndStopsAtTheLastSong()
    {
        GameScene game = Open(0);
        Menu_GUI menu = game.core.mc_Menu_GUI;

        game.Run("scroll 680");
        string down = TestGame.Look(game);
        Assert.DoesNotContain("#1 ", down);
        Assert.Contains("#8 Row, Row, Row Your Boat - Traditional  price 1000  Buy", down);
        Assert.Equal((7, 2), (menu.listSongItems.Count, menu.listBufferSongItems.Count));

        game.Run("scroll 480");
        string back = TestGame.Look(game);
        Assert.Contains("#1 Ode to Joy", back);
        Assert.DoesNotContain("#8 ", back);

        // A scroll of 5000 overshoots the list, so the content stops at y 1080 with the last song,
        // #10, still in view and #1 to #3 gone.
        game.Run("scroll 5000");
        string end = TestGame.Look(game);
        Assert.DoesNotContain("#3 ", end);
        Assert.Contains("#4 Frere Jacques", end);
        Assert.Contains("#10 Old MacDonald Had a Farm - Traditional  price 1000  Buy", end);
        Assert.Equal(1080, menu.content_screoll_ui.anchoredPosition.y);
    }

    [Fact]
    public void BuyingASongTakesItsPriceOnlyWhenThePointsSufficeAndARestartKeepsIt()
    {
        GameScene game = Open(500);
        // With 500 points, song 5 at 400 is bought and leaves 100, which is short of song 4's
        // price of 200, so song 4 stays unbought.
        TestGame.Capture(() => game.Run("click buy 5"));
        TestGame.Capture(() => game.Run("click buy 4"));
        string menu = TestGame.Look(game);
        Assert.Contains("menu  total 100", menu);
        Assert.Contains("#5 Jingle Bells - J. L. Pierpont  price 400  Play  stars ---", menu);
        Assert.Contains("#4 Frere Jacques - Traditional  price 200  Buy", menu);

        // Opening a second game on the same prefs acts as a restart, so the purchase and the
        // remaining total must come back from the save.
        string restarted = TestGame.Look(TestGame.Open());
        Assert.Contains("menu  total 100", restarted);
        Assert.Contains("#5 Jingle Bells - J. L. Pierpont  price 400  Play", restarted);
    }

    [Fact]
    public void RemovingAdsCosts20000PointsAndKeepsTheAdsStoreClosed()
    {
        // 19999 is one point short of the 20000 price, so removead leaves the ads store open and
        // the total untouched.
        GameScene poor = Open(19999);
        poor.Run("click adsopen");
        TestGame.Capture(() => poor.Run("click removead"));
        Assert.Contains("ads store", TestGame.Look(poor));
        Assert.Equal(19999, StaticUserData.total_score);

        // 25000 minus 20000 leaves 5000, which must also reach the saved total_score. The click
        // prints only its sound, and clicking adsopen again no longer opens the store.
        GameScene game = Open(25000);
        game.Run("click adsopen");
        Assert.Equal(new[] { "sound: MENU_CLICK" }, TestGame.Lines(TestGame.Capture(() => game.Run("click removead"))));
        game.Run("click adsopen");
        string menu = TestGame.Look(game);
        Assert.DoesNotContain("ads store", menu);
        Assert.Contains("menu  total 5000", menu);
        Assert.Equal(5000, PlayerPrefs.GetInt("total_score", 0));
    }

    [Fact]
    public void LikeMoreGamesShareAndEscape()
    {
        GameScene game = Open(150);
        string[] like = TestGame.Lines(TestGame.Capture(() => game.Run("click like")));
        Assert.Equal("sound: MENU_CLICK", like[0]);
        Assert.StartsWith("open url: market://details?id=", like[1]);
        Assert.Equal(new[] { "sound: MENU_CLICK" }, TestGame.Lines(TestGame.Capture(() => game.Run("click more"))));

        string Share()
        {
            string url = TestGame.Capture(() => game.Run("click share")).Trim();
            Assert.StartsWith("open url: mailto:?subject=", url);
            return Uri.UnescapeDataString(url.Substring("open url: mailto:?subject=".Length));
        }
        // The share text follows the current culture, so the culture is switched here and restored
        // in finally so that other tests run on their own culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            string english = Share();
            Assert.StartsWith("My best score&body=My record score", english);
            Assert.EndsWith(" 150", english);
            // A Ukrainian culture is expected to give the Russian text.
            CultureInfo.CurrentCulture = new CultureInfo("uk-UA");
            string russian = Share();
            Assert.StartsWith("Мой рекорд&body=Мой рекорд", russian);
            Assert.EndsWith(" 150", russian);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // Escape in the menu is expected to make Run return false.
        Assert.False(game.Run("key Escape"));
    }
}
