/*
 * Animates a hand cursor around a fixed loop of 15 local positions while the object is enabled.
 * Each step shows a point, then the midpoint toward the next point for 0.02 s, then the next
 * point. The loop top sets that point again and holds it 0.05 s, so each point stays about 0.07 s.
 * Disabling stops the coroutine, and enabling restarts it from the first point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class InfinityViewScript : MonoBehaviour
{
    public Transform handCursor;
    float[,] handMovePoints = new float[,]
    {{35,-35}, {55,0}, {82,12}, {116,-5}, {126,-32}, {124,-63}, {89,-80}, {54,-68}, 
        {35,-35}, {14,-6}, {-27,15}, {-55,5}, {-68,-32}, {-65,-65}, {-25,-90}};
    private void OnEnable() {
        StartCoroutine(HandMove());
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator HandMove() {
        int i = 0;
        while (true) {
            handCursor.localPosition = new Vector3(handMovePoints[i, 0], handMovePoints[i, 1], 0);
            yield return new WaitForSeconds(0.05f);
            float[] next = new float[2] { handMovePoints[i, 0], handMovePoints[i, 1] };
            i++;
            // Wraps the index, so after the last point i becomes 15 % 15 = 0 and the step back to
            // the start is also smoothed.
            i %= handMovePoints.GetLength(0);
            // The midpoint of the two points, e.g. from {35,-35} to {55,0} it gives {45,-17.5}.
            next[0] = (next[0] + handMovePoints[i, 0]) * 0.5f;
            next[1] = (next[1] + handMovePoints[i, 1]) * 0.5f;
            handCursor.localPosition = new Vector3(next[0], next[1], 0);
            yield return new WaitForSeconds(0.02f);
            handCursor.localPosition = new Vector3(handMovePoints[i, 0], handMovePoints[i, 1], 0);
            yield return new WaitForSeconds(0.02f);
        }
    }
}
