/// <summary>
/// Two generic action types, passed to handlers through EVENT_GenericAction.
/// </summary>
public enum eActionType
{
    RECOVERED_GROUNDEDPLAYERS
   ,SCOREANIMATION
}
