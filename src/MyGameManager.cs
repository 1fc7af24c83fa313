using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts a round: names the computer balls, gives every ball a sign and a trail, then sets them
/// moving once every ball has started.
/// </summary>
public class MyGameManager : MonoBehaviour
{
    public static bool isPlayerNameOn = true;
    public static bool isGamePlaying;
    public static float playerSpeed;

    [SerializeField] MyBallController player = null;
    [SerializeField] Transform opContainersRoot = null;

    IEnumerator Start()
    {
        MyRandomName randomName = new MyRandomName(new System.Random(Random.Range(0, int.MaxValue)));
        List<BaseBallScript> balls = new List<BaseBallScript> { player };
        for (int i = 0; i < opContainersRoot.childCount; i++)
        {
            CommonBallScript ball = opContainersRoot.GetChild(i).GetComponent<CommonBallScript>();
            ball.SetTextName(randomName.RandomNames(1, 0)[0]);
            balls.Add(ball);
        }
        foreach (BaseBallScript ball in balls)
        {
            ball.SetBallSign((BallSign)Random.Range(0, 9));
            ball.CreateTrail(ball.trailNames[Random.Range(0, ball.trailNames.Length)]);
        }
        // Waits a frame so that every ball's Start has run.
        yield return null;
        isGamePlaying = true;
        foreach (BaseBallScript ball in balls)
        {
            ball.StartMoving();
        }
    }

    public static string GetRandomNameAsset()
    {
        return Resources.Load<TextAsset>("names").text;
    }

    public static void TriggerLightImpact()
    {
        Handheld.Vibrate();
    }

    public static void TriggerMediumImpact()
    {
        Handheld.Vibrate();
    }
}
