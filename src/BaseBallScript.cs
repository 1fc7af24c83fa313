/*
 * Holds what every ball shares: its type sign, hand material, trail, growth count and a small
 * health pool with timed regeneration. Subclasses run Start through base and override the moving
 * and kill hooks. Each HeathReduce call takes one point. Reaching zero sets the Dizzy status and
 * shows the dizzy effect. The subclass's frame loop calls HeathAddValue each time the two-second
 * restore timer runs out.
 */
using System;
using UnityEngine;
public class BaseBallScript : MonoBehaviour
{
    public BallSign currentBallSign;

    protected float speed = 5f;
    protected float biggerDiff = 1f;
    protected float maxAcceSpeed = 1f;

    protected int ballLayer = 1;
    protected int groundLayer = 1;

    public BallStatus mBallStatus;

    [SerializeField]
    protected GameObject dizzyEffect;
    [SerializeField]
    public BallHitScript hitScopeScript;
    public string[] trailNames = new string[10] { "Default Trail", "Blue Trail", "Fire Trail", "Grass Trail", "Green Trail", "Purple Trail", "Rainbow Trail", "Red Trail", "Star Trail", "Thunder Trail" };

    protected bool isMoving;
    protected float forcedTime;
    public int biggerTimes;
    public Transform collideBallTrans;

    protected Rigidbody mRb;
    protected Transform mTrans;
    protected Camera mCamera;
    protected Transform cameraTrans;

    private Material handMat;

    //过一段时间血量恢复
    //Blood value restore
    protected float healthRestoreTime;

    protected int healthMax = 3;
    protected int healthValue = 3;

    protected virtual void Start()
    {
        mTrans = this.transform;
        mRb = this.GetComponent<Rigidbody>();
        mCamera = Camera.main;
        cameraTrans = Camera.main.transform;
        // These are bit masks, not layer indices. Because << binds tighter than |, Ball on layer 8
        // and Player on layer 9 would give 256 | 512 = 768.
        groundLayer = 1 << LayerMask.NameToLayer("Ground");
        ballLayer = 1 << LayerMask.NameToLayer("Ball") | 1 << LayerMask.NameToLayer("Player");
    }

    //Set Ball Type
    public void SetBallSign(BallSign ballSign)
    {
        currentBallSign = ballSign;
        this.SwitchBallMaterial(ballSign);
    }

    public virtual void KillBallCallback(BallSign ballSign, int _biggerTimes)
    {

    }

    public virtual void StartMoving()
    {

    }

    public virtual void StopMoving()
    {

    }

    /// <summary>
    /// Loads the hand material for the sign from Resources and puts it on both hands; a sign not
    /// listed keeps the previous material. The hands are looked up under a CommonBall child when
    /// one exists, otherwise directly under this object.
    /// </summary>
    public void SwitchBallMaterial(BallSign ballSign)
    {
        switch (ballSign)
        {
            case BallSign.Fighter:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandFighter");
                break;
            case BallSign.Ghost:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandGhost");
                break;
            case BallSign.Ninja:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandNinja");
                break;
            case BallSign.Piggy:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandPiggy");
                break;
            case BallSign.Snowman:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandSnowman");
                break;
            case BallSign.Soldier:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandSoldier");
                break;
            case BallSign.Sumo:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandSumo");
                break;
            case BallSign.Trex:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandTrex");
                break;
            case BallSign.Unicorn:
                this.handMat = Resources.Load<Material>("BallMat/Hand/HandUnicorn");
                break;
            default:
                break;
        }
        if (this.transform.Find("CommonBall") != null)
        {
            this.transform.Find("CommonBall/Hands/RHand").GetComponent<MeshRenderer>().material = handMat;
            this.transform.Find("CommonBall/Hands/LHand").GetComponent<MeshRenderer>().material = handMat;
        }
        else
        {
            this.transform.Find("Hands/RHand").GetComponent<MeshRenderer>().material = handMat;
            this.transform.Find("Hands/LHand").GetComponent<MeshRenderer>().material = handMat;
        }
    }

    public void CreateTrail(string trailName)
    {
        var trailGo = GameObject.Instantiate(Resources.Load<GameObject>("Trail/" + trailName), this.transform);
        // Places the trail half a unit behind the ball's centre along its local back axis, at
        // quarter scale.
        trailGo.transform.localPosition = new Vector3(0, 0, -0.5f);
        trailGo.transform.localEulerAngles = new Vector3(0, 0, 0);
        trailGo.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
    }

    /// <summary>
    /// Raises the cap by one for each growth, 3 to 4 on the first and 4 to 5 on the second, and
    /// grants one point; any other count leaves both alone. The restore timer restarts either way.
    /// </summary>
    public void HealthGrow()
    {
        if (biggerTimes == 1)
        {
            this.healthMax = 4;
            healthValue += 1;
        } 
        else if(biggerTimes == 2)
        {
            this.healthMax = 5;
            healthValue += 1;
        }
        this.healthRestoreTime = 2.0f;
    }

    /// <summary>
    /// Runs when the restore timer expires. Restarting the timer first means the next point comes 2
    /// s later; at the cap nothing else changes.
    /// </summary>
    public void HeathAddValue()
    {
        this.healthRestoreTime = 2.0f;
        if (healthValue >= healthMax) return;
        this.healthValue += 1;
        if (this.healthValue > 0) this.dizzyEffect.SetActive(false);
    }

    public void HeathReduce()
    {
        // Only an expired timer is restarted, so repeated hits don't keep postponing regeneration
        // that is already counting down.
        if (this.healthRestoreTime < Mathf.Epsilon) this.healthRestoreTime = 2.0f;
        if (healthValue == 0) return;
        this.healthValue -= 1;

        if (healthValue <= 0)
        {
            mBallStatus = BallStatus.Dizzy;
            this.healthRestoreTime = 2.0f;
            ShowDizzyEffect(true);
        }
    }

    public void ShowDizzyEffect(bool show)
    {
        this.dizzyEffect.SetActive(show);
    }
}
