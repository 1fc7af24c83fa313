/*
 * Moves an obstacle back and forth along direction, for directionTime seconds each way at speed
 * units per second. In rotating mode it instead spins about local Y at 90 degrees per second, in a
 * direction picked at random on Start. Nothing moves while MyGameManager.isGamePlaying is false.
 */
using UnityEngine;

public class ObstacleScript : MonoBehaviour {

    public Vector3 direction;
    public float directionTime;
    public float speed;
    Transform mTrans = null;
    float moveTime = 0;
    bool isForward = true;
    public bool rotatingMode = false;
    int rotateDir = -1;

    void Start() {
        mTrans = this.transform;
        moveTime = 0;
        rotateDir = Random.Range(0, 2) == 0 ? 1 : -1;
    }

    void Update() {
        if (!MyGameManager.isGamePlaying) { return; }
        if (rotatingMode) {
            mTrans.localEulerAngles += new Vector3(0, 90 * rotateDir, 0) * Time.deltaTime;
            return;
        }
        
        if (isForward) {
            moveTime += Time.deltaTime;
            mTrans.position += direction * Time.deltaTime * speed;
            // Time past directionTime is dropped on reset, so legs can drift slightly off the
            // starting point over many swaps.
            if (moveTime >= directionTime) {
                moveTime = 0;
                isForward = false;
            }
        }
        else {
            moveTime += Time.deltaTime;
            mTrans.position += direction * -1 * Time.deltaTime * speed;
            if (moveTime >= directionTime) {
                moveTime = 0;
                isForward = true;
            }
        }
    }
}
