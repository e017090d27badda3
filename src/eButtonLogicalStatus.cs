/// <summary>
/// Status logicos para los botones
/// </summary>
public enum eButtonLogicalStatus
{
    /// <summary>
    /// Enabled is 0, so a default status reads as Enabled.
    /// </summary>
    Enabled,
    Disabled,
    Invisible
}
