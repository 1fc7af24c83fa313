// Plain stand-in for the asset package's WeaponTrail, which draws a trail behind a moving object.
// Nothing is drawn: it keeps its times and the points that it samples over the trail's lifetime.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    public float lifeTime { get; private set; }
    public int starts { get; private set; }
    public List<(float time, Vector3 point)> points { get; } = new List<(float, Vector3)>();

    public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed)
    {
        lifeTime = trailTime;
    }

    public void StartTrail(float timeToTweenTo, float fadeInTime)
    {
        starts++;
        points.Clear();
    }

    public void Itterate(float itterateTime)
    {
        points.Add((itterateTime, transform.position));
    }

    public void UpdateTrail(float currentTime, float deltaTime)
    {
        points.RemoveAll(p => currentTime - p.time > lifeTime);
    }
}
