/*
 * Drives the player's ball: each physics step turns it to the angle set by touch input, moves it
 * at the set speed, counts down knock-back, restores health and checks for a cliff edge. A hit
 * from a fist collider pushes the ball away and costs health. A kill reported through
 * KillBallCallback grows the ball in stages. A coroutine started by StartMoving watches the
 * opponent containers, switches the last one to last-one mode and calls WinGame when none remain.
 * Crossing a border trigger ends the game, and an edge catch keeps the ball kinematic until
 * RiseUpFromFallEdge puts it back on the nearest graph node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

public class MyBallController : BaseBallScript
{
    /// <summary>
    /// Yaw in degrees given by SetMoveAngle. It is applied every physics step unless the direction
    /// is locked.
    /// </summary>
    private float touchMoveAngle;
    MainCanvasController mainCanvasController;
    public VfxHelper vfxHelper;
    public MyAudioController myAudioHelper;
    [SerializeField] public Transform opContainersRoot;
    [SerializeField] GameObject crownPrefab;
    [SerializeField] Transform childArrow;
    [SerializeField] Transform alertScopeTrans;
    [SerializeField] Animator handsAnimator;
    [SerializeField] PlayerHitScript playerHitScript;
    [SerializeField] PunchTouchScript punchTouchScript;
	public int killCount;

    private bool canMove;
    private float edgeRiseTime;
    /// <summary>
    /// Set after rising from an edge so the old touch angle is not applied; SetMoveSpeed clears it
    /// when it receives a nonzero speed.
    /// </summary>
    private bool isLockDirection;

    /// <summary>
    /// Time of the last rise from an edge. CheckFallDown skips its checks for 0.5 s after it, so
    /// the ball is not caught again at once.
    /// </summary>
    private float lastRiseUpTime;

    private Vector3 moveDirection = Vector3.forward;
    private Vector2 pointDirection = Vector2.zero;
    private Vector2 originPoint = Vector2.zero;
    protected override void Start()
    {
        base.Start();
        mainCanvasController = GameObject.Find("UI").GetComponent<MainCanvasController>();
        // Speed starts at zero, so the ball does not move until SetMoveSpeed gives it a value.
        speed = 0;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void StartMoving()
    {
        // The kill count is reset on every call. The enemy watcher coroutine starts only when the
        // ball was not already moving, so repeated calls do not run two watchers.
        killCount = 0;
        if (!isMoving)
        {
            isMoving = true;
            StartCoroutine(CheckEnemyCount());
        }
        canMove = true;
    }

    public override void StopMoving()
    {
        isMoving = false;
        canMove = false;
    }

    public void SetMoveAngle(float degreeY)
    {
        touchMoveAngle = degreeY;
    }

    public void SetMoveSpeed(float value)
    {
        // A speed below Mathf.Epsilon also zeroes the rigidbody velocity, so the ball stops at
        // once. Any real speed unlocks the direction that RiseUpFromFallEdge locked.
        speed = value;
        if (speed < Mathf.Epsilon)
        {
            if (mRb != null) mRb.velocity = Vector3.zero;
        }
        else
        {
            isLockDirection = false;
        }
    }

    void FixedUpdate()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            StartCoroutine(Bigger(1));
        }
        if (!canMove) return;
        // While knock-back time from AddPushBack remains, the ball coasts on the impulse with no
        // steering, edge checks or healing. When that time runs out, the velocity is cleared and
        // driven movement resumes.
        if (forcedTime > 0)
        {
            forcedTime -= Time.fixedDeltaTime;
            isMoving = false;
            if (forcedTime <= Mathf.Epsilon)
            {
                isMoving = true;
                mRb.velocity = Vector3.zero;
            }
            return;
        }

        //检测位置是否是提前设定的悬崖位置
        CheckFallDown();


        // 超时后恢复血量
        if (healthValue < healthMax && healthRestoreTime > 0)
        {
            healthRestoreTime -= Time.fixedDeltaTime;
            if (healthRestoreTime <= Mathf.Epsilon)
            {
                HeathAddValue();
            }
        }


        float tempScale = 1f;
        // A dizzy ball moves at 0.4 of its speed and its arrow swing shrinks by the same factor,
        // until health above zero returns it to Wander.
        if (mBallStatus == BallStatus.Dizzy)
        {
            tempScale = 0.4f;
            if (healthValue > 0)
            {
                mBallStatus = BallStatus.Wander;
                tempScale = 1;
            }
        }

        if (mBallStatus != BallStatus.FallEdge)
        {
            //旋转之前，配置当前移动方向
            if (!isLockDirection)
            {
                mTrans.eulerAngles = new Vector3(0, touchMoveAngle, 0);
                Vector3 tempV3 = mTrans.eulerAngles;
                // Reading eulerAngles back gives the yaw in the 0 to 360 range. The arrow's z
                // offset grows with the yaw's distance from 180: 0.9 at 180, 1.1 at 90 or 270, and
                // 1.3 at 0. The part above 0.9 is scaled by tempScale.
                if (tempV3.y >= 180f)
                {
                    Vector3 localV3 = childArrow.localPosition;
                    localV3.z = 0.9f + 0.4f * ((mTrans.eulerAngles.y - 180f) / 180f) * tempScale;
                    childArrow.localPosition = localV3;
                }
                else
                {
                    Vector3 localV3 = childArrow.localPosition;
                    localV3.z = 0.9f + 0.4f * ((180f - mTrans.eulerAngles.y) / 180f) * tempScale;
                    childArrow.localPosition = localV3;
                }
            }

            if (isMoving)
            {
                // The step is speed times the step time along the facing direction, so speed is in
                // units per second; speed 5 moves 0.1 per 0.02 s step.
                mRb.MovePosition(mTrans.position + speed * mTrans.forward * Time.fixedDeltaTime * tempScale);
            }
        }

        // Punching is blocked while the ball hangs on an edge and allowed again in every other
        // state.
        if (mBallStatus == BallStatus.FallEdge)
        {
            playerHitScript.closePunch = true;
        }
        else {
            playerHitScript.closePunch = false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        AddPushBack(collision.collider);
    }

    void OnTriggerEnter(Collider other)
    {
        // Disabling the collider lets the ball drop through the ground. After the downward push,
        // the game ends 0.3 s later.
        if (other.gameObject.layer == LayerMask.NameToLayer("FallBorder"))
        {
            mRb.GetComponent<Collider>().enabled = false;
            mRb.AddForce(Vector3.down * 5, ForceMode.VelocityChange);
            Invoke("EndGame", 0.3f);
        }
        if (other.CompareTag("Diamond"))
        {
            Destroy(other.gameObject);
            mainCanvasController.ShowCoinCount();
            myAudioHelper.PlayDiamondAudio();
        }
    }

    public void AddPushBack(Collider other)
    {
        // The push scales with the growth stage of the ball that owns the fist: 8 times 1.414 to
        // the power of its biggerTimes. That gives 8, about 11.3 or 16 for stages 0, 1 and 2,
        // applied horizontally away from the fist.
        if (other.CompareTag("FistBall"))
        {
            isMoving = false;
            collideBallTrans = other.transform;
            int tempBiggerTimes = other.transform.GetComponentInParent<BaseBallScript>().biggerTimes;
            float tempJudgeScale = Mathf.Pow(1.414f, tempBiggerTimes);
            Vector3 tempV3 = mTrans.position - other.transform.position;
            tempV3.y = 0f;
            tempV3 = tempV3.normalized;
            mRb.velocity = Vector3.zero;
            mRb.AddForce((tempV3) * 2f * 4f * tempJudgeScale, ForceMode.Impulse);
            // Half a second of knock-back, during which FixedUpdate does not steer the ball.
            forcedTime = 0.5f;
            // After this retag, further contact with the same fist takes the Ball branch below and
            // is ignored, so one punch costs health only once.
            other.gameObject.layer = LayerMask.NameToLayer("Ball");
            other.tag = "Ball";
            vfxHelper.PlayCollideSpark2(other.ClosestPoint(transform.position));
            MyGameManager.TriggerLightImpact();
            HeathReduce();
        }
        else if (other.CompareTag("Ball"))
        {
            return;
        }
    }

    public void EndGame()
    {
        vfxHelper.PlayWaterSplash(mTrans.position + Vector3.up * 1f);
        // The second value is the count of remaining opponent containers plus one for the player;
        // with three opponents left it is 4.
        int tempValue = opContainersRoot.childCount;
        tempValue++;
        mainCanvasController.ShowFailCanvas(killCount, tempValue);
        // Camera follow is turned off before the ball is destroyed.
        mCamera.GetComponent<CameraFollowScript>().enabled = false;
        Destroy(gameObject);
    }

    //发现敌人碰撞当前球，击杀敌人，自己变大
    public override void KillBallCallback(BallSign ballSign, int _biggerTimes)
    {
        // Killing a ball with the same sign as this one is not counted and does not grow the ball.
        if (ballSign != currentBallSign)
        {
            StartCoroutine(Bigger(_biggerTimes));
            killCount++;
            mainCanvasController.ShowPlayKillCount(killCount);
        }
    }
    IEnumerator Bigger(int _biggerTimes)
    {
        // The growth stage is capped at 2. A call past the cap changes nothing else: size, health,
        // mass and camera stay as they are.
        biggerTimes++;
        if (biggerTimes > 2)
        {
            biggerTimes = 2;
            yield break;
        }
        float originSize = mCamera.orthographicSize;
        //变大时候，影响camera的视图范围
        alertScopeTrans.gameObject.SetActive(false);
        HealthGrow();
        // The scale eases toward 1.414 to the power of the stage, about 1.414 at stage 1 and 2 at
        // stage 2, and stops within 0.01 of it. Meanwhile the camera zooms out toward its starting
        // size plus 0.5.
        while (mTrans.localScale.x < Mathf.Pow(1.414f, biggerTimes) - 0.01f)
        {
            mTrans.localScale = Vector3.Lerp(mTrans.localScale, Vector3.one * Mathf.Pow(1.414f, biggerTimes), 6f * Time.deltaTime);
            mCamera.orthographicSize = Mathf.Lerp(mCamera.orthographicSize, originSize + 0.5f, 6f * Time.deltaTime);
            yield return null;
        }
        //垂直方向上的进入地面，向上移动
        mTrans.position += Vector3.up * (Mathf.Pow(1.414f, biggerTimes) - Mathf.Pow(1.414f, biggerTimes - 1)) * 0.5f;
        // Just before this, the ball is lifted by half the size gained, about 0.21 at stage 1 and
        // 0.29 at stage 2. The alert scope hidden during growth is then shown again.
        alertScopeTrans.gameObject.SetActive(true);
        // Mass grows by 1.414 per stage, the same factor AddPushBack applies to impulses from
        // larger fists.
        mRb.mass *= 1.414f;
        yield return null;
    }

    public void WinGame()
    {
        isMoving = false;
        // Every other ball under the same parent is stopped. Then each child, the player included,
        // gets a crown at its origin.
        for (int i = 0; i < mTrans.parent.childCount; i++)
        {
            if (mTrans.parent.GetChild(i) != mTrans)
            {
                mTrans.parent.GetChild(i).GetComponent<CommonBallScript>().StopMoving();
            }
        }
        for (int i = 0; i < mTrans.parent.childCount; i++)
        {
            GameObject go = Instantiate(crownPrefab, mTrans.parent.GetChild(i));
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
        StartCoroutine(PlayFireworks());
        mainCanvasController.ShowWinView(killCount);
    }
    public IEnumerator PlayFireworks()
    {
        // Four bursts come at 0.1, 0.4, 1.4 and 1.9 s, each 4 units back toward the camera,
        // alternating above right and below left. Integer Random.Range excludes its upper bound,
        // so the offsets are 2 or 3 right and 3 or 4 up, then 3 or 2 left and 4 or 3 down.
        yield return new WaitForSeconds(0.1f);
        vfxHelper.PlayFireworks(mTrans.position + mCamera.transform.forward * -4 + mCamera.transform.right * Random.Range(2, 4) + mCamera.transform.up * Random.Range(3, 5));
        yield return new WaitForSeconds(0.3f);
        vfxHelper.PlayFireworks(mTrans.position + mCamera.transform.forward * -4 + mCamera.transform.right * Random.Range(-3, -1) + mCamera.transform.up * Random.Range(-4, -2));
        yield return new WaitForSeconds(1f);
        vfxHelper.PlayFireworks(mTrans.position + mCamera.transform.forward * -4 + mCamera.transform.right * Random.Range(2, 4) + mCamera.transform.up * Random.Range(3, 5));
        yield return new WaitForSeconds(0.5f);
        vfxHelper.PlayFireworks(mTrans.position + mCamera.transform.forward * -4 + mCamera.transform.right * Random.Range(-3, -1) + mCamera.transform.up * Random.Range(-4, -2));
    }

    public IEnumerator CheckEnemyCount()
    {
        bool keepChecking = true;
        // Yielding an integer waits one frame, so after a one-frame delay the count is checked
        // every frame.
        yield return 10;
        bool triggerLastOneMode = false;
        while (keepChecking)
        {
            int tempV = opContainersRoot.childCount;
            // Last-one mode starts only once, on the first ball found under the only remaining
            // container.
            if (tempV == 1 && !triggerLastOneMode)
            {
                opContainersRoot.GetChild(0).GetComponentInChildren<CommonBallScript>().StartLastOneMode();
                triggerLastOneMode = true;
            }
            mainCanvasController.ShowPlayEnemiesCount(tempV);
            // With no opponents left, the player wins and the loop ends.
            if (tempV == 0)
            {
                if (keepChecking)
                {
                    WinGame();
                }
                keepChecking = false;
            }
            yield return 5;
        }
        yield return null;
    }

    public bool IsMoving()
    {
        return isMoving;
    }

    //检测身下是否是可以下降的位置，比如碰触的地面，如果身下不是就下降，身下是就保持
    public void CheckFallDown()
    {
        if (mBallStatus == BallStatus.FallEdge)
        {
            return;
        }
        // For half a second after rising, the edge checks are skipped so the ball is not caught on
        // the edge it just left.
        if (Time.time - lastRiseUpTime < 0.5f)
        {
            return;
        }

        RaycastHit rayHit;
        // The ray is 2 units long and hits only the Ground layer. With no hit, the Y freeze is
        // lifted so the ball can fall; with a hit, the Y position stays frozen.
        if (!Physics.Raycast(mTrans.position, Vector3.down, out rayHit, 2, 1 << LayerMask.NameToLayer("Ground")))
        {
            mRb.constraints = RigidbodyConstraints.FreezeRotation;
            // A player that has not grown catches the edge beside the nearest node within 1.5,
            // as a computer ball does, and climbs back with swipes.
            if (biggerTimes >= 1) return;
            GraphNode node = AstarPath.active.GetNearest(mTrans.position, NNConstraint.Default).node;
            Vector3 disVec = mTrans.position - (Vector3)node.position;
            disVec.y = 0;
            if (disVec.magnitude > 1.5f) return;
            // The ball hangs 0.6 out from the node, horizontally toward where it left and 0.2
            // below. It stays kinematic until RiseUpFromFallEdge.
            mTrans.position = (Vector3)node.position + Vector3.down * 0.2f + disVec.normalized * 0.6f;
            mRb.isKinematic = true;
            mBallStatus = BallStatus.FallEdge;
            punchTouchScript.StartFallEdgeMode();
        }
        else
        {
            mRb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        }
    }

    public void RiseUpFromFallEdge()
    {
        // The ball is placed 0.2 above the nearest node with physics back on. The direction stays
        // locked until SetMoveSpeed gets a nonzero speed.
        GraphNode node = AstarPath.active.GetNearest(mTrans.position, NNConstraint.Default).node;
        mTrans.position = (Vector3)node.position + Vector3.up * 0.2f;
        mRb.isKinematic = false;
        canMove = true;
        isLockDirection = true;
        mBallStatus = BallStatus.Wander;
        lastRiseUpTime = Time.time;
    }
}
