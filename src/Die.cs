/*
 * Models one six-sided die whose value stays null until it is rolled, with conversion to and from
 * text and a mapping from a rolled value to a DamageMarker.
 */
using System;
using UnityEngine;

public class Die
{
    public Die (int? value = null)
    {
        Value = value;
    }

    static System.Random random = new System.Random ();
    static int FacesCount = 6;
    public int? Value { get; set; }

    public bool IsRolled { get { return Value.HasValue; } }

    public int Roll ()
    {
        // The upper bound of Random.Next is exclusive, so values run from 1 to 6; the value is
        // stored and also returned.
        return (int)(Value = random.Next (1, FacesCount + 1));
    }

    public override string ToString ()
    {
        // An unrolled die prints as an empty string, and Parse reads that back as an unrolled die.
        return Value.ToString ();
    }

    public static Die Parse (string sValue)
    {
        int value;
        if (int.TryParse (sValue, out value)) {
            return new Die (value);
        }
        return new Die ();
    }
    
    public DamageMarker? DamageMarker {
        get {
            if (!IsRolled)
                return null;
            
            int die = Value.Value;
            // Faces 3 and 4 map to the same marker: 1 gives 0, 2 gives 1, 3 and 4 give 2, 5 gives
            // 3 and 6 gives 4.
            if (die > 3) 
                die--;            
            
            return (DamageMarker)(die - 1);
        }
    }
}
