/*
 * Scrolls the play camera upward at a speed scaled to screen width, while two background tiles
 * leapfrog to stay in view. Each LateUpdate also checks the oldest node in PlayMap.listNodesInWork
 * and passes it to MoveUpNode once the camera has moved far enough past it. Move and Stop switch
 * both this scrolling and PlayMap.isPlayGame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveCamera : MonoBehaviour {

    float speed_beats;
    public List<Transform> listBgs = new List<Transform>();
    public List<Transform> listBgs_borders_1 = new List<Transform>();
    public List<Transform> listBgs_borders_2 = new List<Transform>();
    /// <summary>
    /// Index of the background tile currently on top. When the camera reaches it, the other tile is
    /// placed distance_bg_shift above it.
    /// </summary>
    int last_transforms = 1;
    float distance_bg_shift = 9.83f;
    Transform tr;

    bool isMove;

    void Awake() {
        tr = transform;
    }

    void LateUpdate () {
        if (isMove) {
            tr.position += new Vector3(0, 1,0) * Time.deltaTime * speed_beats;

            // Starting from ReposCamera, tile 1 sits at 9.83. When the camera reaches 9.83, tile 0
            // moves to 19.66 and becomes the upper one.
            if (listBgs[last_transforms].position.y <= tr.position.y) {
                if (last_transforms == 0) {
                    last_transforms = 1;
                    listBgs[1].position = new Vector3 (0, listBgs[0].position.y + distance_bg_shift, listBgs[1].position.z);
                } else {
                    last_transforms = 0;
                    listBgs[0].position = new Vector3 (0, listBgs[1].position.y + distance_bg_shift, listBgs[0].position.z);
                }
            }

            if (Core.GetInstance ().mc_PlayMap.listNodesInWork.Count == 0) {
                return;
            }
            // How far the camera may pass the node: 9 by default, 12 for K_0.5, and 20 for J_0.5
            // and KL_0.5.
            float t_distansce = 9;
            string codId = Core.GetInstance ().mc_PlayMap.listNodesInWork [0].cod_id;
            if (codId == "K_0.5") {
                t_distansce = 12;
            } else {
                if (codId == "J_0.5" || codId == "KL_0.5") {
                    t_distansce = 20;
                }
            }

            if ((tr.position.y - Core.GetInstance ().mc_PlayMap.listNodesInWork [0].tr.position.y) > t_distansce) {
                Core.GetInstance ().mc_PlayMap.MoveUpNode (null);
            }
        }
    }

    public void ReposCamera() {
        tr.position = new Vector3(0,0,-10);
        last_transforms = 1;
        listBgs[1].position = new Vector3 (0, distance_bg_shift, listBgs[1].position.z);
        listBgs[0].position = new Vector3 (0, 0, listBgs[0].position.z);
    }

    public void Move() {
        isMove = true;
        Core.GetInstance().mc_PlayMap.isPlayGame = true;
    }
    public void Stop() {
        isMove = false;
        Core.GetInstance().mc_PlayMap.isPlayGame = false;
    }

    public bool IsMove() {
        return isMove;
    }

    //Getters Setters
    public void SetSpeedBeats(float _spd) {
        // Takes the width difference from 800 (or the width itself on wider screens) as a
        // percentage of 480, then adds 12.5% of that as a speed boost. Width 480: 320 → 66 →
        // 8.25%, so speed is 1.0825 × _spd. Width 1080: 1080 → 225 → 28.125%. Width 800 keeps
        // _spd.
        int _buff_width_sc = 800 - Screen.width;
        if(_buff_width_sc < 0) {
            _buff_width_sc = Mathf.Abs (_buff_width_sc) + 800;
        }
        int onePerc = _buff_width_sc * 100 / 480;
        float percBuf = onePerc * 12.5f / 100;
        speed_beats = _spd + ((_spd * percBuf)/100);
    }
    public float GEtSpeedBeats() {
        return speed_beats;
    }
}
