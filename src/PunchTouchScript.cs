/*
 * Turns touches on a circular on-screen pad into ball movement and punches. In normal play,
 * ChangeMoveAndRotate sorts a touch into stop, move, punch or outside zones by its distance from
 * the pad centre. It then sets speed and heading on MyBallController, and Update aims up to three
 * punch images at nearby enemies. In fall-edge mode, a red image slides between ±160, and three
 * alternating swipes past ±150 end the mode and call RiseUpFromFallEdge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PunchTouchScript : MonoBehaviour {

    [SerializeField] MyBallController myBallController = null;
    [SerializeField] PlayerHitScript hitScope2 = null;
    [SerializeField] GameObject[] punchImgs = null;
    [SerializeField] Transform redPunchImg = null;
    [SerializeField] RectTransform moveAreaTrans = null;
    /// <summary>
    /// Radii are in the pad's local units. Start recomputes the move and punch radii from the pad
    /// width, and stopAreaRadius stays 30.
    /// </summary>
    float stopAreaRadius = 30f;
    float moveAreaRadius = 160f;
    float punchAreaRaidus = 320f;
    float touchMoveAngle;
    Vector3 moveDirection = Vector3.forward;
    TouchArea touchAreaState;
    bool isTouchDown;
    bool canMoveable;
    bool canPunchable;
    bool isFallEdgeMode;
    bool isRedPunchVertical = true;
    int redPunchDir = -1;
    int redPunchTouchTimes = 0;
    bool checkTop = true;
    List<Transform> enemyList;

    public enum TouchArea {
        NoArea,
        StopArea,
        MoveArea,
        PunchArea,
    }

    void Start() {
        // E.g. a pad 320 wide gives a move radius of 160 and a punch radius of 320.
        moveAreaRadius = moveAreaTrans.rect.width * 0.5f;
        punchAreaRaidus = moveAreaRadius * 2f;
        MyGameManager.playerSpeed = 2f;
    }

    void Update() {
        if (myBallController == null) { return; }

        if (isFallEdgeMode) {
            if (isRedPunchVertical) {
                // The image turns back at ±160 and moves 480 units per second, so one 320-unit
                // sweep takes about two-thirds of a second.
                if (redPunchImg.localPosition.y >= 160f) {
                    redPunchDir = -1;
                }
                else if (redPunchImg.localPosition.y <= -160f) {
                    redPunchDir = 1;
                }
                redPunchImg.localPosition += Vector3.up * 320f * 1.5f * Time.deltaTime * redPunchDir;
            }
            else {
                if (redPunchImg.localPosition.x >= 160f) {
                    redPunchDir = -1;
                }
                else if (redPunchImg.localPosition.x <= -160f) {
                    redPunchDir = 1;
                }
                redPunchImg.localPosition += Vector3.right * 320f * 1.5f * Time.deltaTime * redPunchDir;
            }
        }
        else {
            enemyList = hitScope2.GetEnemyTransList();
            // Only the first three enemies get an image. A null entry hides its image.
            for (int i = 0; i < enemyList.Count; i++) {
                if (3 <= i)
                    break;
                if (enemyList[i] == null) {
                    punchImgs[i].SetActive(false);
                }
                else {
                    Vector3 dir = (enemyList[i].position - myBallController.transform.position).normalized;
                    // Maps the world XZ direction onto the UI plane, with world z becoming screen
                    // y, and places the image 220 units from the pad centre.
                    dir.y = dir.z;
                    dir.z = 0;
                    punchImgs[i].transform.localPosition = dir * 220f;
                    punchImgs[i].SetActive(true);
                }
            }
            // Hides images past the enemy count; with no enemies, every image is hidden.
            for (int i = enemyList.Count; i < punchImgs.Length; i++) {
                punchImgs[i].SetActive(false);
            }
        }
    }

    public void ChangeMoveAndRotate(Vector3 ePos, bool beginTouchDown = false) {
        float speed = 5f;
        Vector3 pos = moveAreaTrans.InverseTransformPoint(ePos);
        // Zone by distance: with radii 30/160/320, a touch at 100 moves at speed 5, one at 200
        // punches, and one at 400 is NoArea.
        if (pos.magnitude <= stopAreaRadius) {
            touchAreaState = TouchArea.StopArea;
            speed = 0;
            canMoveable = true;
            canPunchable = true;
        }
        else if (pos.magnitude <= moveAreaRadius) {
            touchAreaState = TouchArea.MoveArea;
            speed = 5f;
            canMoveable = true;
            canPunchable = true;
        }
        else if (pos.magnitude <= punchAreaRaidus) {
            // A touch that begins in the punch ring or outside keeps the ball still until the
            // finger enters the inner circle, which sets canMoveable again.
            if (beginTouchDown) {
                canMoveable = false;
                canPunchable = true;
            }
            touchAreaState = TouchArea.PunchArea;
            // Punches once per entry: canPunchable comes back only from a new touch beginning in
            // the ring or from passing through the inner circle.
            if (canPunchable) {
                speed = 0;
                canPunchable = false;
                hitScope2.StartPunchAction();
            }
        }
        else {
            touchAreaState = TouchArea.NoArea;
            if (beginTouchDown) {
                canMoveable = false;
            }
        }

        if (!canMoveable) { speed = 0; }
        if (isFallEdgeMode) { speed = 0; }
        myBallController.SetMoveSpeed(speed);
        // Pad y maps to world z, so pushing up on the pad moves the ball forward.
        moveDirection.x = pos.x;
        moveDirection.z = pos.y;
        moveDirection.y = 0;
        moveDirection = moveDirection.normalized;
        // The angle from the pad's up axis in degrees, negative on the left: (100,100) gives 45
        // and (-100,100) gives -45. A touch exactly at the centre gives -90, but speed is 0 there.
        var dt = Vector3.Dot(pos.normalized, Vector2.up);
        var theta = Mathf.Acos(dt) * Mathf.Rad2Deg;
        if (pos.x <= 0) {
            touchMoveAngle = -theta;
        }
        else {
            touchMoveAngle = theta;
        }
        myBallController.SetMoveAngle(touchMoveAngle);
    }

    public void TouchDown(BaseEventData _e) {
        PointerEventData e = _e as PointerEventData;
        isTouchDown = true;
        if (isFallEdgeMode) {
            TouchDetectOnFallEdge(e.position);
        }
        else {
            ChangeMoveAndRotate(e.position, true);
        }
    }

    public void TouchUp(BaseEventData _e) {
        isTouchDown = false;
        // Only stops the ball; the last angle set stays in place.
        myBallController.SetMoveSpeed(0);
    }

    public void TouchMove(BaseEventData _e) {
        PointerEventData e = _e as PointerEventData;

        if (isFallEdgeMode) {
            TouchDetectOnFallEdge(e.position);
        }
        else {
            ChangeMoveAndRotate(e.position);
        }
    }

    public void StartFallEdgeMode() {
        isFallEdgeMode = true;
        redPunchTouchTimes = 0;
        isRedPunchVertical = true;
        for (int i = 0; i < punchImgs.Length; i++) {
            punchImgs[i].SetActive(false);
        }
        if (isRedPunchVertical) {
            // Starts just above the top limit, so the first Update sends the image downward.
            redPunchImg.localPosition = new Vector3(240f, 160.1f, 0);
        }
        redPunchImg.gameObject.SetActive(true);
    }

    public void CloseFallEdgeMode() {
        isFallEdgeMode = false;
        redPunchImg.gameObject.SetActive(false);
    }

    public void TouchDetectOnFallEdge(Vector3 ePos) {
        Vector3 pos = moveAreaTrans.InverseTransformPoint(ePos);
        if (isRedPunchVertical) {
            // Crossings must alternate top then bottom, so hitting the top twice counts once.
            // StartFallEdgeMode does not reset checkTop, so a new round expects whichever side
            // came next.
            if (checkTop) {
                if (pos.y >= 150f) {
                    redPunchTouchTimes++;
                    checkTop = false;
                }
            }
            else {
                if (pos.y <= -150f) {
                    redPunchTouchTimes++;
                    checkTop = true;
                }
            }
        }
        else {
            if (checkTop) {
                if (pos.x >= 150f) {
                    redPunchTouchTimes++;
                    checkTop = false;
                }
            }
            else {
                if (pos.x <= -150f) {
                    redPunchTouchTimes++;
                    checkTop = true;
                }
            }
        }
        // E.g. top, bottom, top makes three counts and ends the mode.
        if (redPunchTouchTimes >= 3) {
            CloseFallEdgeMode();
            myBallController.RiseUpFromFallEdge();
        }
    }
}
