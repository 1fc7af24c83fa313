/*
 * Drives an AI ball. It picks an opponent from the shared container, chooses between chasing,
 * wandering and fleeing through AiCommonBall, punches through BallHitScript, and reacts to
 * punches, ledges and water. Update runs in a fixed order: knockback freeze, ledge hang, fall
 * check, health regeneration, dizzy slowdown, path stepping, punch ray, then end-of-path
 * re-planning. Once moving, LateUpdate keeps the name facing the camera, kills the ball below the
 * water line and replaces a destroyed target. Aggression and a two-value personality bias the
 * random choices, and each kill's growth scales size, health and mass.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using TMPro;
using UnityEngine;

public class CommonBallScript : BaseBallScript
{
    [SerializeField]
    public Transform opContainerRoot;
    [SerializeField]
    public Transform playerTrans;
    [SerializeField]
    public TextMeshPro nameTextMesh;
    [SerializeField]
    public VfxHelper vfxHelper;

    //攻击目标
    private Transform targetTrans;
    private Transform targetEnemy;
    private BaseBallScript targetEnemyScript;

    private AiCommonBall aiCommonBall;

    //攻击概率 (0-10)
    public int agressiveValue = 5;
    //用于确定行为的性格类 0-暴躁 1-佛系
    public int persionality;

    /// <summary>
    /// Fall attribute 
    /// </summary>
    private float edgeRiseTime;

    /// <summary>
    /// Last one mode
    /// </summary>
    private bool isLastOneMode;

    private int Layer_Ball_Player = 1;

    protected override void Start()
    {
        base.Start();

        aiCommonBall = this.GetComponent<AiCommonBall>();

        ShowNameText();
        this.Layer_Ball_Player = 1 << LayerMask.NameToLayer("Ball") | 1 << LayerMask.NameToLayer("Player");
        this.mBallStatus = BallStatus.Wander;
        GetRandomEnemyTarget();
        this.persionality = UnityEngine.Random.Range(0, 2) == 0 ? 0 : 1;
        // Integer Random.Range excludes its top value, so aggression starts at 3 to 7 and chase is
        // picked for 5, 6 or 7.
        this.agressiveValue = UnityEngine.Random.Range(3, 8);
        if (this.agressiveValue >= 5) SetChaseStatus(targetEnemy);
        else
        {
            SetWandorStatus();
        }
    }


    protected void Update()
    {
        // Punch knockback lasts 0.5 s. Pathing is paused and the rest of the frame skipped so the
        // impulse isn't overridden; afterwards velocity is cleared and movement resumes.
        if (forcedTime > 0)
        {
            forcedTime -= Time.deltaTime;
            this.aiCommonBall.canMove = false;
            if (forcedTime <= Mathf.Epsilon || forcedTime < 0)
            {
                this.mRb.velocity = Vector3.zero;
                this.isMoving = true;
                this.aiCommonBall.canMove = true;
            }
            return;
        }
        if (this.mBallStatus == BallStatus.FallEdge && edgeRiseTime > 0)
        {
            edgeRiseTime -= Time.deltaTime;
            if (edgeRiseTime <= Mathf.Epsilon || edgeRiseTime < 0)
            {
                // After 3 s hanging at a ledge, the ball is put back half a unit above the nearest
                // graph node, and physics and pathing resume.
                var nearGraphNode = AstarPath.active.GetNearest(this.mTrans.position, NNConstraint.Default);
                var gNode = nearGraphNode.node;
                this.mTrans.position = (Vector3)gNode.position + Vector3.up * 0.5f;
                this.mRb.isKinematic = false;
                this.aiCommonBall.canMove = true;
                this.mBallStatus = BallStatus.Wander;
                this.mRb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            }
        }

        CheckFallDown();

        //判断血量回复
        if(healthValue < healthMax && healthRestoreTime > 0)
        {
            // Counted in the frame's own time, so a point comes back every 2 s at any frame rate.
            healthRestoreTime -= Time.deltaTime;
            if(healthRestoreTime <= Mathf.Epsilon)
            {
                HeathAddValue();
            }
        }

        float spdRatio = 1.0f;
        if(mBallStatus == BallStatus.Dizzy)
        {
            // A dizzy ball moves at 40%, which is speed 1.6 and 144°/s turning. It leaves Dizzy as
            // soon as regeneration lifts health above zero.
            spdRatio = 0.4f;
            if(healthValue > 0f)
            {
                mBallStatus = BallStatus.Wander;
                spdRatio = 1.0f;
            }
        }
        this.aiCommonBall.maxSpeed = 4f * spdRatio;
        this.aiCommonBall.rotationSpeed = 360f * spdRatio;

        this.aiCommonBall.OnUpdate();

        //Calculate hit scope
        var rs = this.mBallStatus != BallStatus.FallEdge && Physics.Raycast(mTrans.position, mTrans.forward, out RaycastHit hit, 1.5f, this.Layer_Ball_Player);
        // The ray reaches 1.5 units ahead for another ball or the player; a ball hanging at a
        // ledge never casts it.
        if (rs)
        {
            // Range(0,10) yields 0 to 9, so while something is in range this punches on 4 frames
            // in 10 for personality 0 and 6 in 10 for personality 1. StartPunchAction ignores
            // calls during its cooldown.
            if (Random.Range(0, 10) <= (this.persionality == 0 ? 3 : 5))
            {
                hitScopeScript.StartPunchAction();
            }
        }

        //Arrive the end Path
        if (this.aiCommonBall.reachedEndOfPath)
        {
            if (this.mBallStatus == BallStatus.FallEdge) return;
            // Wander and flee paths are one-offs, so reaching the end requests a fresh one; a
            // chasing ball keeps its target and just swings.
            if (this.mBallStatus == BallStatus.Flee)
            {
                SetFleeStatus();
            }
            if (this.mBallStatus == BallStatus.Wander)
            {
                SetWandorStatus();
            }
            hitScopeScript.StartPunchAction();
        }
    }

    private void LateUpdate()
    {
        if (isMoving)
        {
            ShowNameText();
            // A ball that fell in the water has been destroyed, so the target check is skipped.
            if (CheckFallWater()) return;
            CheckTargetEnemyNull();
        }
    }

    public override void StartMoving()
    {
        this.isMoving = true;
        base.GetComponent<AIPath>().canMove = true;
        if (targetEnemy == null) GetRandomEnemyTarget();
    }

    public override void StopMoving()
    {
        this.isMoving = false;
        this.mRb.velocity = Vector3.zero;
    }

    private void GetRandomEnemyTarget()
    {
        int count = opContainerRoot.childCount;
        if (count > 0)
        {
            // Any child can be drawn, including this ball; with 4 children each has a 1-in-4
            // chance. Drawing itself makes the player the target instead, or leaves no target when
            // there is no player.
            var index = Random.Range(0, count);
            if (opContainerRoot.GetChild(index) == this.mTrans)
            {
                if (playerTrans != null)
                {
                    targetEnemy = playerTrans;
                    targetEnemyScript = targetEnemy.GetComponent<BaseBallScript>();
                }
                else
                {
                    targetEnemy = null;
                    targetEnemyScript = null;
                }
            }
            else
            {
                targetEnemy = opContainerRoot.GetChild(index);
                targetEnemyScript = targetEnemy.GetComponent<BaseBallScript>();
            }
        }
        else
        {
            targetEnemy = null;
            targetEnemyScript = null;
        }
    }

    public void ShowNameText()
    {
        if (MyGameManager.isPlayerNameOn)
        {
            // After facing the camera, yaw is forced to 180° and only the pitch and roll from
            // LookAt are kept.
            this.nameTextMesh.transform.LookAt(this.cameraTrans, Vector3.up);
            var vec3 = this.nameTextMesh.transform.eulerAngles;
            this.nameTextMesh.transform.eulerAngles = new Vector3(vec3.x, 180f, vec3.z);
            // Undoes the parent's growth so the name keeps its size: after one growth the scale is
            // 1/1.414, after two 1/2.
            this.nameTextMesh.transform.localScale = new Vector3(-1, 1, -1) * (1f / Mathf.Pow(1.414f, biggerTimes));
            if (!this.nameTextMesh.gameObject.activeSelf) this.nameTextMesh.gameObject.SetActive(true);
        }
        else
        {
            if (this.nameTextMesh.gameObject.activeSelf) this.nameTextMesh.gameObject.SetActive(false);
        }
    }
    public bool CheckFallWater()
    {
        // Below y = -1.5 counts as in the water: a splash plays 1.5 units above the ball and the
        // ball is killed.
        if (this.mTrans.position.y < -1.5f)
        {
            vfxHelper.PlayWaterSplash(this.mTrans.position + Vector3.up * 1.5f);
            KillSelf();
            return true;
        }
        return false;
    }

    private void CheckTargetEnemyNull()
    {

        if (this.targetEnemy == null)
        {
            GetRandomEnemyTarget();
            if (this.targetEnemy == null)
            {
                return;
            }
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        AddPushBack(collision.collider);
    }

    public void AddPushBack(Collider other)
    {
        // A ball hanging at a ledge is knocked off by any contact with a fist, ball or player. It
        // is made dynamic, pushed down and moved to Default/Untagged so others stop treating it as
        // a ball. The toucher is remembered for kill credit.
        if (this.mBallStatus == BallStatus.FallEdge)
        {
            if (other.CompareTag("FistBall") || other.CompareTag("Ball") || other.CompareTag("Player"))
            {
                this.collideBallTrans = other.transform;
                this.mRb.isKinematic = false;
                this.mRb.velocity = Vector3.zero;
                this.mRb.AddForce(Vector3.down, ForceMode.VelocityChange);
                this.mTrans.gameObject.layer = LayerMask.NameToLayer("Default");
                this.mTrans.gameObject.tag = "Untagged";
            }
        }
        else
        {
            if (other.CompareTag("FistBall"))
            {
                this.isMoving = false;
                this.collideBallTrans = other.transform;
                var biggerTimes = other.transform.GetComponentInParent<BaseBallScript>().biggerTimes;
                // Knockback scales with the attacker's growth. The impulse is 8 at size 0, about
                // 11.3 at 1 and about 16 at 2, horizontal and away from the fist.
                var ratio = Mathf.Pow(1.414f, biggerTimes);
                Vector3 hitFowardDir = (this.mTrans.position - other.transform.position);
                hitFowardDir.y = 0;
                hitFowardDir = hitFowardDir.normalized;
                this.mRb.velocity = Vector3.zero;
                this.mRb.AddForce(hitFowardDir * 2f * 4f * ratio, ForceMode.Impulse);
                forcedTime = 0.5f;
                if (other.name.Equals("PlayerFistFire"))
                {
                    // Moving the fist off the FistBall tag means the same swing can't knock this
                    // ball back again.
                    other.gameObject.layer = LayerMask.NameToLayer("Player");
                    other.tag = "Player";
                    this.vfxHelper.PlayCollideSpark(other.ClosestPoint(base.transform.position));
                    MyGameManager.TriggerMediumImpact();
                }
                else
                {
                    other.gameObject.layer = LayerMask.NameToLayer("Ball");
                    other.tag = "Ball";
                    this.vfxHelper.PlayCollideSpark2(other.ClosestPoint(base.transform.position));

                    // A landed AI hit may raise the attacker's aggression, while the hit ball
                    // loses a health point and may lose aggression.
                    other.transform.GetComponentInParent<CommonBallScript>().MaybeGrowAggressive();
                }
                HeathReduce();
                MaybeReduceAggressive();
                if (!isLastOneMode) ChangeTargetLogic();
            }
            else if(other.CompareTag("Ball") || other.CompareTag("Player"))
            {
                return;
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("FallBorder"))
        {
            this.mRb.AddForce(Vector3.down * 5f, ForceMode.VelocityChange);
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("AlertScope") && this.agressiveValue < 5)
        {
            SetFleeStatus();
        }

        if (other.CompareTag("Diamond"))
        {
            GameObject.Destroy(other.gameObject);
        }
    }

    public void KillSelf()
    {
        // Credits whoever last hit or touched this ball; its script grows if the signs differ (see
        // KillBallCallback).
        if (this.collideBallTrans != null)
        {
            var bollScript = this.collideBallTrans.GetComponentInParent<BaseBallScript>();
            if (bollScript != null)
            {
                bollScript.KillBallCallback(this.currentBallSign, biggerTimes);
            }
        }
        GameObject.Destroy(this.gameObject);
    }


    public override void KillBallCallback(BallSign ballSign, int _biggerTimes)
    {
        if (ballSign != this.currentBallSign)
        {
            StartCoroutine(Bigger(_biggerTimes));
        }
    }

    IEnumerator Bigger(int _biggerTimes)
    {
        biggerTimes += 1;
        // Growth stops at two steps; a further kill leaves size, health and mass unchanged.
        if (biggerTimes > 2)
        {
            biggerTimes = 2;
            yield break;
        }
        HealthGrow();
        // Eases the scale toward 1.414^n, closing 6×dt of the gap each frame, and stops within
        // 0.01. That is 1.414 after the first growth and about 2.0 after the second.
        while (mTrans.localScale.x < Mathf.Pow(1.414f, biggerTimes) - 0.01)
        {
            mTrans.localScale = Vector3.Lerp(mTrans.localScale, Vector3.one * Mathf.Pow(1.414f, biggerTimes), 6.0f * Time.deltaTime);
            yield return null;
        }
        // Raises the centre by half the scale gain, 0.207 after the first growth and about 0.293
        // after the second, so the bottom stays put while Y is frozen.
        mTrans.position += Vector3.up * (Mathf.Pow(1.414f, biggerTimes) - Mathf.Pow(1.414f, biggerTimes - 1)) * 0.5f;
        this.mRb.mass *= 1.414f;
        yield return null;
    }

    public void SetTextName(string textName)
    {
        this.nameTextMesh.text = textName;
    }

    public void StartLastOneMode()
    {
        this.isLastOneMode = true;
        // Last-one mode chases at aggression 3 and up, a lower bar than the 5 used in Start.
        if (this.agressiveValue >= 3)
        {
            if (this.targetEnemy == null) GetRandomEnemyTarget();
            SetChaseStatus(targetEnemy);
        }
        else
        {
            SetFleeStatus();
        }
    }

    public void SetChaseStatus(Transform _targetTrans)
    {
        this.mBallStatus = BallStatus.Chase;
        this.aiCommonBall.SetChaseStatus(_targetTrans);
    }

    public void SetFleeStatus()
    {
        // With no player reference the status is left as it was.
        if (this.playerTrans == null) return;
        this.mBallStatus = BallStatus.Flee;
        this.aiCommonBall.SetFleeStatus();
    }

    public void SetWandorStatus()
    {
        this.mBallStatus = BallStatus.Wander;
        this.aiCommonBall.SetWandorStatus();
    }

    public void CheckFallDown()
    {
        if (this.mBallStatus == BallStatus.FallEdge) return;
        // Looks 2 units down for ground; if there is none, the Y freeze is lifted so the ball can
        // drop.
        var fallDown = Physics.Raycast(this.mTrans.position, Vector3.down, out RaycastHit hitInfo, 2, 1 << LayerMask.NameToLayer("Ground"));
        if (!fallDown)
        {
            this.mRb.constraints = RigidbodyConstraints.FreezeRotation;
            // Grown balls just fall. A small ball within 1.5 units of the nearest graph node hangs
            // at the edge instead: 0.2 below the node, 0.6 out toward itself, facing the node,
            // kinematic, with pathing off for 3 s.
            if (biggerTimes >= 1) return;
            var nearGraphNode = AstarPath.active.GetNearest(this.mTrans.position, NNConstraint.Default);
            var gNode = nearGraphNode.node;
            var disVec = mTrans.position - (Vector3)gNode.position;
            disVec.y = 0;
            if (disVec.magnitude > 1.5f) return;
            this.mTrans.position = (Vector3)gNode.position + Vector3.down * 0.2f + disVec.normalized * 0.6f;
            this.mTrans.rotation = Quaternion.LookRotation(-disVec);
            this.mRb.isKinematic = true;
            this.mBallStatus = BallStatus.FallEdge;
            this.aiCommonBall.canMove = false;
            this.edgeRiseTime = 3f;
        }
        else
        {
            this.mRb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        }
    }

    //Grow Aggressive 
    public void MaybeGrowAggressive()
    {
        // On the 0 to 9 roll, personality 0 gains a point 4 times in 10 and personality 1 six
        // times in 10, capped at 10.
        if (Random.Range(0, 10) <= (this.persionality == 0 ? 3 : 5))
        {
            this.agressiveValue++;
            if (this.agressiveValue > 10)
            {
                this.agressiveValue = 10;
            }
        }
    }

    //Reduce Aggressive
    public void MaybeReduceAggressive()
    {
        // These are the reverse odds: personality 0 loses a point 6 times in 10 and personality 1
        // four times in 10, floored at 0.
        if (Random.Range(0, 10) <= (this.persionality == 0 ? 5 : 3))
        {
            this.agressiveValue--;
            if (this.agressiveValue < 0)
            {
                this.agressiveValue = 0;
            }
        }
    }

    public void ChangeTargetLogic()
    {
        // After a hit, aggression of 8 or more chases the attacker. Aggression of 2 or less
        // records the attacker as target and then flees. In between, 6 rolls in 10 chase the
        // current or a random target and the rest wander.
        if (this.agressiveValue >= 8)
        {
            this.targetEnemyScript = this.collideBallTrans.GetComponentInParent<BaseBallScript>();
            this.targetEnemy = this.targetEnemyScript.transform;
            SetChaseStatus(this.targetEnemy);
        }
        else if (this.agressiveValue <= 2)
        {
            this.targetEnemyScript = this.collideBallTrans.GetComponentInParent<BaseBallScript>();
            this.targetEnemy = this.targetEnemyScript.transform;
            SetFleeStatus();
        }
        else
        {
            if (Random.Range(0, 10) < 6)
            {
                if (this.targetEnemy == null) GetRandomEnemyTarget();
                SetChaseStatus(targetEnemy);
            }
            else
            {
                SetWandorStatus();
            }
        }
    }
}
