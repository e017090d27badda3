/// <summary>
/// Signature for a parameterless callback named for the end of a fire animation.
/// </summary>
public delegate void EVENT_ANIM_FIRE_END();
