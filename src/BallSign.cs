/// <summary>
/// A ball's kind; it picks the hand material, and a knockout of another kind grows the knocker.
/// </summary>
public enum BallSign
{
    Fighter,
    Ghost,
    Ninja,
    Piggy,
    Snowman,
    Soldier,
    Sumo,
    Trex,
    Unicorn,
}
