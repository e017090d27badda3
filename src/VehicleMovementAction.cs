using System.Collections.Generic;

/// <summary>
/// Vehicule move enables the turning on a square without the unit rotating.<br/>
/// It still allows a standard move and an assault too.<br/>
/// It must happen ad the beginning of the movement.<br/>
/// The unit will not turn itself to correspond wit the direction of a vehicle move.<br/>
/// Only infantry units may be on a square that vehicule move would pass throw.
/// </summary>
public class VehicleMovementAction : MovementAction
{
    //------------------------------------
    //constructors

    public VehicleMovementAction() { }
    /// <summary>
    /// The movement data carries the front square, facing and cost found by
    /// VehicleMovementEnumerator. The unit's own facing is not changed to match it.
    /// </summary>
    public VehicleMovementAction(MovementData movementData) : base(movementData) { }
    #region ANNOTATION

    //---------------------
    //inherited properties

    /// <summary>The set of all xml tags that can be possible children to this xml element.</summary>
    private static HashSet<string> xmlChildTags = new HashSet<string>(new string[] { });
    /// <summary>The set of all xml tags that can be possible children to this xml element.</summary>
    public override HashSet<string> XmlChildTags { get { return xmlChildTags; } }
    /// <summary>The xml tag that is used to identify this type of entity.</summary>
    public override string XmlTag { get { return "V_MOVEMENTACTION"; } }

    #endregion
}
