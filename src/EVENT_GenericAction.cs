/// <summary>
/// Callback signature that passes an eActionType, either RECOVERED_GROUNDEDPLAYERS or
/// SCOREANIMATION.
/// </summary>
public delegate void EVENT_GenericAction(eActionType ActionType);
