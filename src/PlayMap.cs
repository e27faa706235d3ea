/*
 * Runs a four-lane tap game in which notes from the current song are taken from a pool, stacked
 * upward lane by lane, and returned to the pool as play moves on. InitSizeGame must run first,
 * because every note's x comes from the lane positions it computes. StartGenerate loads the song
 * through SongController and makes ten InitNodeInGame calls; MoveUpNode then places one new note
 * for each regular note it removes. Placement walks verse by verse and, once the song is used up,
 * switches to an arcade mode that replays the song with a rising speed and extra bonus notes.
 * Update turns taps into note clicks or a game over, and every tenth frame ends the round if an
 * unclicked non-bonus note lies along the screen's bottom edge.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class PlayMap : MonoBehaviour
{
[HideInInspector]
    public bool isPlayGame;
    [HideInInspector]
    public bool isGenerateSong;
    [HideInInspector]
    public bool isArcadaMode;

    public List<Sprite> listPokemonsSprites = new List<Sprite>();
    /// <summary>
    /// Idle nodes waiting for reuse; InstanceNode takes nodes from this list and DestroyNode puts
    /// them back.
    /// </summary>
    public List<NodeData> listNodesBuffer = new List<NodeData>();
    /// <summary>
    /// Active nodes in spawn order, with the oldest at index 0 and the node being placed at the
    /// end; InitNodeInGame relies on this order.
    /// </summary>
    public List<NodeData> listNodesInWork = new List<NodeData>();
    [HideInInspector]
    public List<float> listWayPositions = new List<float>();

    [HideInInspector]
    public float size_scale_node = 1f;
    [HideInInspector]
    public string baseBeats = "0.5";

    /// <summary>
    /// Index of the next note within the current verse.
    /// </summary>
    int last_pos_in_song;
    /// <summary>
    /// Key of the current verse in listSongNotes; GetSong keys verses 0, 1, 2 and so on, so this
    /// also counts the verses played.
    /// </summary>
    int last_pos_in_vert;

    /// <summary>
    /// Verses from SongController.GetSong, keyed by position from 0.
    /// </summary>
    Dictionary<int, VerseOf> listSongNotes = new Dictionary<int, VerseOf>();

    /// <summary>
    /// Last clicked node, so repeated hits on it do nothing until a different node is hit.
    /// </summary>
    NodeData select_nodeData;

    /// <summary>
    /// Notes per star: a third of all first-hand notes in the song.
    /// </summary>
    int step_to_stars;

    /// <summary>
    /// Progress toward the next star, raised by UpCurrentClickTile and reset each time a star is
    /// given.
    /// </summary>
    int curent_iterator_for_stars;
    //аркадный режим
    float acrade_accelerator;
    /// <summary>
    /// Frame counter that limits the bottom-edge check to every tenth frame.
    /// </summary>
    int count_chack;
    /// <summary>
    /// Counts game overs; f_InterShow is called on every second one.
    /// </summary>
    public int ads_iteraor;
    /// <summary>
    /// Length of the current run of consecutive M_0.5 notes, used to pair them side by side.
    /// </summary>
    int count_m_code;
    private void Awake()
    {
    }
    /// <summary>
    /// InitSizeGame appends to listWayPositions, so it runs once here and must finish before any
    /// note is placed.
    /// </summary>
    void Start()
    {
        //Добавляем дороги и рассчитываем размер нодА
        InitSizeGame();
    }

    void Update()
    {
        // Nothing is processed between rounds, that is before StartGenerate and after GameOver.
        if (!isGenerateSong)
        {
            return;
        }
        //Если есть касания по тачи
        if (Input.touchCount > 0)
        {
            Touch[] ts = Input.touches;
            for (int i = 0; i < ts.Length; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Only the first frame of each touch counts, so holding a finger down does not
                // click again.
                if (touch.phase == TouchPhase.Began)
                {
					Vector3 wp = Camera.main.ScreenToWorldPoint(ts[i].position);
					// Tests only the touched point, with zero direction and distance, against
					// layer 8, the layer the notes are on.
					int mask = 1 << 8;
					RaycastHit2D hit = Physics2D.Raycast(new Vector2(wp.x, wp.y), Vector2.zero, 0, mask);
                    if (hit.collider == null)
                    {
                        // A touch that hits nothing on layer 8 is skipped; the remaining touches
                        // are still processed and the round does not end.
                        continue;
                    }
                    //Если попали в ноту
                    if (hit.collider.CompareTag("Note"))
                    {
                        //Находим её данные
                        NodeData nd = hit.collider.GetComponent<NodeData>();

                        if (nd != null)
                        {
                            //Запоминаем текущую ноду нажатую и вызываем функцию клика
                            if (select_nodeData != nd)
                            {
                                select_nodeData = nd;
                                select_nodeData.MouseClick();
                            }
                        }
                    }
                    else
                    {
                        // A touch on a layer-8 object that is not tagged Note counts as a wrong
                        // tap: it spawns the miss effect at the finger and ends the round.
                        Instantiate(Core.GetInstance().effect_finger_miss, new Vector3(wp.x, wp.y), Quaternion.identity);
                        GameOver();
                    }
                }
            }
        }
        if (isPlayGame)
        {
            // The counter returns early on counts 1 to 9 and resets at 10, so the RaycastAll runs
            // once every ten frames.
            count_chack++;
            if (count_chack < 10)
            {
                return;
            }
            count_chack = 0;
		// Casts along the bottom edge of the screen, from the world point of screen (0,0), 100
		// units to the right.
		Vector3 mp = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		int mask1 = 1 << 8;
		RaycastHit2D[] hit1 = Physics2D.RaycastAll(new Vector2(mp.x, mp.y), Vector2.right, 100f,mask1);
            if (hit1.Length == 0)
            {
                return;
            }
            foreach (RaycastHit2D h1 in hit1)
            {
                NodeData nd = h1.collider.GetComponent<NodeData>();
                if (nd != null)
                {
                    // A note that reaches this line unclicked (isUse false) ends the round; bonus
                    // notes may pass the line.
                    if (!nd.isUse && !nd.isBonus)
                    {
                        Instantiate(Core.GetInstance().effect_note_miss, new Vector3(nd.tr.position.x, mp.y), Quaternion.identity);
                        GameOver();
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Plays the game-over sound, hides the endless object, stops the camera and blocks input at
    /// once, then shows the game-over screen 2 seconds later through WaitToGameOver.
    /// </summary>
    public void GameOver()
    {
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.GAMEOVER);
        Core.GetInstance().endless.SetActive(false);
        Core.GetInstance().mc_MoveCamera.Stop();
        isGenerateSong = false;
        Invoke("WaitToGameOver", 2f);
    }

    void WaitToGameOver()
    {
        Core.GetInstance().mc_GameOver_GUI.gameObject.SetActive(true);
        Core.GetInstance().mc_GameOver_GUI.InitGameOver();
        // Invoke with zero delay defers the f_InterShow counter instead of running it inside this
        // call.
        Invoke("IntersistentShowAtWait", 0);
    }

    public void IntersistentShowAtWait()
    {
        // The counter goes 1, then 2; on 2 it resets to 0 and calls f_InterShow.
        ads_iteraor++;
        if (ads_iteraor >1)
        {
            ads_iteraor = 0;
            C_ManagerDradetec.f_InterShow();
        }
    }

    /// <summary>
    /// Resets the camera and returns every node to the pool, then generates the song currently
    /// selected in Core from its start.
    /// </summary>
    public void Restart()
    {
        ClearMap();
        StartGenerate();
    }

    public void ClearMap()
    {
        Core.GetInstance().mc_MoveCamera.ReposCamera();
        int i = 0;
        // i stays 0 because DestroyNode removes index 0 on each pass, so the loop ends when
        // listNodesInWork is empty.
        while (i < listNodesInWork.Count)
        {
            DestroyNode(listNodesInWork[i]);
        }
    }
    /// <summary>
    /// Инит размера
    /// </summary>
    void InitSizeGame()
    {
        //Делим ширину по разделителю нот
        //Так как разделителей 4 = ширина /4 ,камера контролирует все экранные координаты
        float part_width_accept = Screen.width / 4f;

        //Смещение точки для поиска регулярной точки
        float w_offset = part_width_accept / 2;

        //Смещение линии для поиска
        Vector3 M_1 = Camera.main.ScreenToWorldPoint(new Vector3(part_width_accept, 0, 0));
        // M_1.x - L_0.x is one lane's width in world units, and size_scale_node works out to 1.1 ×
        // that width / 1.465; for example, a lane 1.2 units wide gives about 0.90.
        Vector3 L_0 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));

        //Длина в 1.4 условная(В реальности по пиксельной длине деления для иициализации)
        float size_to_part = (M_1.x - L_0.x) * 100f / (1.465f);
        //Размер ноды базовой высоты
        size_scale_node = (1.1f) * (size_to_part / 100);

        //Добавляем пути в лист путей
        Vector3 M_1_first = Camera.main.ScreenToWorldPoint(new Vector3(w_offset, 0, 0));
        // Lane centres lie at 1/8, 3/8, 5/8 and 7/8 of the screen width; on a 1080-pixel screen
        // these are 135, 405, 675 and 945 pixels, converted here to world x.
        listWayPositions.Add(M_1_first.x);

        Vector3 M_1_second = Camera.main.ScreenToWorldPoint(new Vector3(w_offset * 3, 0, 0));
        listWayPositions.Add(M_1_second.x);

        Vector3 M_1_third = Camera.main.ScreenToWorldPoint(new Vector3(w_offset * 5, 0, 0));
        listWayPositions.Add(M_1_third.x);

        Vector3 M_1_fourth = Camera.main.ScreenToWorldPoint(new Vector3(w_offset * 7, 0, 0));
        listWayPositions.Add(M_1_fourth.x);

        //Тут еще задал для кровых бордюров координаты relative камеры
        Transform _tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_1[0];
        // In both border lists, only index 0 is moved, to the world x of the first lane divider,
        // and index 2, to the negative of that x.
        _tr.position = new Vector3(M_1.x, _tr.position.y, _tr.position.z);
        _tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_1[2];
        _tr.position = new Vector3(-M_1.x, _tr.position.y, _tr.position.z);

        _tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_2[0];
        _tr.position = new Vector3(M_1.x, _tr.position.y, _tr.position.z);

        _tr = Core.GetInstance().mc_MoveCamera.listBgs_borders_2[2];
        _tr.position = new Vector3(-M_1.x, _tr.position.y, _tr.position.z);

        // These borders stay hidden until StartGenerate shows them.
        for (int j = 0; j < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; j++)
        {
            Core.GetInstance().mc_MoveCamera.listBgs_borders_1[j].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Первичный расчет Ноты
    /// </summary>
    public void StartGenerate()
    {
        last_pos_in_song = 0;
        last_pos_in_vert = 0;
        // Cleared so that the first tap of a new round is never ignored as a repeat.
        select_nodeData = null;
        isGenerateSong = true;
        // A restart leaves arcade mode and drops its speed bonus.
        isArcadaMode = false;
        acrade_accelerator = 0;
        Core.GetInstance().endless.SetActive(false);
        //Получаем и превращаем в данные песню
        listSongNotes = SongController.GetSong(Core.GetInstance().current_song_id);

        int max_count_sum_nodes = 0;

        //Считаем все ноды-и это суммируем
        foreach (KeyValuePair<int, VerseOf> pair_baseBeats in listSongNotes)
        {
            // For example, 90 first-hand notes give a step_to_stars of 30; a song with fewer than
            // 3 notes gives 0.
            max_count_sum_nodes += pair_baseBeats.Value.listFirstHand.Count;
        }
        //Общее количество деленое на три(Количество звезд)
        step_to_stars = max_count_sum_nodes / 3;
        //Текущий итератор
        curent_iterator_for_stars = 0;
        //Скорость перемещения земли
        Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed);
        Core.GetInstance().mc_Stars_GUI.RestartStars();

        // Places ten notes ahead; after this, MoveUpNode adds one note at a time.
        for (int i = 0; i < 10; i++)
        {
            InitNodeInGame();
        }

        //Забордюренные очереди
        for (int j = 0; j < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; j++)
        {
            Core.GetInstance().mc_MoveCamera.listBgs_borders_1[j].gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Подчищщаем данные и спавним новую ноту
    /// </summary>
    public void MoveUpNode(NodeData _nd = null)
    {
        bool isBonus = false;
        if (_nd == null)
        {
            // Without an argument, the oldest active node (index 0) is removed.
            isBonus = listNodesInWork[0].isBonus;
            DestroyNode(listNodesInWork[0]);
        }
        else
        {
            isBonus = _nd.isBonus;
            DestroyNode(_nd);
        }
        // Each removed regular note is replaced, which keeps the number of regular notes steady;
        // bonus notes are not replaced, so the 30 arcade bonuses are used up.
        if (!isBonus)
        {
            InitNodeInGame();
        }
    }
    void EndlessDisable()
    {
        Core.GetInstance().endless.SetActive(false);
    }
    void EndlessEnable()
    {
        // Shows the endless object for one second, then EndlessDisable hides it.
        Core.GetInstance().endless.SetActive(true);
        Invoke("EndlessDisable", 1f);
    }
    public void UpCurrentClickTile()
    {
        // InitNodeInGame compares this counter with step_to_stars when deciding to give a star.
        curent_iterator_for_stars++;
    }

    /// <summary>
    /// Задаем ноде параметры
    /// </summary>
    void InitNodeInGame()
    {
        //КОстыль разделения списка разных скоростей на подсписки по скорости
        if (last_pos_in_vert < listSongNotes.Count)
        {
            //Если набили нод на всю последовательность(ту которая в вертикальном(ключе) прекращаем
            if (listSongNotes[last_pos_in_vert].listFirstHand.Count == last_pos_in_song)
            {
                // A verse is finished: move to the first note of the next verse. This happens on
                // the call after the verse's last note; a 20-note verse places notes 0 to 19 on
                // calls 1 to 20, and call 21 moves to verse 1 and places its first note.
                last_pos_in_song = 0;
                last_pos_in_vert++;
            }
        }
        // Past the last verse, play restarts at verse 0. The first time, this switches to arcade
        // mode and places 30 bonus notes in place of a regular note. In arcade mode this call
        // places nothing, and the next call replays the song from the start.
        if (last_pos_in_vert == listSongNotes.Count)
        {
            last_pos_in_vert = 0;
            last_pos_in_song = 0;
            if (isArcadaMode)
            {
                return;
            }
            isArcadaMode = true;
            for (int i = 0; i < 30; i++)
            {
                BonusInitNodeInGame();
            }
            return;
        }

        // baseBeats must be set before InstanceNode runs, because it uses baseBeats to map a U
        // code to the L node of the same beat; for example, code M with base 0.5 asks for M_0.5.
        baseBeats = listSongNotes[last_pos_in_vert].baseBeats;
        NodeData nd = InstanceNode(listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song].cod + "_" + baseBeats);
        if (nd.cod_id == "M_0.5" || nd.cod_id == "L_0.5")
        {
            // Short and long notes of beat 0.5 get a random sprite from the sprite list.
            nd.spr.sprite = listPokemonsSprites[UnityEngine.Random.Range(0, listPokemonsSprites.Count)];
        }
        //Координаты
        float _base_height = -1;
        // These defaults apply while fewer than two nodes are active: height -1, and only lane 0
        // excluded, so lanes 1 to 3 are possible.
        int _old_position = 0;
        int second_way = 0;

        //Если у нас есть дороги в памяти
        if (listNodesInWork.Count > 1)
        {
            //Базовая высота + запись тематика с предыдущей ноты
            NodeData _pr_nd = listNodesInWork[listNodesInWork.Count - 2];
            // The new node is already last in listNodesInWork, so Count - 2 is the previous node;
            // the new node stacks on that node's top point.
            _base_height = _pr_nd.top_point.position.y;
            _old_position = _pr_nd.way;
            // By default the only rule is that the lane must differ from the previous node's lane.
            second_way = _old_position;

            //Также козыркуем при большой частоте тем-делаем расширение между M_0.5
            if (nd.cod_id == "M_0.5")
            {
                count_m_code++;
            }
            if (nd.cod_id != "M_0.5")
            {
                count_m_code = 0;
            }
            // Consecutive M_0.5 notes are paired: the second note of a pair takes the previous
            // node's own height instead of its top. In a run M, M, M, M the counter goes 1, 2, 3
            // (reset to 1), 2, so notes 1 and 2 share a row, note 3 starts a new row and note 4
            // joins it.
            if (_pr_nd.cod_id == "M_0.5" && nd.cod_id == "M_0.5")
            {
                if (count_m_code != 3)
                {
                    _base_height = _pr_nd.tr.position.y;
                }
                else
                {
                    count_m_code = 1;
                }
                //Если мы не одни, то берем не только предыдущую ноту но и погодку ВИНДЕ
                if (listNodesInWork.Count > 2)
                {
                    // Also excluding the node two back keeps a paired note out of its partner's
                    // lane and out of the lane below, and keeps a new row out of both lanes of the
                    // pair beneath it.
                    NodeData _pr_pr_nd = listNodesInWork[listNodesInWork.Count - 3];
                    second_way = _pr_pr_nd.way;
                }
            }
            if (listNodesInWork.Count > 2)
            {
                // The first note after an M_0.5 avoids the lanes of both that note and the node
                // before it.
                if (_pr_nd.cod_id == "M_0.5" && nd.cod_id != "M_0.5")
                {
                    NodeData _pr_pr_nd = listNodesInWork[listNodesInWork.Count - 3];
                    second_way = _pr_pr_nd.way;
                }
            }
        }

        int pos = GetRandomWay(_old_position, second_way);
        nd.way = pos;
        //Спавним в ругу
        nd.tr.position = new Vector3(listWayPositions[pos], _base_height, nd.tr.position.z);
        nd.mc_Note = listSongNotes[last_pos_in_vert].listFirstHand[last_pos_in_song];
        nd.InithandPoints();

        // Advanced only after placing, so it always points at the next note to place.
        last_pos_in_song++;
        // && binds tighter than ||. Outside arcade mode, a star is given once progress + 2 reaches
        // step_to_stars; in arcade mode, only while fewer than 6 stars are held. For example, with
        // step_to_stars at 30, progress of 28 gives a star.
        if (curent_iterator_for_stars + 2 >= step_to_stars && !isArcadaMode || isArcadaMode && Core.GetInstance().mc_Stars_GUI.GetCurrentStars() < 6 && curent_iterator_for_stars + 2 >= step_to_stars)
        {
            curent_iterator_for_stars = 0;
            Core.GetInstance().mc_Stars_GUI.StarsInit();
        }
        // With exactly three stars and progress at 0, as right after the third star is given, the
        // endless object appears after 5 seconds and the firework sound plays after 3 seconds.
        if (Core.GetInstance().mc_Stars_GUI.GetCurrentStars() == 3)
        {
            if (curent_iterator_for_stars == 0)
            {
                Invoke("EndlessEnable", 5f);
                Invoke("SoundBonus", 3f);
            }
        }
        if (isArcadaMode)
        {
            // Each arcade note adds 0.02 to the verse speed, so after 50 notes the camera runs 1.0
            // faster than the verse's own speed.
            acrade_accelerator += 0.02f;
            Core.GetInstance().mc_MoveCamera.SetSpeedBeats(listSongNotes[last_pos_in_vert].speed + acrade_accelerator);
        }
    }

    void SoundBonus()
    {
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.FIREWORK);
    }

    /// <summary>
    /// Спавн Бонусной ноты
    /// </summary>
    void BonusInitNodeInGame()
    {
        // Takes an L_0.5 node from the bonus nodes (isBonus true); these are skipped by the miss
        // check and are not replaced by MoveUpNode.
        NodeData nd = InstanceNode("L_0.5", true);
        //Координаты
        float _base_height = -1;
        int _old_position = 0;
        int second_way = 0;

        //Если у нас есть дороги в памяти
        if (listNodesInWork.Count > 1)
        {
            //Базовая высота + запись тематика с предыдущей ноты
            NodeData _pr_nd = listNodesInWork[listNodesInWork.Count - 2];
            // Stacks on the previous node and avoids the lanes of the two nodes before it, as a
            // regular note after an M_0.5 pair does.
            _base_height = _pr_nd.top_point.position.y;
            _old_position = _pr_nd.way;
            second_way = _old_position;
            count_m_code++;
            if (listNodesInWork.Count > 2)
            {
                NodeData _pr_pr_nd = listNodesInWork[listNodesInWork.Count - 3];
                second_way = _pr_pr_nd.way;
            }
        }

        int pos = GetRandomWay(_old_position, second_way);
        nd.way = pos;
        //Спавним в ругу
        nd.tr.position = new Vector3(listWayPositions[pos], _base_height, nd.tr.position.z);
    }
    /// <summary>
    /// Спавн очередной ноды-выбор
    /// </summary>
    /// <param name="_length_id"></param>
    NodeData InstanceNode(string _length_id, bool isBonusActive = false)
    {
        // "U" marks a note with no explicit code and takes the long variant of the current base
        // beat; the caller has joined the base beat to it.
        if (_length_id == "U_" + baseBeats)
        {
            _length_id = "L_" + baseBeats;
        }
        //Спавниться нода определенной длинны
        NodeData nd = null;
        // When several idle nodes match, the last one in the buffer is taken; if none match, nd
        // stays null and null is returned.
        foreach (NodeData _nd in listNodesBuffer)
        {
            if (_nd.cod_id == _length_id && _nd.isBonus == isBonusActive)
            {
                nd = _nd;
            }
        }
        if (nd != null)
        {
            // Every reused node is rescaled to the size_scale_node value from InitSizeGame.
            nd.tr.localScale = new Vector3(size_scale_node, size_scale_node, size_scale_node);
            if (isBonusActive)
            {
                nd.spr.color = Color.white;
            }
            listNodesBuffer.Remove(nd);
            // Appended at the end, where InitNodeInGame expects the node being placed to be.
            listNodesInWork.Add(nd);
        }

        return nd;
    }

    /// <summary>
    /// Удаление ноты с возвращением в пул
    /// </summary>
    /// <param name="_nd"></param>
    public void DestroyNode(NodeData _nd)
    {
        listNodesInWork.Remove(_nd);
        listNodesBuffer.Add(_nd);
        // Parks the node at x -7 while it waits in the pool.
        _nd.tr.position = new Vector3(-7, 0, _nd.tr.position.z);
        if (_nd.cod_id == "L_0.5" || _nd.cod_id == "M_0.5")
        {
            // Only L_0.5 and M_0.5 nodes have their single_hide component reset and disabled.
            _nd.single_hide.Reset();
            _nd.single_hide.enabled = false;
        }
        // Cleared so that the miss check treats a reused node as unclicked.
        _nd.isUse = false;
    }


    int GetRandomWay(int _exlusiv, int _exlusiv2)
    {
        // The candidates are lanes 0 to 3 minus the two excluded ones: two choices when the
        // exclusions differ, and three when they are equal (excluding 1 and 1 leaves 0, 2 and 3).
        List<int> listWayToRandom = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            if (i != _exlusiv && i != _exlusiv2)
            {
                //Попершая
                listWayToRandom.Add(i);
            }
        }
        // The integer Random.Range excludes its upper bound, so the result is always a valid index
        // into the candidate list.
        return (listWayToRandom[UnityEngine.Random.Range(0, listWayToRandom.Count)]);
    }

    /// <summary>
    /// Current arcade speed bonus; it is 0 in each round until arcade mode begins.
    /// </summary>
    public float GetAccelerator()
    {
        return acrade_accelerator;
    }
}
