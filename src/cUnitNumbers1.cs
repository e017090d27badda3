/*
 * Shows a unit's movement, three attack values and defense as ready-made number sprites on child
 * objects, rather than drawing them into a texture. The constructor finds the children under
 * "go_firemodsNew", takes the sprite array from the game world and fills the numbers right away.
 * AssignNumbers can be called again to refresh them. It reads UsableWeapons[0], so the unit needs
 * at least one usable weapon.
 */
using UnityEngine;

public class cUnitNumbers1 {
    private cGameUnit Unit;

    private GameObject goFireMods; 
    private GameObject life;
    private GameObject texArmor_01;
    private GameObject texFires;
    private GameObject texFires_01;
    private GameObject texFires_02;
    private GameObject texFires_03;
    private GameObject texMove;
    private GameObject texMove_01;
    private GameObject texName;

    private Sprite[] sprNumbers;

    public cUnitNumbers1(cGameUnit u) {
        Unit = u; 

         // Each lookup throws if the named child is missing, because .gameObject is read from a
         // null result.
         goFireMods = u.transform.FindChild("go_firemodsNew").gameObject;
         life = goFireMods.transform.FindChild("life").gameObject;
         texArmor_01 = goFireMods.transform.FindChild("texArmor_01").gameObject;
         texFires = goFireMods.transform.FindChild("texFires").gameObject;
         texFires_01 = goFireMods.transform.FindChild("texFires_01").gameObject;
         texFires_02 = goFireMods.transform.FindChild("texFires_02").gameObject;
         texFires_03 = goFireMods.transform.FindChild("texFires_03").gameObject;
         texMove = goFireMods.transform.FindChild("texMove").gameObject;
         texMove_01 = goFireMods.transform.FindChild("texMove_01").gameObject;
         texName = goFireMods.transform.FindChild("texName").gameObject;


        // This array must hold at least 11 sprites, because SetNumber reads indices 0 to 10.
        sprNumbers = Settings.GAMEWORLD.CIM.goTexture_Numbers;

        AssignNumbers();
    }



    public void AssignNumbers() {
        int num = Unit.unit.CurrentSide.Movements;
        SetNumber(texMove_01, num);
        object val = Unit.unit.UsableWeapons[0].AttackValues[0];   SetNumber(texFires_01, val);
        val = Unit.unit.UsableWeapons[0].AttackValues[1];   SetNumber(texFires_02, val);
        val = Unit.unit.UsableWeapons[0].AttackValues[2];   SetNumber(texFires_03, val);
        val = Unit.unit.CurrentSide.DefenseValues[0];       SetNumber(texArmor_01, val);
    
    }

    /// <summary>
    /// Positive values map to index num − 1, zero or less to index 9, and null to index 10. For
    /// example, 3 shows sprNumbers[2]. This layout is different from the numCoords table in
    /// cUnitNumbersMain.
    /// </summary>
    private void SetNumber(GameObject goTarget, object val) {
        if (val == null) {
            goTarget.GetComponent<SpriteRenderer>().sprite = sprNumbers[10];
            return;
        }
        // A non-null value must be a boxed int, or the cast throws InvalidCastException. A value
        // above 10 reads past index 9 and needs sprites beyond those listed above.
        int num = (int)val;
        if (num > 0)
            goTarget.GetComponent<SpriteRenderer>().sprite = sprNumbers[num - 1];
        else {
            goTarget.GetComponent<SpriteRenderer>().sprite = sprNumbers[9];
            return;
        }
    }

}
