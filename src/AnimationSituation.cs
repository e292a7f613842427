/// <summary>
/// Fifteen byte-backed values; NONE is zero, the default of an unset field.
/// </summary>
public enum AnimationSituation : byte
{
    NONE,
    DEFAULT,
    RANDOMMOVE,
    MOVERIGHT,
    MOVELEFT,
    MOVEFORW,
    MOVEBACK,
    HUNGRY,
    EAT,
    STAY,
    READY,
    CLICK,
    HARVEST,
    SPEEDUP,
    DESTROY,
}
