/*
 * Flies a spawned object from a random point near where it appeared toward the score text, then
 * destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LampAnim : MonoBehaviour {

    public Vector3 end_pos_rotation;
    public Vector3 end_pos_cristals;
    private Vector3 end_1;

	void Awake () {
        StartCoroutine (rotationGoToMama ());
    }
	
	IEnumerator rotationGoToMama() {

        Vector3 StartPosition = transform.position;
        // The start point is offset by up to 0.2 on x and 0.5 on y.
        end_1 = new Vector3(StartPosition.x + Random.Range(-.2f, .2f), StartPosition.y + Random.Range(.5f, -.5f), StartPosition.z);

        float MaxTimer = 1;
        // Each step adds deltaTime plus 0.005, so at 60 fps the flight takes roughly 46 steps. The
        // score position is reread every step, so the path follows the text if it moves.
        for (float curTimer = 0; curTimer < MaxTimer; curTimer += (Time.deltaTime + .005f)) {
            Vector3 pointScore = Core.GetInstance().score_GUI.transform.position;
            pointScore.z = 0;
            transform.position = Vector3.Slerp(end_1, pointScore, curTimer);
            yield return new WaitForSeconds(0.01f);
        }

        Destroy (gameObject);
    }

}
