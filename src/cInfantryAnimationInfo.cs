/*
 * Holds per-unit animation data for an infantry unit: the muzzle flash positions for the front and
 * back sides of the unit, and its list of abilities. Setup reads the positions from the unit data
 * XML by unit name. The properties then return the array for the side currently shown. Without
 * matching XML nodes, the arrays stay empty (length 0) rather than null.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class cInfantryAnimationInfo { 
    /// <summary>
    /// Assigned from outside this class; hasAbility throws if it is still null, because foreach
    /// cannot iterate null.
    /// </summary>
    public cAbility[] abilities;
    private cGameUnit unit;

    private Vector3[] muzzleFlashPos_FRONT = new Vector3[0];
    private Vector3[] muzzleFlashPos_BACK = new Vector3[0];

    public Vector3[] currentSideMuzzleFlashPos {
        get {
            if (unit.unit.CurrentSide.IsFront)
                return muzzleFlashPos_FRONT;
            else
                return muzzleFlashPos_BACK;
        }
    }

    /// <summary>
    /// This returns the same muzzle flash array as currentSideMuzzleFlashPos, chosen by the same
    /// front or back test.
    /// </summary>
    public Vector3[] currentWeaponType {
        get {
            if (unit.unit.CurrentSide.IsFront)
                return muzzleFlashPos_FRONT;
            else
                return muzzleFlashPos_BACK;
        }
    }

    public cInfantryAnimationInfo() { 
    }

    /// <summary>
    /// Must be called before either side property is read, because those properties dereference
    /// unit.
    /// </summary>
    public void Setup(XmlDocument xmlUnitData, cGameUnit _unit) { 
        unit = _unit;
        string unitDescr = unit.unit.Descr;
        // The unit name is placed inside single quotes in the XPath expression, so only nodes
        // under a UNIT whose NAME matches exactly are selected.
        XmlNodeList n =  xmlUnitData.SelectNodes("//UNIT[@NAME='" + unit.unit.Name + "']/FIREMUZZLE_LOCALPOS[@SIDE='FRONT']");
                
        if (n != null && n.Count > 0) {
            this.setupMuzzleFlashPosFront(n);
        }
        
        n = xmlUnitData.SelectNodes("//UNIT[@NAME='" + unit.unit.Name + "']/FIREMUZZLE_LOCALPOS[@SIDE='BACK']");
        if (n != null && n.Count > 0) {
            this.setupMuzzleFlashPosBack(n);
        }
        
        //trovo il tipo di arma
        XmlNode node = xmlUnitData.SelectSingleNode("//UNIT[@NAME='" + unit.unit.Name + "']/WEAPONTYPE");
        
        UnityEngine.Debug.Log(unit.unit.Descr);
    }

    /// <summary>
    /// Logs every ability it checks, and stops at the first match.
    /// </summary>
    public bool hasAbility(eAbilities ability) {
        foreach (cAbility tmpAbility in abilities) {
            UnityEngine.Debug.Log("abilities " + tmpAbility.abilityType.ToString());

            // Compares enum names as strings, which for these enum values gives the same result as
            // comparing the values themselves.
            if (ability.ToString() == tmpAbility.abilityType.ToString())
                return true;
        }
        
        return false;
    }

    /// <summary>
    /// Each node supplies X and Z, and the height is fixed at 1.2. float.Parse uses the invariant
    /// culture, so the data must use a dot as decimal separator. A missing attribute throws.
    /// </summary>
    void setupMuzzleFlashPosFront(XmlNodeList nodes) {
        muzzleFlashPos_FRONT = new Vector3[nodes.Count];
        int count = 0;
        foreach (XmlNode node in nodes) {
            float posX = float.Parse(node.Attributes["X"].Value.ToString(), CultureInfo.InvariantCulture);
            float posZ = float.Parse(node.Attributes["Z"].Value.ToString(), CultureInfo.InvariantCulture);
            float posY = 1.2f;
            muzzleFlashPos_FRONT[count] = new Vector3(posX, posY, posZ);
            count++;
        }
    }

    /// <summary>
    /// Works the same way as setupMuzzleFlashPosFront, for the back side. Each call replaces the
    /// whole array rather than appending to it.
    /// </summary>
    void setupMuzzleFlashPosBack(XmlNodeList nodes) {
        muzzleFlashPos_BACK = new Vector3[nodes.Count];
        int count = 0;
        foreach (XmlNode node in nodes) {
            float posX = float.Parse(node.Attributes["X"].Value.ToString(), CultureInfo.InvariantCulture);
            float posZ = float.Parse(node.Attributes["Z"].Value.ToString(), CultureInfo.InvariantCulture);
            float posY = 1.2f;
            muzzleFlashPos_BACK[count] = new Vector3(posX, posY, posZ);
            count++;
        }
    }

}
