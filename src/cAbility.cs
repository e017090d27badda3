/*
 * Parses one eAbilities value from its name and maps it to two display strings, a texture name and
 * a short label. Both properties are chains of equality checks over the same members. A new enum
 * member needs a branch in each chain, or it falls through to that property's fallback string.
 */
using UnityEngine;

public class cAbility  {
    public eAbilities abilityType;

    /// <summary>
    /// Enum.Parse is case-sensitive here, so the text must match a member name exactly, for example
    /// "ambush". A numeric string such as "3" is also accepted and becomes that underlying value.
    /// An unknown name throws ArgumentException and null throws ArgumentNullException, so no
    /// instance is created from bad input.
    /// </summary>
    public cAbility(string tipo) { 
        this.abilityType = (eAbilities)(int)System.Enum.Parse( typeof(eAbilities), tipo);
    }

    /// <summary>
    /// Each texture name differs from its enum name in case and sometimes in wording: orders gives
    /// "Order1", and fireonthemove2 gives "FireOnTheMove".
    /// </summary>
    public string textureName {
        get {
            if (abilityType == eAbilities.ambush) {
                return "Ambush";
            }

            if (abilityType == eAbilities.recon) {
                return "Recon";
            }

            if (abilityType == eAbilities.destruction) {
                return "Destruction";
            }

            if (abilityType == eAbilities.spreadfire) {
                return "SpreadFire";
            }

            if (abilityType == eAbilities.suppressfire) {
                return "SuppressiveFire";
            }

            if (abilityType == eAbilities.fireonthemove1) {
                return "FireOnTheMove1";
            }

            if (abilityType == eAbilities.fireonthemove2) {
                return "FireOnTheMove";
            }

            if (abilityType == eAbilities.perforante) {
                return "Perforante";
            }

            if (abilityType == eAbilities.assault) {
                return "Assault";
            }

            if (abilityType == eAbilities.orders) {
                return "Order1";
            }

            if (abilityType == eAbilities.firelimit4) {
                return "FireRange4";
            }

            if (abilityType == eAbilities.firelimit7) {
                return "FireRange7";
            }

            if (abilityType == eAbilities.tripod) {
                return "Tripod";
            }
            
            // A value with no branch lands here, including an unmatched value parsed from digits.
            return "NONE";
        }

    }


    /// <summary>
    /// fireonthemove1 and fireonthemove2 return the same label, so the label alone cannot tell them
    /// apart; use textureName or abilityType for that.
    /// </summary>
    public string description {
        get {
            if (abilityType == eAbilities.ambush) {
                return "Ambush";
            }

            if (abilityType == eAbilities.recon) {
                return "Recon";
            }

            if (abilityType == eAbilities.destruction) {
                return "Destruction";
            }

            if (abilityType == eAbilities.spreadfire) {
                return "Spread fire";
            }

            if (abilityType == eAbilities.suppressfire) {
                return "Suppressive";
            }

            if (abilityType == eAbilities.fireonthemove1) {
                return "Fire and Move";
            }

            if (abilityType == eAbilities.fireonthemove2) {
                return "Fire and Move";
            }

            if (abilityType == eAbilities.perforante) {
                return "Ar Piercing";
            }

            if (abilityType == eAbilities.assault) {
                return "Assault";
            }

            if (abilityType == eAbilities.orders) {
                return "Orders";
            }

            if (abilityType == eAbilities.firelimit4) {
                return "Fire range 4";
            }

            if (abilityType == eAbilities.firelimit7) {
                return "Fire range 7";
            }

            if (abilityType == eAbilities.tripod) {
                return "Tripod";
            }

            // This fallback string is different from the one in textureName, so the two properties
            // can be told apart when neither matches.
            return "NONE2";
        }

    }

}
