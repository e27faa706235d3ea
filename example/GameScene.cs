/*
 * Builds the game's whole scene by hand, then turns typed commands into input, frames and printed
 * views of the screen. The constructor makes every object through Obj and Ui and wires the
 * scripts' fields directly. Fields it cannot reach directly, such as the private ads store panel
 * and the views' Text, Image and GameObject fields, are set by reflection. All of this happens
 * before Engine.LoadScene registers the roots and wakes them. Run parses one command and drives
 * Input and Frames. Click checks the rows kept in rows and the actions kept in buttons, and Look
 * prints the active panels, the on-screen tiles from tiles and the ratings. The quit flag, set by
 * Application.quitting, stops both Frames and Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: builds the scene that Unity would load (every object, link, pool, prefab and store
/// price the scripts use), steps it at 60 frames a second and takes the typed commands.
/// </summary>
public class GameScene
{
    public readonly Core core;
    public readonly Camera camera;
    /// <summary>
    /// Every pooled tile made by Tile, in creation order; Look filters them by their screen
    /// rectangle.
    /// </summary>
    public readonly List<NodeData> tiles = new List<NodeData>();
    /// <summary>
    /// All nine song rows, both the seven shown ones and the two buffer ones; Click and Look search
    /// them.
    /// </summary>
    public readonly List<SongItem> rows = new List<SongItem>();
    /// <summary>
    /// Button name mapped to its object and action; Click fires the action only while that object
    /// is activeInHierarchy.
    /// </summary>
    readonly Dictionary<string, (GameObject button, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();
    readonly Text fps_txt;
    /// <summary>
    /// Set by the Application.quitting handler; once true, Frames stops stepping and Run returns
    /// false.
    /// </summary>
    bool quit;

    public GameScene()
    {
        Application.quitting += () => quit = true;

        GameObject cam = Obj("Main Camera", null, 0, 0, typeof(Camera), typeof(MoveCamera));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -10);
        camera = cam.GetComponent<Camera>();
        MoveCamera move = cam.GetComponent<MoveCamera>();
        for (int b = 0; b < 2; b++)
        {
            // Two backgrounds stacked 9.83 units apart (b=0 at y 0, b=1 at y 9.83); the next line
            // moves them to z 1, behind the tiles at z 0.
            GameObject bg = Obj("background_" + b, null, 0, b * 9.83f, typeof(SpriteRenderer), typeof(BoxCollider2D));
            bg.transform.localPosition = new Vector3(0, b * 9.83f, 1);
            bg.layer = 8;
            bg.GetComponent<BoxCollider2D>().size = new Vector2(6, 10);
            move.listBgs.Add(bg.transform);
            // Three border sprites per background, at x -1.5, 0 and 1.5 from (i - 1) * 1.5.
            for (int i = 0; i < 3; i++)
            {
                (b == 0 ? move.listBgs_borders_1 : move.listBgs_borders_2).Add(Obj("border", bg.transform, (i - 1) * 1.5f, 0, typeof(SpriteRenderer)).transform);
            }
        }

        GameObject map = Obj("PlayMap", null, 0, 0, typeof(PlayMap));
        PlayMap playMap = map.GetComponent<PlayMap>();
        for (int i = 0; i < 3; i++)
        {
            playMap.listPokemonsSprites.Add(new Sprite { name = "tile_" + i });
        }
        // Pool: 12 tiles of each of five kinds gives 60 plain tiles; the 40 single-slot bonus "L"
        // tiles below bring listNodesBuffer to 100.
        foreach (string kind in new[] { "L", "M", "K", "KL", "J" })
        {
            for (int i = 0; i < 12; i++) playMap.listNodesBuffer.Add(Tile(kind, false, map.transform));
        }
        for (int i = 0; i < 40; i++) playMap.listNodesBuffer.Add(Tile("L", true, map.transform));

        GameObject canvas = Ui("Canvas", null, 0, 0);
        GameObject menuObj = Ui("Menu", canvas.transform, 0, 0, typeof(Menu_GUI));
        Menu_GUI menu = menuObj.GetComponent<Menu_GUI>();
        // The content starts at y 480; Scroll never drags it below that and InView subtracts it.
        menu.content_screoll_ui = (RectTransform)Ui("Content", menuObj.transform, 0, 480).transform;
        // Nine rows, all starting at y 500; the first seven go to listSongItems, the last two to
        // listBufferSongItems.
        for (int i = 0; i < 9; i++)
        {
            GameObject row = Ui("SongItem", menu.content_screoll_ui, 0, 500, typeof(SongItem));
            SongItem si = row.GetComponent<SongItem>();
            Link(si);
            rows.Add(si);
            (i < 7 ? menu.listSongItems : menu.listBufferSongItems).Add(si);
        }
        menu.song_item_ui = rows[0].gameObject;
        GameObject adsStore = Ui("AdsStore", menuObj.transform, 0, 0);
        adsStore.SetActive(false);
        // ads_store_obj is private, so it is set by reflection; if the field did not exist,
        // GetField would return null and SetValue would throw.
        typeof(Menu_GUI).GetField("ads_store_obj", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, adsStore);

        GameObject coreObj = Obj("Core", null, 0, 0, typeof(Core));
        core = coreObj.GetComponent<Core>();
        core.mc_MoveCamera = move;
        core.mc_PlayMap = playMap;
        core.mc_Menu_GUI = menu;
        // TotalScore is a child of the menu, so it hides with the menu.
        core.total_score_GUI = Ui("TotalScore", menuObj.transform, 0, 350, typeof(Text)).GetComponent<Text>();
        core.score_GUI = Ui("Score", canvas.transform, 0, 4.5f, typeof(Text)).GetComponent<Text>();
        // Look treats an active Score as play mode; the Stars made under it hide with it.
        core.score_GUI.gameObject.SetActive(false);
        core.mc_Stars_GUI = Ui("Stars", core.score_GUI.transform, 0, 0, typeof(Stars_GUI)).GetComponent<Stars_GUI>();
        // Six images at x 0 to 5: indexes 0-2 are stars and 3-5 are crowns, which is how Look
        // splits the HUD string.
        for (int i = 0; i < 6; i++)
        {
            core.mc_Stars_GUI.listStars.Add(Ui(i < 3 ? "star" : "crown", core.mc_Stars_GUI.transform, i, 0, typeof(Image)).GetComponent<Image>());
        }
        GameObject gameOver = Ui("GameOver", canvas.transform, 0, 0, typeof(GameOver_GUI));
        core.mc_GameOver_GUI = gameOver.GetComponent<GameOver_GUI>();
        Link(core.mc_GameOver_GUI);
        gameOver.SetActive(false);
        core.endless = Ui("Endless", canvas.transform, 0, 0, typeof(Text));
        core.endless.SetActive(false);
        core.sp_fader = Ui("Fader", canvas.transform, 0, 0, typeof(Image)).GetComponent<Image>();
        // Alpha 0 leaves the fader fully transparent; Look prints this alpha.
        core.sp_fader.color = new Color(0, 0, 0, 0);
        // Songs 1-3 are free; ids past the list take the last price.
        int[] prices = { 0, 0, 0, 200, 400, 600, 800, 1000 };
        for (int i = 0; i < prices.Length; i++)
        {
            // id_item is i + 1, so song 4 costs 200 and song 8 costs 1000.
            core.listStoreDatas.Add(new StoreData { id_item = i + 1, price_item = prices[i] });
        }
        // These three objects are neither parented nor passed to LoadScene, so they stay
        // unregistered; Object.Instantiate clones them into the scene, registering and waking the
        // copy.
        core.effect_bonus = new GameObject("effect_bonus", typeof(LampAnim));
        core.effect_finger_miss = new GameObject("effect_finger_miss", typeof(ParticleSystem), typeof(FXAutoDestroy));
        core.effect_note_miss = new GameObject("effect_note_miss", typeof(ParticleSystem), typeof(FXAutoDestroy));
        // Parked at x -7; unlike the effect objects above, these three are passed to LoadScene as
        // roots.
        core.num_effect_3 = Obj("+3", null, -7, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        core.num_effect_5 = Obj("+5", null, -7, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        core.num_effect_7 = Obj("+7", null, -7, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        // Each button is a child of its panel, so it clicks only while that panel is active; the
        // ads store and game-over panels start hidden.
        Button("like", menuObj, core.Like_btn);
        Button("more", menuObj, core.MoreGame_btn);
        Button("share", menuObj, core.SocialShare_btn);
        Button("adsopen", menuObj, menu.OpenAds_Store);
        Button("removead", adsStore, core.RemoveAd_btn);
        Button("adsclose", adsStore, menu.CloseAds_Store);
        Button("retry", gameOver, core.Ratry_btn);
        Button("menu", gameOver, core.BackTomenu_btn);

        GameObject fps = Ui("FPS", canvas.transform, 0, 0, typeof(Text), typeof(FPSCounter));
        fps_txt = fps.GetComponent<Text>();
        fps.GetComponent<FPSCounter>().fps_txt = fps_txt;

        // LoadScene clears any earlier scene, registers each root with all its children and wakes
        // the active ones, so every tile, row and button gets in through map, canvas and coreObj.
        Engine.LoadScene(cam, move.listBgs[0].gameObject, move.listBgs[1].gameObject, map, canvas, coreObj,
            core.num_effect_3.gameObject, core.num_effect_5.gameObject, core.num_effect_7.gameObject,
            new GameObject("SaveManager", typeof(SaveManager)), new GameObject("Sound", typeof(AudioSource), typeof(SoundController)));
        // The game opens and runs for a second before the player's first command.
        Frames(60);
    }

    /// <summary>Runs one typed command; false once the program ends.</summary>
    public bool Run(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless; Arg returns "" past the end,
        // and a missing number then makes Parse throw FormatException, caught below.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string Arg(int i) => i < w.Length ? w[i] : "";
        try
        {
            switch (Arg(0))
            {
                // A blank line does nothing, but Run still returns !quit.
                case "": break;
                case "frames": Frames(int.Parse(Arg(1))); break;
                case "tap":
                    // Invariant culture makes "1.5" parse the same in every locale; the press
                    // lasts one frame, then stays until release.
                    Input.Press(new Vector2(float.Parse(Arg(1), CultureInfo.InvariantCulture), float.Parse(Arg(2), CultureInfo.InvariantCulture)));
                    Frames(1);
                    break;
                case "release": Input.Release(); Frames(1); break;
                case "scroll": Scroll(float.Parse(Arg(1), CultureInfo.InvariantCulture)); break;
                case "click": Click(Arg(1), Arg(2)); break;
                // Enum.Parse is case-sensitive; an unknown key name throws ArgumentException and
                // prints the usage line.
                case "key": Input.PressKey(Enum.Parse<KeyCode>(Arg(1))); Frames(1); break;
                case "look": Look(); break;
                case "quit": return false;
                // Any unknown word prints the usage line, through the catch below.
                default: throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("commands: frames N | tap X Y | release | scroll Y | click NAME [ID] | key Escape | look | quit");
        }
        return !quit;
    }

    public void Frames(int count)
    {
        // A count of 0 or less runs no frame; a quit during the loop stops it early.
        for (int i = 0; i < count && !quit; i++) Engine.Frame();
    }

    /// <summary>
    /// Drags the song list's content to y, firing its scroll handler on the way; like a ScrollRect it
    /// keeps the content, one 200-unit row per song, within the seven rows that show.
    /// </summary>
    void Scroll(float y)
    {
        RectTransform content = core.mc_Menu_GUI.content_screoll_ui;
        // The upper limit adds 200 per song past the seventh; 10 songs give y from 480 to 1080.
        y = Math.Clamp(y, 480, 480 + Math.Max(0, SongController.listLoadedSongDatas.Count - 7) * 200);
        while (content.gameObject.activeInHierarchy && content.anchoredPosition.y != y)
        {
            // Moves at most 50 units per step and calls OnScrollViewChange after each, so from 480
            // to 600 the handler sees 530, 580 and 600.
            float step = Math.Clamp(y - content.anchoredPosition.y, -50, 50);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + step);
            core.mc_Menu_GUI.OnScrollViewChange(content.anchoredPosition);
        }
    }

    /// <summary>A click reaches a button only while it shows: its row in view, its panel active.</summary>
    void Click(string name, string id)
    {
        foreach (SongItem si in rows)
        {
            // The id is compared as text, and a row must be in view; a name with no id matches no
            // row and falls through to the buttons.
            if (si.id_song.ToString() != id || !InView(si)) continue;
            if (name == "play" && si.play_btn.activeInHierarchy) { si.PlaySong(); Frames(1); return; }
            if (name == "buy" && si.buy_btn.activeInHierarchy) { si.OpenSong(); Frames(1); return; }
        }
        if (buttons.TryGetValue(name, out var b) && b.button.activeInHierarchy)
        {
            b.click();
            Frames(1);
            return;
        }
        // Trim drops the trailing space when no id was given.
        Console.WriteLine("no " + (name + " " + id).Trim() + " button on screen");
    }

    /// <summary>The list shows seven 200-unit rows below the content's start.</summary>
    bool InView(SongItem si)
    {
        // Distance of the row below the list's top: content at 480 with a row at -100 gives y =
        // -100 (shown), while a row still at 500 gives 500 (hidden).
        float y = ((RectTransform)si.transform).anchoredPosition.y + core.mc_Menu_GUI.content_screoll_ui.anchoredPosition.y - 480;
        // -1400 is seven rows of 200 units.
        return si.gameObject.activeInHierarchy && y < 0 && y > -1400;
    }

    /// <summary>A tile's rectangle in screen pixels, origin bottom-left.</summary>
    public (float x0, float y0, float x1, float y1) ScreenRect(NodeData nd)
    {
        Bounds b = nd.GetComponent<BoxCollider2D>().bounds;
        // Both corners of the collider's world bounds are projected through the camera.
        Vector3 min = camera.WorldToScreenPoint(b.min), max = camera.WorldToScreenPoint(b.max);
        return (min.x, min.y, max.x, max.y);
    }

    void Look()
    {
        if (core.mc_Menu_GUI.gameObject.activeInHierarchy)
        {
            Console.WriteLine("menu  total " + core.total_score_GUI.text + "  buttons: like more share adsopen");
            List<SongItem> shown = rows.FindAll(InView);
            // Sorted by descending y, so rows print top to bottom.
            shown.Sort((p, q) => q.transform.localPosition.y.CompareTo(p.transform.localPosition.y));
            foreach (SongItem si in shown)
            {
                Console.WriteLine($"  #{si.songNumber.text} {si.songName.text} - {si.songDesc.text}  price {si.songPrice.text}  {(si.play_btn.activeSelf ? "Play" : "Buy")}  {Rating(si)}");
            }
            // The removead button shows only while the ads store panel is active.
            if (buttons["removead"].button.activeInHierarchy) Console.WriteLine("ads store  buttons: removead adsclose");
        }
        if (core.score_GUI.gameObject.activeInHierarchy)
        {
            string hud = "";
            // Six characters, one per image: the first three are the stars, the last three the
            // crowns.
            foreach (Image img in core.mc_Stars_GUI.listStars) hud += img.enabled ? "*" : "-";
            Console.WriteLine($"play  score {core.score_GUI.text}  stars {hud.Substring(0, 3)} crowns {hud.Substring(3)}");
            // A tile is listed when its rectangle overlaps the screen at all, even partly.
            List<NodeData> shown = tiles.FindAll(nd => { var r = ScreenRect(nd); return r.x1 > 0 && r.x0 < Screen.width && r.y1 > 0 && r.y0 < Screen.height; });
            // Ascending world y, so the lowest tile prints first.
            shown.Sort((p, q) => p.tr.position.y.CompareTo(q.tr.position.y));
            foreach (NodeData nd in shown)
            {
                var r = ScreenRect(nd);
                Console.WriteLine($"  {nd.cod_id}{(nd.isBonus ? " bonus" : "")} lane {nd.way} {(nd.isUse ? "used" : "new")}  x {r.x0:0}..{r.x1:0} y {r.y0:0}..{r.y1:0}");
            }
        }
        if (core.endless.activeInHierarchy) Console.WriteLine("ENDLESS MODE");
        GameOver_GUI over = core.mc_GameOver_GUI;
        if (over.gameObject.activeInHierarchy)
        {
            Console.WriteLine($"game over  {over.songName_txt.text}  score {over.score_txt.text}  total {over.total_score_txt.text}  {Rating(over)}  buttons: retry menu");
        }
        Console.WriteLine($"fps {fps_txt.text}  fader {core.sp_fader.color.a:0.00}");
    }

    /// <summary>Lit stars, or lit crowns once the crown row shows, of a song row or the game-over panel.</summary>
    static string Rating(Component c)
    {
        // The component must have public Image fields corona_1_off and star_N_on or corona_N_on
        // for N 1-3; a missing one makes GetField return null and GetValue throw.
        Image F(string n) => (Image)c.GetType().GetField(n).GetValue(c);
        // Crowns are shown once the corona_1_off object is active itself.
        string kind = F("corona_1_off").gameObject.activeSelf ? "corona" : "star";
        string lit = "";
        for (int i = 1; i <= 3; i++) lit += F(kind + "_" + i + "_on").enabled ? "*" : "-";
        return (kind == "star" ? "stars " : "crowns ") + lit;
    }

    /// <summary>A pooled tile: pivot at its bottom, 2 units a slot, parked off screen.</summary>
    NodeData Tile(string kind, bool bonus, Transform parent)
    {
        // K takes 2 slots, KL 3 and J 4, and every other kind 1; a J tile is therefore 8 units
        // tall.
        int slots = kind == "K" ? 2 : kind == "KL" ? 3 : kind == "J" ? 4 : 1;
        float h = 2f * slots;
        GameObject go = Obj(kind + "_0.5", parent, -7, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(NodeData));
        go.tag = "Note";
        go.layer = 8;
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        box.size = new Vector2(1.33f, h);
        // The collider's offset of half its height puts its bottom edge at the tile's origin, and
        // top_point at the top.
        box.offset = new Vector2(0, h / 2);
        NodeData nd = go.GetComponent<NodeData>();
        nd.cod_id = kind + "_0.5";
        nd.isBonus = bonus;
        nd.top_point = Obj("top_point", go.transform, 0, h).transform;
        if (slots == 1)
        {
            // Added disabled, so Engine.Frame calls no Update on it and the sprite does not fade
            // until other code enables it.
            nd.single_hide = go.AddComponent<AnimationUser>();
            nd.single_hide.enabled = false;
        }
        else
        {
            // Multi-slot tiles get a hidden shield and a point at each slot boundary; a J tile has
            // points at 2, 4 and 6.
            nd.slize_top = Obj("slize_top", go.transform, 0, 0.4f).transform;
            nd.shield_slize = Obj("shield", go.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            nd.shield_slize.enabled = false;
            for (int i = 1; i < slots; i++) nd.listSecondHandPoints.Add(Obj("point", go.transform, 0, 2f * i).transform);
        }
        tiles.Add(nd);
        return nd;
    }

    void Button(string name, GameObject panel, Action click)
    {
        // A second button with the same name replaces the first in the dictionary.
        buttons[name] = (Ui(name, panel.transform, 0, 0), click);
    }

    /// <summary>Fills a view's Text, Image and GameObject fields with children named after them.</summary>
    static void Link(Component view)
    {
        // GetFields() returns public fields only; each field of a matching type gets a new child
        // object named after it.
        foreach (FieldInfo f in view.GetType().GetFields())
        {
            if (f.FieldType == typeof(Text)) f.SetValue(view, Ui(f.Name, view.transform, 0, 0, typeof(Text)).GetComponent<Text>());
            if (f.FieldType == typeof(Image)) f.SetValue(view, Ui(f.Name, view.transform, 0, 0, typeof(Image)).GetComponent<Image>());
            if (f.FieldType == typeof(GameObject)) f.SetValue(view, Ui(f.Name, view.transform, 0, 0));
        }
    }

    static GameObject Obj(string name, Transform parent, float x, float y, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Ui(string name, Transform parent, float x, float y, params Type[] components)
    {
        Type[] all = new Type[components.Length + 1];
        // RectTransform goes first in the list; the GameObject constructor then uses it as the
        // transform, in place of a plain Transform.
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Obj(name, parent, x, y, all);
    }
}
