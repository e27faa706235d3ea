/*
 * Handles one tile of the play map. A tap scores, starts the camera and plays the note's
 * first-hand notes and first second-hand note, then either fades out a bonus tile or starts a
 * hide. For multi-part tiles, a hold follows the pointer upward, playing each further second-hand
 * note as its marker is passed and paying a finishing bonus of 3, 5 or 7 for K_0.5, KL_0.5 and
 * J_0.5. Cascade coroutines space notes by a delay, which arcade mode shortens by the current
 * boost. InithandPoints must run before a tap so that the markers match the note.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class NodeData : MonoBehaviour {

    
    /// <summary>
    /// Slider top that follows the pointer upward during a hold; top_point marks where the hold
    /// completes.
    /// </summary>
    public Transform slize_top;
    public Transform top_point;
    public SpriteRenderer shield_slize;
    /// <summary>
    /// Point i - 1 belongs to second-hand note i; note 0 plays on the tap itself.
    /// </summary>
    public List<Transform> listSecondHandPoints = new List<Transform>();
    
    /// <summary>
    /// Tile type code. It picks the hide style, the finishing bonus and the camera's miss distance.
    /// </summary>
    public string cod_id;
    [HideInInspector]
    public Note mc_Note;
    [HideInInspector]
    public int way;
    
    [HideInInspector]
    public Transform tr;
    
    public bool isUse = false;
    public bool isBonus = false;

    public SpriteRenderer spr;
    
    public AnimationUser single_hide;
    
    /// <summary>
    /// isMove is true while a hold runs, and current_second_hend_point is the next marker to reach.
    /// isFinish blocks further note sounds once the last marker is passed, and isTest replaces the
    /// pointer with a fixed screen point.
    /// </summary>
    private bool isMove = false;
    private int current_second_hend_point;
    private bool isTest = false;
    private bool isFinish = false;

    void Awake () {
        tr = transform;
        spr = GetComponent<SpriteRenderer>();
    }

    void Update() {
        if (isMove) {
            float positionY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;

            // Math.Max keeps the slider from moving back down when the pointer drops.
            slize_top.position = new Vector2(slize_top.position.x, Math.Max(positionY, slize_top.position.y));

            // The check point sits 1.19 world units above the pointer.
            positionY += 1.19f;

            if(isTest) {
                positionY = (Camera.main.ScreenToWorldPoint (new Vector2(0,200)).y + 1.2f);
            }

            if (positionY >= listSecondHandPoints[current_second_hend_point].position.y)
            {
                // Reaching marker k plays note k + 1 and adds 1 point.
                if ((mc_Note.listSecondNotes.Count > current_second_hend_point + 1) && !isFinish)
                {
                    SoundController.GetInstance().PlayNoteSecondHand(mc_Note.listSecondNotes[current_second_hend_point + 1].note);
                    StaticUserData.score++;
                    Core.GetInstance().UpdateScores();
                }

                if (listSecondHandPoints.Count > current_second_hend_point + 1)
                {
                    current_second_hend_point += 1;
                }
                else
                {
                   
                    // Past the last marker, the bonus is paid only once the pointer also passes
                    // top_point. isMove then turns off, so the bonus is paid only once.
                    if (positionY > top_point.position.y)
                    {
                        isMove = false;
                        if (shield_slize != null)
                        {
                            shield_slize.enabled = false;
                        }
                        if (cod_id == "K_0.5")
                        {
                            Core.GetInstance().num_effect_3.transform.position = new Vector2(tr.position.x, positionY);
                            Core.GetInstance().num_effect_3.Play();
                            StaticUserData.score += 3;
                        }else if(cod_id == "KL_0.5")
                        {
                            Core.GetInstance().num_effect_5.transform.position = new Vector2(tr.position.x, positionY);
                            Core.GetInstance().num_effect_5.Play();
                            StaticUserData.score += 5;
                        }else if(cod_id == "J_0.5")
                        {
                            Core.GetInstance().num_effect_7.transform.position = new Vector2(tr.position.x, positionY);
                            Core.GetInstance().num_effect_7.Play();
                            StaticUserData.score += 7;
                        }
                        
                        Core.GetInstance().UpdateScores();
                    }

                    // Set once the last marker is reached, whether or not top_point was passed, so
                    // no note plays again while the hold continues.
                    isFinish = true;
                }
                
            }
        }
        // Releasing the button ends the hold early, and no finishing bonus is given.
        if ((isMove) && (Input.GetMouseButtonUp(0)))
        {
            isMove = false;
            if (shield_slize != null)
            {
                shield_slize.enabled = false;
            }
        }
        
    }

    /// <summary>
    /// Alpha drops by 4 per second, so from 1 it falls below 0.2 after about 0.2 s; PlayMap then
    /// destroys the node.
    /// </summary>
    IEnumerator AlphaEffectDestroy() {
        Instantiate(Core.GetInstance().effect_bonus, transform.position, Quaternion.identity);
        while (true) {

            yield return null;

            spr.color = new Color (1, 1, 1, spr.color.a - Time.deltaTime * 4);
            if (spr.color.a < 0.2f) {
                break;
            }
        }
        Core.GetInstance ().mc_PlayMap.DestroyNode (this);
    } 

    /// <summary>
    /// A tap always gives 1 point and starts the camera. A bonus tile gives 2 more points and fades
    /// away without playing notes.
    /// </summary>
    public void MouseClick() {

        isFinish = false;
        StaticUserData.score++;
        Core.GetInstance ().UpdateScores ();

        Core.GetInstance().mc_MoveCamera.Move ();
        if (isBonus) {
            isUse = true;
            StartCoroutine (AlphaEffectDestroy());
            StaticUserData.score += 2;
            Core.GetInstance ().UpdateScores ();
        } else {

            if(mc_Note.time_delay_for_firsthand_notes != 0) {
                StartCoroutine (PlayCascadFirstHend (mc_Note.listNotesFirstHand, mc_Note.time_delay_for_firsthand_notes));
            }else {
                SoundController.GetInstance ().PlayNoteHand (mc_Note.listNotesFirstHand);
            }

            if (mc_Note.listSecondNotes.Count > 0)
            {
                //Обработка пицц
                string _note_only_temp = mc_Note.listSecondNotes [0].note;
                // With a delay before the bracket, as in "d(X.Y)", X and Y play d seconds apart.
                // With the bracket first, as in "(X.Y)", the bracket text is sent as one call. A
                // string without brackets is played as it stands.
                if (_note_only_temp.Contains ("(")) {
                    int startPizzIndex = _note_only_temp.IndexOf ("(");

                    if (startPizzIndex != -1) {
                        int endPizzIndex = _note_only_temp.IndexOf (")", startPizzIndex);

                        // pizz_notes is the text between the brackets: the length reduces to
                        // endPizzIndex - startPizzIndex - 1.
                        int lengthFromOpen = _note_only_temp.Length - startPizzIndex + 1;
                        int lengthFromClose = _note_only_temp.Length - endPizzIndex;

                        string pizz_notes = _note_only_temp.Substring (startPizzIndex + 1, lengthFromOpen - lengthFromClose - 2);

                        if (startPizzIndex != 0) //pizz and notes
                        {
                            // The song data writes the delay with a dot, whatever the device's culture.
                            float time_delay = float.Parse (_note_only_temp.Substring (0, startPizzIndex), System.Globalization.CultureInfo.InvariantCulture);
                            StartCoroutine (PlayCascadSecondHend (pizz_notes, time_delay));
                        } else {
                            SoundController.GetInstance ().PlayNoteSecondHand (pizz_notes);
                        }
                    }
                } else {
                    SoundController.GetInstance ().PlayNoteSecondHand (mc_Note.listSecondNotes [0].note);
                }
            }

            // L_0.5 and M_0.5 use the single hide animation; every other code starts the hold
            // slider.
            if (cod_id == "L_0.5" || cod_id == "M_0.5") {
                StartSingleHide ();
            } else {
                StartMultipleHide ();
            }
            
            isUse = true;
            Core.GetInstance().mc_PlayMap.UpCurrentClickTile();
        }

    }

    /// <summary>
    /// In arcade mode, the delay is cut by the boost's share of the base speed: timer × (1 − bonus
    /// / normal). Example: base 10, boost 2 and timer 0.5 give 120%, then 20%, then 0.1, leaving
    /// 0.4 s.
    /// </summary>
    IEnumerator PlayCascadSecondHend(string _notes, float _timer) {
        if (Core.GetInstance().mc_PlayMap.isArcadaMode) {
            float _bufferNormalSpeed = Core.GetInstance ().mc_MoveCamera.GEtSpeedBeats ();
            float _bufferBonusSpeed = Core.GetInstance ().mc_PlayMap.GetAccelerator ();

            float _bufferAllPerc = ((_bufferNormalSpeed + _bufferBonusSpeed) * 100) / _bufferNormalSpeed;
            float _bufferReadyPerc = _bufferAllPerc - 100;
            float _bufferBonusAdd = (_timer * _bufferReadyPerc) / 100;

            _timer -= _bufferBonusAdd;
        }

        // ':' splits groups, which play one after another, and '.' splits the notes inside a
        // group, which sound together. Example "X.Y:Z": X and Y, a wait, then Z and a wait.
        // Without ':', each '.' note gets its own wait.
        if (_notes.Contains (":")) {
            string[] block_nt = _notes.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < block_nt.Length; i++) {
                string[] arr_notes_cascad = block_nt[i].Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                for (int a = 0; a < arr_notes_cascad.Length; a++) {
                    SoundController.GetInstance ().PlayNoteSecondHand (arr_notes_cascad [a]);
                }

                yield return new WaitForSeconds (_timer);
            }
        } else {
            string[] arr_notes_cascad = _notes.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < arr_notes_cascad.Length; i++) {
                SoundController.GetInstance ().PlayNoteSecondHand (arr_notes_cascad [i]);
                yield return new WaitForSeconds (_timer);
            }
        }
    }

    /// <summary>
    /// Uses the same arcade shortening as PlayCascadSecondHend, and each first-hand note is
    /// followed by the delay.
    /// </summary>
    IEnumerator PlayCascadFirstHend(List<string> _list_notes_id, float _timer) {
        if (Core.GetInstance().mc_PlayMap.isArcadaMode) {
            float _bufferNormalSpeed = Core.GetInstance ().mc_MoveCamera.GEtSpeedBeats ();
            float _bufferBonusSpeed = Core.GetInstance ().mc_PlayMap.GetAccelerator ();

            float _bufferAllPerc = ((_bufferNormalSpeed + _bufferBonusSpeed) * 100) / _bufferNormalSpeed;
            float _bufferReadyPerc = _bufferAllPerc - 100;
            float _bufferBonusAdd = (_timer * _bufferReadyPerc) / 100;

            _timer -= _bufferBonusAdd;
        }

        for (int i = 0; i < _list_notes_id.Count; i++) {
            SoundController.GetInstance().PlayNoteHand (_list_notes_id [i]);
            yield return new WaitForSeconds (_timer);
        }
    }

    void StartSingleHide() {
        single_hide.enabled = true;
    }

    void StartMultipleHide() {
        // Tiles with no marker points get no hold.
        if(listSecondHandPoints.Count == 0) {
            return;
        }

        isMove = true;
        slize_top.gameObject.SetActive (true);

        if (shield_slize != null)
        {
            shield_slize.enabled = true;
        }

        // The slider restarts at local y 0.4, the same spot InithandPoints uses.
        slize_top.localPosition = new Vector2 (slize_top.localPosition.x, 0.4f);

    }
    public void InithandPoints() {

        if (slize_top != null) {
            slize_top.gameObject.SetActive (true);
            slize_top.localPosition = new Vector2 (slize_top.localPosition.x, 0.4f);
        }
        foreach(Transform tr in listSecondHandPoints) {
            tr.gameObject.SetActive(false);
        }

        // Marker i - 1 is shown only for a non-empty note i that is not "empty". Hidden markers
        // still count toward the last-marker check in Update.
        for(int i = 1;i < mc_Note.listSecondNotes.Count; i++) {
            if (listSecondHandPoints.Count >= i && !String.IsNullOrEmpty(mc_Note.listSecondNotes[i].note) && mc_Note.listSecondNotes[i].note != "empty")
            {
                listSecondHandPoints[i - 1].gameObject.SetActive(true);
            }
        }
        // Reset so that a reused node starts at the first marker.
        current_second_hend_point = 0;
    }
}
