public enum BallStatus
{
    Wander,
    Chase,
    Flee,
    Dizzy,
    FallEdge,
}
