/*
 * Wraps the A* Pathfinding AIPath mover with three modes, which CommonBallScript switches between
 * and ticks each frame through OnUpdate. Wander and flee give the Seeker a one-off random path or
 * flee path and turn off automatic re-searching so that path is kept. Chase sets the destination
 * target and turns re-searching back on.
 */
using Pathfinding;
using TMPro;
using UnityEngine;

public class AiCommonBall : AIPath {
    [SerializeField]
    Transform playerTrans;

    private Transform mTrans;

    protected override void Awake()
    {
        base.Awake();
        if (mTrans == null)
        {
            mTrans = base.transform;
        }
    }
    protected override void Start()
    {
        base.Start();
    }
    public void OnUpdate()
    {
        base.Update();
    }
    
    public void SetWandorStatus()
    {
        RandomPath p = RandomPath.Construct(mTrans.position, 5000);
        p.spread = 100;
        seeker.StartPath(p);
        this.canSearch = false;
    }

    public void SetChaseStatus(Transform targetTrans)
    {
        base.GetComponent<AIDestinationSetter>().target = targetTrans;
        this.canSearch = true;
    }

    public void SetFleeStatus()
    {
        FleePath fleePath = FleePath.Construct(mTrans.position, playerTrans.position, 5000);
        fleePath.spread = 500;
        seeker.StartPath(fleePath);
        this.canSearch = false;
    }
}
