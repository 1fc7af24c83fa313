/*
 * Runs the player's punch cycle and tracks nearby enemy balls. StartPunchAction retags the fist
 * collider so hits register, and Update hides the fist after 0.6 s and moves it to the other hand
 * after 1.2 s. Trigger events keep a list of Ball-tagged CommonBall colliders in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHitScript : MonoBehaviour
{

    public Animator handsAnimator;

    public Transform RHand;
    public Transform LHand;
    public Transform FistFire;

    CapsuleCollider capsuleCollider;

    private int handIndex;

    private string[] hands_hit_anims = new string[] { "HandHitR", "HandHitL" };
    private bool canPunch = true;

    private float lastPunchTime;

    private List<Transform> enemyTransList = new List<Transform>();

    public bool closePunch;

	private Transform mTrans;
	public List<Transform> GetEnemyTransList()
    {
        // Entries for destroyed enemies compare equal to null and are removed. The loop walks
        // backwards so each removal does not skip an item.
        for (int i = enemyTransList.Count - 1; i >= 0; i--)
        {
            if (enemyTransList[i] == null)
            {
                enemyTransList.RemoveAt(i);
            }
        }
        return enemyTransList;
    }

    public void Start()
    {
	    mTrans = transform;
		enemyTransList = new List<Transform>();
        capsuleCollider = FistFire.GetComponent<CapsuleCollider>();
        handIndex = UnityEngine.Random.Range(0, 2);
        SwitchFistFire();
    }

    public void Update()
    {
        if (!canPunch)
        {
            // Both checks can pass in the same frame. The hide runs first, then the 1.2 s step
            // reactivates the fist straight after, ready for the next punch.
            if (Time.time - lastPunchTime >= 0.6f)
            {
                FistFire.gameObject.layer = LayerMask.NameToLayer("Player");
                FistFire.tag = "Player";
                FistFire.gameObject.SetActive(false);
            }
            if (Time.time - lastPunchTime >= 1.2f)
            {
                SwitchFistFire();
                FistFire.gameObject.SetActive(true);
                canPunch = true;
                capsuleCollider.enabled = true;
            }
        }
    }

    public void StartPunchAction()
    {
        // No punch while closePunch is set, which MyBallController does while the ball hangs on an
        // edge.
        if (closePunch)
        {
            return;
        }
        if (canPunch)
        {
            canPunch = false;
            lastPunchTime = Time.time;
            FistFire.gameObject.layer = LayerMask.NameToLayer("FistBall");
            FistFire.tag = "FistBall";
            // A zero-duration CrossFade switches to the current hand's hit animation at once.
            handsAnimator.CrossFade(hands_hit_anims[handIndex], 0);
            MyGameManager.TriggerLightImpact();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Ball") && other.name.StartsWith("CommonBall"))
        {
            if (!enemyTransList.Contains(other.transform))
            {
                enemyTransList.Add(other.transform);
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.name.StartsWith("CommonBall")
            && other.CompareTag("Ball")
            )
        {
            if (enemyTransList.Contains(other.transform))
            {
                enemyTransList.Remove(other.transform);
            }
        }
    }

    private void SwitchFistFire()
    {
        // Hands alternate on each call: index 0 moves the fist to the left hand, and index 1 moves
        // it to the right.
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
        // The collider comes back only when a running punch cycle reaches 1.2 s in Update.
        capsuleCollider.enabled = false;
    }
}
