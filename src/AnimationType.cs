/// <summary>
/// Five int-backed animation kinds; NONE is zero and is the default.
/// </summary>
public enum AnimationType
{
    NONE,
    PERCENT,
    FRAME,
    SITUATION,
    STATIC,
}
