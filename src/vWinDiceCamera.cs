/*
 * Shows combat dice in a separate 3D dice camera. Each public Launch method takes an action whose
 * dice results are already stored, paints the matching faces in the rolling side's colours, and
 * starts coroutines that reset, roll, slide and place the dice. Placement turns the screen
 * position of a 2D button or target slot into a ray through the dice camera, so a die comes to
 * rest over the matching widget. Timing uses WaitForSeconds, and Proceed then hands control to
 * whichever game state is current. Every Launch call resets the dice it will use, and Close hides
 * everything, optionally after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Die index layout used below: in an assault, indices 0 and 1 hold the attacking side's dice and 2
/// and 3 the defending side's. Multi-die destruction and blast rolls use 0, 1, 4 and 5, which keeps
/// clear of 2 and 3.
/// </summary>
public class vWinDiceCamera : vNguiWindow
{
    /// <summary>
    /// The new keyword hides the base class's static Name with this window's key; GetType at the
    /// bottom returns the same string.
    /// </summary>
    new public static string Name = "vWinDiceCamera";
    private Camera camera3D;
    private Camera camera2D;

    /// <summary>
    /// All world-to-screen conversions for resting positions go through this camera, and showing or
    /// hiding it shows or hides the whole dice view.
    /// </summary>
    public Camera DiceCamera;

    /// <summary>
    /// Each die is moved through its parent while rolling and by its own transform when placed.
    /// Each also carries the fade and sound components that the coroutines fetch.
    /// </summary>
    public GameObject[] dice;
    /// <summary>
    /// Parent positions captured in Start, so each roll can restart from the same spot.
    /// </summary>
    public Vector3[] diceStartPos;

    //attacker and defender
    private cGameUnit attacker;
    private cGameUnit defender;

    private ShootingAction shootingAction;
    
    private AssaultAction assaultAction;

    private AreaShootingAction areaShootingAction;
    
    private BuildingDestructionAction buildingDestructionAction;
    private WreckDestructionAction wreckDestructionAction;

    /// <summary>
    /// Indices of the lower die of each assault pair; these are faded after Proceed. Each assault
    /// or blast launch recreates the list.
    /// </summary>
    private ArrayList diceToMakeTransparent;

    /// <summary>
    /// Set by the scatter roll so that Proceed routes a blast state to LaunchFireBlastAfterScatter
    /// instead of the reroll prompt. Only the two blast branches of Proceed clear it.
    /// </summary>
    private bool launchingForScatter = false;

    public bool setupOK;

    // Use this for initialization
    void Start()
    {
        // FindGameObjectWithTag returns null when no object has the tag, so a missing tagged
        // camera makes this line throw.
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        // Initializes the inherited button table and panel reference before the window is used.
        htButtons = new Hashtable();
        Panel = transform.GetComponent<UIPanel>();

        // Six slots, one per die index 0 to 5 that the coroutines address.
        diceStartPos = new Vector3[6];
        for (int i = 0; i < dice.Length; i++)
        {
            // The parent's position is stored, not the die's, because the roll slides the parent
            // and ResetAllDice puts it back here.
            diceStartPos[i] = dice[i].transform.parent.transform.position; 
        }

        // The window starts with every die and the dice camera inactive.
        HideAll();
    }

    //-------------------
    private void HideAll()
    {
        foreach (GameObject go in dice)
        {
            go.SetActive(false);
        }
        DiceCamera.gameObject.SetActive(false);
    }

    //-------------------
    public void Setup()
    {
    }
    //-------------------
    public void ResetAllDice(int resetDieIdx = -1)
    {
        // i tracks the die's position in the array so it can be matched against resetDieIdx and
        // diceStartPos.
        int i = 0;
        foreach (GameObject go in dice)
        {
            bool launch = true;

            // With the default of -1 every die is reset. Otherwise only the matching index is
            // reset; for example, ResetAllDice(2) touches only dice[2] and leaves a die still
            // showing at index 1 in place.
            if (resetDieIdx > -1)
            {
                if (resetDieIdx == i)
                {
                    launch = true;
                }
                else
                {
                    launch = false;
                }
            }

            if (launch)
            {
                // Local offset and scale are restored because placement moves the die itself and
                // shrinks it to 0.7 or 0.9, while the parent is moved separately below.
                go.transform.localPosition = new Vector3(0, 46.96f, 0);
                go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                go.transform.parent.transform.position = diceStartPos[i];
                // Clears any fade from a previous roll so a reused die is fully visible again.
                go.GetComponent<AnimateUnitTransparentByCommand>().Reset();
            }

            i++;
        }
    }

    //-------------------
    public void LaunchAssault(AssaultAction aa)
    {
        //roll two dice for attacker and two dice for defender
        ResetAllDice();

        // A fresh list per assault keeps fades from an earlier assault from being replayed.
        diceToMakeTransparent = new ArrayList();

        assaultAction = aa;
        StartCoroutine(RollAllDiceAssault(aa));
    }

    //-------------------
    private IEnumerator RollAllDiceAssault(AssaultAction aa)
    {
        eDieRollInfo driAtt;
        // A count of 1 shows one die; any other count shows two.
        if (aa.AttackerDiceCount == 1)
        {
            driAtt = eDieRollInfo.Attacker1;
        }
        else
        {
            driAtt = eDieRollInfo.Attacker2;
        }

        eDieRollInfo driDef;
        if (aa.DefenderDiceCount == 1)
        {
            driDef = eDieRollInfo.Defender1;
        }
        else
        {
            driDef = eDieRollInfo.Defender2;
        }

        // Fixed timeline: attacking dice start at 0 s, defending dice at 1.5 s, Proceed at 3.0 s
        // and fades at 4.0 s. A two-die launch lasts about 2.7 s (0.1 + 0.75 + 0.1 + 0.75 + 1.0),
        // so the defending pair is still moving when Proceed runs.
        DiceCamera.gameObject.SetActive(true);
        StartCoroutine(LaunchDieAssault(driAtt, true));
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(LaunchDieAssault(driDef, false));
        yield return new WaitForSeconds(1.5f);
        Proceed();
        yield return new WaitForSeconds(1.0f);
        // Each stored index is the lower-scoring die of a pair, filled in by LaunchDieAssault.
        foreach (int idx in diceToMakeTransparent)
        {
            dice[idx].gameObject.GetComponent<AnimateUnitTransparentByCommand>().StartAnimation(idx);
        }
    }

    //-------------------
    public void LaunchScatter(AreaShootingAction asa)
    {
        //roll a 2 dice to know where to shoot
        ResetAllDice();

        diceToMakeTransparent = new ArrayList();

        areaShootingAction = asa;
        // Only the best value of the last dispersal roll is shown, on a single die.
        int dispresult = asa.DispersalDiceRolls.LastDiceRoll.Best;

        DiceCamera.gameObject.SetActive(true);
        // The face colours follow the Shooter's side and nationality.
        WearDice(dispresult, 0, asa.Shooter);
        StartCoroutine(LaunchDieScatter());
    }

    //-------------------
    private IEnumerator LaunchDieScatter()
    {
        // Must be set before Proceed runs at the end of this coroutine, so the blast state
        // continues with the scattered shot.
        launchingForScatter = true;

        // Timeline: the parent is placed at the start, the die appears 0.2 s later, slides to its
        // resting point after 0.75 s, and Proceed follows 1.0 s after the slide begins.
        dice[0].transform.parent.transform.position = diceStartPos[0];
        yield return new WaitForSeconds(0.2f);
        dice[0].SetActive(true);
        dice[0].animation.Play();
        cGameUnitSound gus = dice[0].GetComponent<cGameUnitSound>();
        gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
        yield return new WaitForSeconds(0.75f);
        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        iTween.MoveTo(dice[0].transform.parent.gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(1.0f);
        Proceed();
    }

    //-------------------
    public void LaunchDestruction(Unit _attacker, BuildingDestructionAction bda, WreckDestructionAction wda)
    {
        //roll X dice to know the outcome
        ResetAllDice();

        // bda takes precedence when both are given; when bda is null, wda must be non-null or the
        // coroutines throw.
        buildingDestructionAction = bda;
        wreckDestructionAction = wda;

        StartCoroutine(RollAllDiceDestruction(bda, wda));
    }

    //-------------------
    private IEnumerator RollAllDiceDestruction(BuildingDestructionAction bda, WreckDestructionAction wda)
    {
        int numDie = 0;
        if (bda != null)
            numDie = bda.Consequence_DiceCount;
        else
            numDie = wda.Consequence_DiceCount;

        DiceCamera.gameObject.SetActive(true);
        StartCoroutine(LaunchDieDestruction(numDie, bda, wda));
        // Waits 1.5 s per die; for example, 3 dice give 1.5 + 2 × 1.5 = 4.5 s. Proceed runs on
        // this timer, not when LaunchDieDestruction finishes.
        yield return new WaitForSeconds(1.5f + ((numDie - 1) * 1.5f));
        Proceed();
    }

    //-------------------
    private IEnumerator LaunchDieDestruction(int numDie, BuildingDestructionAction bda, WreckDestructionAction wda)
    {
        // Maps roll order to die index. numDie must be at most four, the length of this array.
        int[] diceIdx = new int[4];
        diceIdx[0] = 0;
        diceIdx[1] = 1;
        diceIdx[2] = 4;
        diceIdx[3] = 5;

        int[] diceResults = new int[numDie];

        Unit shooter = null;
        if (bda != null)
            shooter = bda.Shooter;
        else
            shooter = wda.Shooter; 

        // Face i is painted with the value of die i from the last destruction roll, using the
        // shooter's side.
        for (int i = 0; i < numDie; i++)
        {
            if (bda != null)
            {
                diceResults[i] = bda.DestructionDiceRolls.LastDiceRoll.Dice[i].Value.Value;
                WearDice(diceResults[i], diceIdx[i], shooter);
            }
            else
            {
                diceResults[i] = wda.DestructionDiceRolls.LastDiceRoll.Dice[i].Value.Value;
                WearDice(diceResults[i], diceIdx[i], shooter);
            }
        }

        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        for (int i = 0; i < numDie; i++)
        {
            Vector3 temp2 = Vector3.zero;
            // Each die rests one step to the right of the previous one. The step is 120 pixels
            // scaled to a width of 1024; for example, on a 2048-pixel-wide screen it is 240
            // pixels, so die 2 lands 480 pixels right of the base point.
            Vector3 temp1 = DiceCamera.WorldToScreenPoint(pos);
            float shift = 120.0f;
            shift = (shift / 1024.0f) * Screen.width;
            temp1.x += (shift * i);
            temp2 = DiceCamera.ScreenToWorldPoint(temp1);

            // Per die: the parent is reset, the die appears after 0.1 s, rolls for 0.75 s, then
            // slides for 0.5 s while the loop moves on after another 0.1 s.
            dice[diceIdx[i]].transform.parent.transform.position = diceStartPos[diceIdx[i]];
            yield return new WaitForSeconds(0.1f);
            dice[diceIdx[i]].SetActive(true);
            dice[diceIdx[i]].animation.Play();
            cGameUnitSound gus = dice[diceIdx[i]].GetComponent<cGameUnitSound>();
            gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
            yield return new WaitForSeconds(0.75f);
            iTween.MoveTo(dice[diceIdx[i]].transform.parent.gameObject, iTween.Hash("position", temp2, "time",0.5f, "easetype", iTween.EaseType.easeInBack));
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1.0f);

        GameObject textureUnit2D = null;
        vWinFireButtons win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinFireButtons;
        // Blast-target slots are numbered from 1 and used in order only by successful dice.
        int texture2Dindex = 1;
        for (int i = 0; i < numDie; i++)
        {
            // Only results of 4 or more are moved to a target slot. For example, results 2, 5 and
            // 6 put the second die on TextureUnit1 and the third on TextureUnit2, and the first
            // stays where it rolled.
            if (diceResults[i] >= 4)
            {
                int object2Didx = 0;
                object2Didx = texture2Dindex;
                texture2Dindex++;
                string object2DName = "TextureUnit" + object2Didx.ToString();
                textureUnit2D = win.transform.Find("Panel_BlastTargets/" + object2DName).gameObject;
                GameObject goDice = dice[diceIdx[i]];
                GameObject go = textureUnit2D;
                // The slot's 2D screen point is raised 90 pixels and cast as a ray through the
                // dice camera against the dice GUI layer, up to 300 units. This finds a 3D point
                // that appears above the slot.
                Vector3 onScreenPoint = Settings.GAMEWORLD.CIM.nguiCamera2D.WorldToScreenPoint(go.transform.position);
                onScreenPoint.y += 90f;
                Ray ray3D = Settings.GAMEWORLD.CIM.diceCamera3D.ScreenPointToRay(onScreenPoint);
                Vector3 start = Vector3.zero;
                RaycastHit hitInfo;
                if (Physics.Raycast(ray3D, out hitInfo, 300, (int)Settings.lmGUI_DICE))
                {
                    if (hitInfo.transform != null)
                    {
                        start = hitInfo.point;
                        // The die itself moves, not its parent, and shrinks to 0.7; ResetAllDice
                        // later undoes both.
                        iTween.MoveTo(dice[diceIdx[i]], iTween.Hash("position", start, "time", 0.3f, "easetype", iTween.EaseType.easeOutCubic));
                        dice[diceIdx[i]].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                }
                // Placed dice get 0.35 s each; skipped dice get 0.15 s.
                yield return new WaitForSeconds(0.35f);
            }
            else
            {
                yield return new WaitForSeconds(0.15f);
            }
        }
    }

    //-------------------
    public void LaunchBlast(AreaShootingAction asa)
    {
        //roll X dice to know the outcome
        ResetAllDice();

        // Clears the fade list for this blast; no blast code shown adds to it.
        diceToMakeTransparent = new ArrayList();
        areaShootingAction = asa;
        StartCoroutine(RollAllDiceBlast(asa));
    }

    //-------------------
    private IEnumerator RollAllDiceBlast(AreaShootingAction asa)
    {
        eDieRollInfo driAtt;
        if (asa.ActualBlastArea.ShootingActions.Count == 1)
        {
            driAtt = eDieRollInfo.Attacker1;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 2)
        {
            driAtt = eDieRollInfo.Attacker2;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 3)
        {
            driAtt = eDieRollInfo.Attacker3;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 4)
        {
            driAtt = eDieRollInfo.Attacker4;
        }

        // One die per shooting action in the blast area, up to four. Any other count leaves numDie
        // at 0, so no die rolls and the wait below is 1.5 + (-1 × 1.5) = 0 s before Proceed.
        int numDie = 0;
        if (asa.ActualBlastArea.ShootingActions.Count == 1)
        {
            numDie = 1;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 2)
        {
            numDie = 2;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 3)
        {
            numDie = 3;
        }
        else if (asa.ActualBlastArea.ShootingActions.Count == 4)
        {
            numDie = 4;
        }

        DiceCamera.gameObject.SetActive(true);
        StartCoroutine(LaunchDieBlast(numDie));
        // Same 1.5 s per die timer as destruction, independent of when LaunchDieBlast ends.
        yield return new WaitForSeconds(1.5f + ((numDie - 1) * 1.5f));
        Proceed();
    }

    //-------------------
    private IEnumerator LaunchDieBlast(int numDie)
    {
        float baseAttX = 1120.0f;
        int[] diceIdx = new int[4];
        diceIdx[0] = 0;
        diceIdx[1] = 1;
        diceIdx[2] = 4;
        diceIdx[3] = 5;

        for (int i = 0; i < numDie; i++)
        {
            // Falls back to Subject when the action has no Shooter, so the faces still get a side
            // and nationality.
            Unit shooter = (areaShootingAction.Shooter == null ? areaShootingAction.Subject : areaShootingAction.Shooter);
            // Die i shows the first die of the i-th shooting action's last roll, one die per
            // target.
            WearDice(areaShootingAction.ActualBlastArea.ShootingActions[i].AttackerDiceRolls.LastDiceRoll.Dice[0].Value.Value, diceIdx[i], shooter);
        }
        
        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        // Same staggered roll and right-shifted resting points as the destruction roll.
        for (int i = 0; i < numDie; i++)
        {
            Vector3 temp2 = Vector3.zero;
            Vector3 temp1 = DiceCamera.WorldToScreenPoint(pos);
            float shift = 120.0f;
            shift = (shift / 1024.0f) * Screen.width;
            temp1.x += (shift * i);
            temp2 = DiceCamera.ScreenToWorldPoint(temp1);

            dice[diceIdx[i]].transform.parent.transform.position = diceStartPos[diceIdx[i]];
            yield return new WaitForSeconds(0.1f);
            dice[diceIdx[i]].SetActive(true);
            dice[diceIdx[i]].animation.Play();
            cGameUnitSound gus = dice[diceIdx[i]].GetComponent<cGameUnitSound>();
            gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
            yield return new WaitForSeconds(0.75f);
            iTween.MoveTo(dice[diceIdx[i]].transform.parent.gameObject, iTween.Hash("position", temp2, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1.0f);

        GameObject textureUnit2D = null;
        vWinFireButtons win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinFireButtons;
        // Unlike destruction, every die is placed, die i onto TextureUnit(i+1), whatever its
        // value.
        for (int i = 0; i < numDie; i++)
        {
            int object2Didx = 0;
            object2Didx = i + 1;
            string object2DName = "TextureUnit" + object2Didx.ToString();
            textureUnit2D = win.transform.Find("Panel_BlastTargets/" + object2DName).gameObject;
            GameObject goDice = dice[diceIdx[i]];
            GameObject go = textureUnit2D;
            Vector3 onScreenPoint = Settings.GAMEWORLD.CIM.nguiCamera2D.WorldToScreenPoint(go.transform.position);
            // Fixed 90-pixel lift, not scaled by screen size, as in the destruction placement.
            onScreenPoint.y += 90f;
            Ray ray3D = Settings.GAMEWORLD.CIM.diceCamera3D.ScreenPointToRay(onScreenPoint);
            Vector3 start = Vector3.zero;
            RaycastHit hitInfo;
            if (Physics.Raycast(ray3D, out hitInfo, 300, (int)Settings.lmGUI_DICE))                  
            {    
                if (hitInfo.transform != null)  
                {   
                    start = hitInfo.point;
                    iTween.MoveTo(dice[diceIdx[i]], iTween.Hash("position", start, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
                    dice[diceIdx[i]].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                }
            }
            yield return new WaitForSeconds(0.35f);
        }
    }

    //-------------------
    private IEnumerator LaunchDieAssault(eDieRollInfo dierollinfo, bool attackerDice)
    {
        float baseAttX = 1120.0f;
        int dice1 = 0;
        int dice2 = 0;
        bool useSecondDie = false;
        // The roll info chooses which die indices to use and whether a second die follows. The
        // attacking side uses 0 and 1, the defending side 2 and 3.
        if (dierollinfo == eDieRollInfo.Attacker1)
        {
            dice1 = 0;
            useSecondDie = false;
            WearDice(assaultAction.AttackerDiceRolls.LastDiceRoll.Dice[0].Value.Value, 0, assaultAction.Attacker);
        }
        else if (dierollinfo == eDieRollInfo.Attacker2)
        {
            dice1 = 0;
            dice2 = 1;
            useSecondDie = true;
            int res1 = assaultAction.AttackerDiceRolls.LastDiceRoll.Dice[0].Value.Value;
            int res2 = assaultAction.AttackerDiceRolls.LastDiceRoll.Dice[1].Value.Value;
            // On a tie the second die is the one faded; for example, results 4 and 4 fade index 1,
            // and 3 and 5 fade index 0.
            if (res1 >= res2)
            {
                diceToMakeTransparent.Add(1);
            }
            else
            {
                diceToMakeTransparent.Add(0);
            }
            WearDice(res1, 0, assaultAction.Attacker);
            WearDice(res2, 1, assaultAction.Attacker);
        }
        else if (dierollinfo == eDieRollInfo.Defender1)
        {
            dice1 = 2;
            useSecondDie = false;
            WearDice(assaultAction.DefenderDiceRolls.LastDiceRoll.Dice[0].Value.Value, 2, assaultAction.defender);
        }
        else if (dierollinfo == eDieRollInfo.Defender2)
        {
            dice1 = 2;
            dice2 = 3;
            useSecondDie = true;
            int res1 = assaultAction.DefenderDiceRolls.LastDiceRoll.Dice[0].Value.Value;
            int res2 = assaultAction.DefenderDiceRolls.LastDiceRoll.Dice[1].Value.Value;
            if (res1 >= res2)
            {
                diceToMakeTransparent.Add(3);
            }
            else
            {
                diceToMakeTransparent.Add(2);
            }
            WearDice(res1, 2, assaultAction.defender);
            WearDice(res2, 3, assaultAction.defender);
        }

        // The attacking and defending dice rest at two separate fixed points, so both pairs stay
        // visible together.
        Vector3 pos = Vector3.zero;
        if ((dierollinfo == eDieRollInfo.Attacker1) || (dierollinfo == eDieRollInfo.Attacker2))
        {
            pos = new Vector3(1093.5f, 12.1f, 25.9f);
        }
        else
        {
            pos = new Vector3(1120.0f, 10.93f, -27);
        }

        Vector3 temp2 = Vector3.zero;

        dice[dice1].transform.parent.transform.position = diceStartPos[dice1];
        yield return new WaitForSeconds(0.1f);
        dice[dice1].SetActive(true);
        dice[dice1].animation.Play();
        cGameUnitSound gus = dice[dice1].GetComponent<cGameUnitSound>();
        gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
        yield return new WaitForSeconds(0.75f);
        iTween.MoveTo(dice[dice1].transform.parent.gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.1f);

        // The second die rests one scaled step to the right of the first; the step is 120 pixels
        // at a width of 1024.
        Vector3 temp1 = DiceCamera.WorldToScreenPoint(pos);
        float shift = 120.0f;
        shift = (shift / 1024.0f) * Screen.width;
        temp1.x += shift;
        temp2 = DiceCamera.ScreenToWorldPoint(temp1);

        if (useSecondDie)
        {
            // The second die is launched without the 0.1 s delay used for the first, so the two
            // rolls overlap.
            dice[dice2].transform.parent.transform.position = diceStartPos[dice2];
            dice[dice2].SetActive(true);
            dice[dice2].animation.Play();
            gus = dice[dice2].GetComponent<cGameUnitSound>();
            gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
            yield return new WaitForSeconds(0.75f);
            iTween.MoveTo(dice[dice2].transform.parent.gameObject, iTween.Hash("position", temp2, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
            yield return new WaitForSeconds(1.0f);
        }

        // Tells the fire box which side's result has finished showing, passing true for the
        // attacking side.
        game_world.CIM.NguiWindowsManager.WinFireBox.UpdateDieResult(attackerDice);
    }

    //-------------------
    private IEnumerator LaunchDieFire(int dieIDX = 0)
    {
        // Always starts from die 0's stored position, whatever dieIDX is.
        dice[dieIDX].transform.parent.transform.position = diceStartPos[0];
        yield return new WaitForSeconds(0.2f);
        dice[dieIDX].SetActive(true);
        dice[dieIDX].animation.Play();

        cGameUnitSound gus = dice[dieIDX].GetComponent<cGameUnitSound>();
        gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);

        // Under the immediate-fire setting, the state advances as soon as the roll starts, while
        // the animation keeps running; otherwise Proceed waits until placement ends.
        if (Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }

        yield return new WaitForSeconds(0.75f);
        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        iTween.MoveTo(dice[dieIDX].transform.parent.gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(1.0f);


        GameObject textureUnit2D = null;
        vWinFireButtons win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinFireButtons;
        int object2Didx = 0;
        // A single fire roll is placed over the helmet button of the fire-buttons window.
        string object2DName = "btnHelmet";
        textureUnit2D = win.transform.Find(object2DName).gameObject;
        // Null is passed here, where the assault roll passes a side flag.
        game_world.CIM.NguiWindowsManager.WinFireBox.UpdateDieResult(null);
        GameObject go = textureUnit2D;
        Vector3 onScreenPoint = Settings.GAMEWORLD.CIM.nguiCamera2D.WorldToScreenPoint(go.transform.position);
        // Small 15-pixel lift so the die sits just above the button.
        onScreenPoint.y += 15f;
        Ray ray3D = Settings.GAMEWORLD.CIM.diceCamera3D.ScreenPointToRay(onScreenPoint);
        Vector3 start = Vector3.zero;
        RaycastHit hitInfo;
        if (Physics.Raycast(ray3D, out hitInfo, 300, (int)Settings.lmGUI_DICE))
        {
            if (hitInfo.transform != null)
            {
                start = hitInfo.point;
                iTween.MoveTo(dice[dieIDX], iTween.Hash("position", start, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
                dice[dieIDX].transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
        }
        yield return new WaitForSeconds(0.35f);

        if (!Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }
    }

    //-------------------
    public void LaunchFire(Unit _attacker, Unit _defender, eAbilities kindOfFireUsed, ShootingAction shoot)
    {
        
        ResetAllDice();

        int a = 0;
        // The best value of the last roll is the one face shown.
        a = shoot.AttackerDiceRolls.LastDiceRoll.Best;

        // For a sticky bomb, the face uses the enemy army's side with the firer's own nationality.
        if (shoot.Weapon.IsStickyBomb)
            WearDice(a, 0, _attacker.EnemyArmy.PlayerSide, _attacker.Nationality.ToUpper());
        else
            WearDice(a, 0, _attacker);

        DiceCamera.gameObject.SetActive(true);
        StartCoroutine(LaunchDieFire(0));
    }

    public void LaunchSniper(Unit _attacker, Unit _defender, ShootingAction shoot)
    {

        ResetAllDice();

        int a = 0;
        a = shoot.AttackerDiceRolls.LastDiceRoll.Best;

        WearDice(a, 0, _attacker);

        DiceCamera.gameObject.SetActive(true);
        // The sniper die uses index 0 and no delay, with the same timing rules as the
        // damage-marker die.
        StartCoroutine(LaunchDieSniper(a, 0));
    }

    //-------------------
    public void LaunchDamageMarkers(Unit _attacker, Unit _defender, eAbilities kindOfFireUsed, ShootingAction shoot)
    {
        int a = 0;
        // Damage-marker dice use indices 1 and 2, so die 0 from the fire roll can stay on screen.
        int dieIdx = 1;

        int numDM = shoot.DamageMarkerDiceRolls.DiceRolls.Count;
        DiceRoll lastDR = shoot.DamageMarkerDiceRolls.LastDiceRoll;

        // This local array of Die hides the GameObject field of the same name within this method
        // only; the coroutines still use the field.
        Die[] dice = lastDR.Dice;
        int realDamageIdx = 0;
        // Finds the first die whose marker equals the action's resulting marker. If none matches,
        // index 0 is treated as the real one.
        for (int i = 0; i < dice.Length; i++)
        {
            if (dice[i].DamageMarker == shoot.Consequence_DamageMarker)
            {
                realDamageIdx = i;
                break;
            }
        }

        ResetAllDice(dieIdx);

        // A die with no value shows the roll's Best instead.
        a = dice[0].Value == null ? shoot.DamageMarkerDiceRolls.LastDiceRoll.Best : (int)dice[0].Value;

        WearDice(a, dieIdx, _attacker);

        DiceCamera.gameObject.SetActive(true);
        bool realDamage = (realDamageIdx == 0);
        StartCoroutine(LaunchDieDamageMarker(a, dieIdx, 0.0f, realDamage));

        // A second die rolls 1.25 s after the first. Each coroutine calls Proceed once, so two
        // dice mean two calls.
        if (dice.Length > 1)
        {
            dieIdx++;
            ResetAllDice(dieIdx);
            a = dice[1].Value == null ? shoot.DamageMarkerDiceRolls.LastDiceRoll.Best : (int)dice[1].Value;
            WearDice(a, dieIdx, _attacker);
            realDamage = (realDamageIdx == 1);
            StartCoroutine(LaunchDieDamageMarker(a, dieIdx, 1.25f, realDamage));
        }
    }

    //-------------------
    private IEnumerator LaunchDieDamageMarker(int result, int dieIDX = 1, float delay = 0f, bool isRealDamage = true)
    {
        yield return new WaitForSeconds(delay);

        // Under the immediate-fire setting, the roll is held back a further 1.15 s, and Proceed
        // then runs as the slide begins.
        if (Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            yield return new WaitForSeconds(1.15f);
        }
        
        // Starts from die 0's stored position, not this die's, so both marker dice roll from the
        // same spot.
        dice[dieIDX].transform.parent.transform.position = diceStartPos[0];
        yield return new WaitForSeconds(0.2f);
        dice[dieIDX].SetActive(true);
        dice[dieIDX].animation.Play();

        cGameUnitSound gus = dice[dieIDX].GetComponent<cGameUnitSound>();
        gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
        yield return new WaitForSeconds(0.75f);
        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        iTween.MoveTo(dice[dieIDX].transform.parent.gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));

        if (Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }

        yield return new WaitForSeconds(1.0f);

        GameObject textureUnit2D = null;
        vWinFireButtons win = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinFireButtons;
        int object2Didx = 0;
        // Maps the face to a button: 1→btnDM1, 2→btnDM2, 3 or 4→btnDM3, 5→btnDM4, and any other
        // value→btnDM5. For example, a 4 lands on btnDM3.
        if (result == 1)
        {
            object2Didx = 1;
        }
        else if (result == 2)
        {
            object2Didx = 2;
        }
        else if (result == 3 || result == 4)
        {
            object2Didx = 3;
        }
        else if (result == 5)
        {
            object2Didx = 4;
        }
        else
        {
            object2Didx = 5;
        }

        string object2DName = "btnDM" + object2Didx.ToString();
        textureUnit2D = win.Panel_DamageMarkers.transform.Find(object2DName).gameObject;
        GameObject go = textureUnit2D;
        Vector3 onScreenPoint = Settings.GAMEWORLD.CIM.nguiCamera2D.WorldToScreenPoint(go.transform.position);
        // The lift scales with screen height; for example, 140 × 768 / 1024 = 105 pixels on a
        // 768-pixel-high screen.
        float shift = 140.0f;
        float actualShift = (shift * Screen.height) / 1024.0f;
        onScreenPoint.y += actualShift;
        
        Ray ray3D = Settings.GAMEWORLD.CIM.diceCamera3D.ScreenPointToRay(onScreenPoint);
        Vector3 start = Vector3.zero;
        RaycastHit hitInfo;
        if (Physics.Raycast(ray3D, out hitInfo, 300, (int)Settings.lmGUI_DICE))
        {
            if (hitInfo.transform != null)
            {
                start = hitInfo.point;
                iTween.MoveTo(dice[dieIDX], iTween.Hash("position", start, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
                dice[dieIDX].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
        }

        // Only the real damage die shows the tank shape, at the zero-based slot (btnDM3 gives 2).
        // The other die fades out after 0.5 s.
        if (isRealDamage)
        {
            win.TankShapeShow(object2Didx - 1);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);

            dice[dieIDX].gameObject.GetComponent<AnimateUnitTransparentByCommand>().StartAnimation(dieIDX);            
        }

        yield return new WaitForSeconds(0.35f);

        if (!Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }
    }

    private IEnumerator LaunchDieSniper(int result, int dieIDX = 1, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        if (Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            yield return new WaitForSeconds(1.15f);
        }

        dice[dieIDX].transform.parent.transform.position = diceStartPos[0];
        yield return new WaitForSeconds(0.2f);
        dice[dieIDX].SetActive(true);
        dice[dieIDX].animation.Play();

        cGameUnitSound gus = dice[dieIDX].GetComponent<cGameUnitSound>();
        gus.PlaySound("VARIOUS", "RollDie", 0.0f, eSoundFade.None, 0f, 0);
        yield return new WaitForSeconds(0.75f);
        Vector3 pos = new Vector3(1093.5f, 12.1f, 25.9f);
        iTween.MoveTo(dice[dieIDX].transform.parent.gameObject, iTween.Hash("position", pos, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));

        if (Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }

        yield return new WaitForSeconds(1.0f);

        GameObject textureUnit2D = null;
        vWinFireButtons winFireButtons = Settings.GAMEWORLD.CIM.NguiWindowsManager.WinFireButtons;
        int object2Didx = 0;
        // Clamps the face to 1–6 so the button name btnSN1 to btnSN6 always exists; for example, 0
        // becomes btnSN1.
        if (result < 1)
            result = 1;
        if (result > 6)
            result = 6;
        string object2DName = "btnSN" + result.ToString();        
        textureUnit2D = winFireButtons.Panel_Sniper.transform.Find(object2DName).gameObject;
        GameObject go = textureUnit2D;
        Vector3 onScreenPoint = Settings.GAMEWORLD.CIM.nguiCamera2D.WorldToScreenPoint(go.transform.position);
        float shift = 140.0f;
        float actualShift = (shift * Screen.height) / 1024.0f;
        onScreenPoint.y += actualShift;

        Ray ray3D = Settings.GAMEWORLD.CIM.diceCamera3D.ScreenPointToRay(onScreenPoint);
        Vector3 start = Vector3.zero;
        RaycastHit hitInfo;
        if (Physics.Raycast(ray3D, out hitInfo, 300, (int)Settings.lmGUI_DICE))
        {
            if (hitInfo.transform != null)
            {
                start = hitInfo.point;
                iTween.MoveTo(dice[dieIDX], iTween.Hash("position", start, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
                dice[dieIDX].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
        }
        
        yield return new WaitForSeconds(0.35f);

        if (!Settings.GAME_SETTINGS_FIREANIMATIONIMMEDIATE)
        {
            Proceed();
        }
    }
    
    //-------------------
    public void Proceed()
    {
        //call the right funziton
        FSMState gameState = game_world.CIM.GameStateBasic.CurrentState;
        // Routing compares the upper-cased runtime type name of the current state, so renaming a
        // state class changes which branch runs.
        string stateName = gameState.GetType().ToString().ToUpper();
        Debug.Log(stateName);
        
        // This first check stands alone, and the checks below form one else-if chain; because the
        // type names differ, at most one branch matches.
        if (stateName == "BASICGAMESTATEFIREBOX")
        {
            BasicGameStateFireBox gameFire = (BasicGameStateFireBox)gameState;
            gameFire.Proceed(eFireGUIState.FireAskForReroll, null);
        }

        if (stateName == "BASICGAMESTATEFIREBOXAI")
        {
            BasicGameStateFireBoxAI gameFire = (BasicGameStateFireBoxAI)gameState;
            gameFire.Proceed(eFireGUIState.FireAskForReroll, null);
        }
        else if (stateName == "BASICGAMESTATEASSAULT")
        {
            Debug.Log("PROCEED 1");
            BasicGameStateAssault gameAss = (BasicGameStateAssault)gameState;
            gameAss.Proceed(eAssaultGUIState.AssaultAskForReroll);
        }
        else if (stateName == "BASICGAMESTATEASSAULTAI")
        {
            Debug.Log("PROCEED 1");
            BasicGameStateAssaultAI gameAss = (BasicGameStateAssaultAI)gameState;
            gameAss.Proceed(eAssaultGUIState.AssaultAskForReroll);
        }
        else if (stateName == "BASICGAMESTATEFIREBOXBLAST")
        {
            BasicGameStateFireBoxBlast gameBlast = (BasicGameStateFireBoxBlast)gameState;
            // After a scatter roll, the blast continues with the scattered shot and the flag is
            // cleared. Otherwise the state moves on to the reroll prompt.
            if (launchingForScatter)
            {
                launchingForScatter = false;
                gameBlast.LaunchFireBlastAfterScatter();
            }
            else
            {
                gameBlast.Proceed(eFireGUIState.FireAskForReroll);
            }
        }
        else if (stateName == "BASICGAMESTATEFIREBOXBLASTAI")
        {
            BasicGameStateFireBoxBlastAI gameBlast = (BasicGameStateFireBoxBlastAI)gameState;
            if (launchingForScatter)
            {
                launchingForScatter = false;
                // The AI blast state gets true here, where the player blast state above gets no
                // argument.
                gameBlast.LaunchFireBlastAfterScatter(true);
            }
            else
            {
                gameBlast.Proceed(eFireGUIState.FireAskForReroll);
            }
        }
    }

    //-------------------
    private void WearDice(int dieRoll, int dieIdx, PlayerSide side, string nationality = null)
    {
        // Face textures come in three sets: German, UK for nationality "ENG", and US for every
        // other non-German case, including a null nationality.
        string mySide = String.Empty;
        if (side == PlayerSide.GERMAN)
        {
            mySide = "GER";
        }
        else
        {
            if (nationality == "ENG")
            {
                mySide = "UK";
            }
            else
            {
                mySide = "US";
            }
        }
        // For example, a 5 rolled by a German unit loads GAME_MATERIALS/MAT_DICE_5_GER.
        string localPath = "GAME_MATERIALS/MAT_DICE_" + dieRoll + "_" + mySide;
        // Resources.Load returns null when no asset has that path, and the cast passes null
        // through, so the die would get no material.
        Material dieMat = (Material)Resources.Load(localPath);
        dice[dieIdx].gameObject.renderer.material = dieMat;
    }
    private void WearDice(int dieRoll, int dieIdx, Unit launcher)
    {
        // Upper-cases the unit's nationality so a comparison with "ENG" ignores case.
        WearDice(dieRoll, dieIdx, launcher.PlayerSide, launcher.Nationality.ToUpper());
    }

    //-------------------
    public void Close(float delay)
    {
        // Runs the delay as a coroutine so the caller returns at once.
        StartCoroutine(waitAndClose(delay));
    }

    //-------------------
    private IEnumerator waitAndClose(float delay)
    {
        yield return new WaitForSeconds(delay);
        Close();
    }

    //-------------------
    public void Close()
    {
        // Turns the dice camera off; HideAll then hides every die and sets the camera inactive
        // again.
        DiceCamera.gameObject.SetActive(false);
        HideAll();
    }

    //-------------------
    public override void ShowAllButtons()
    {
        // Only passes the call to the base window, adding nothing.
        base.ShowAllButtons();
    }

    //-------------------
    public override string GetType()
    {
        // Returns the window key as a string, the same value as Name.
        return "vWinDiceCamera";
    }
}
