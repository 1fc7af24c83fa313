/*
 * Runs a punch cycle for a ball's fist hitbox, which sits on one hand at a time. StartPunchAction
 * retags the hitbox as FistBall and plays that hand's swing. After 0.99 s, Update tags the hitbox
 * back to Ball and hides it. At 1.2 s it moves the hitbox to the other hand and re-arms it, so
 * punches alternate hands with a 1.2 s cooldown.
 */
using UnityEngine;

public class BallHitScript : MonoBehaviour
{
    public Animator handsAnimator;
    public Transform RHand;
    public Transform LHand;
    public Transform FistFire;

    private CapsuleCollider capsuleCollider;

    //Switch left and right Hand - 0 for RHand, 1 for LHand
    private int handIndex;
    //using to calculate the punch cd
    private float lastPunchTime;
    private string[] hands_hit_anims = new string[] { "HandHitR", "HandHitL" };
    private bool canPunch = true;

    public void Start()
    {
        capsuleCollider = FistFire.GetComponent<CapsuleCollider>();
        // SwitchFistFire flips the index, so a random start of 0 attaches the hitbox to the left
        // hand and leaves index 1, which selects the left swing.
        handIndex = Random.Range(0, 2);
        this.SwitchFistFire();
    }

    public void Update()
    {
        if(!this.canPunch)
        {
            if(Time.time - lastPunchTime >= 0.99f)
            {
                FistFire.gameObject.layer = LayerMask.NameToLayer("Ball");
                FistFire.tag = "Ball";
                FistFire.gameObject.SetActive(false);
            }

            if(Time.time - lastPunchTime >= 1.2f)
            {
                this.SwitchFistFire();
                FistFire.gameObject.SetActive(true);
                this.canPunch = true;
                this.capsuleCollider.enabled = true;
            }
        }
    }

    public void StartPunchAction()
    {
        if (!this.canPunch) return;
        this.canPunch = false;
        this.lastPunchTime = Time.time;
        FistFire.gameObject.layer = LayerMask.NameToLayer("FistBall");
        FistFire.tag = "FistBall";
        // Blends over a random 0 to 0.3 of the state's length on layer 0 and enters the clip 20%
        // of the way in.
        this.handsAnimator.CrossFade(this.hands_hit_anims[this.handIndex], Random.Range(0, 0.3f), 0, 0.2f);
    }

    private void SwitchFistFire()
    {
        if (handIndex == 0)
        {
            FistFire.parent = LHand;
            handIndex = 1;
        }
        else
        {
            FistFire.parent = RHand;
            handIndex = 0;
        }
        FistFire.localPosition = Vector3.zero;
        FistFire.localEulerAngles = Vector3.zero;
        FistFire.localScale = Vector3.one * 1.1f;
    }

    public void CloseFistBallTemporary()
    {
        this.capsuleCollider.enabled = false;
    }
}
