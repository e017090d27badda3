/*
 * Builds the game's scenes and prefabs from the Scenes and Prefabs tables instead of from scene
 * files. Each row names an object path plus the components, field values and handler bindings it
 * carries. Start builds and keeps LevelZero's objects, then loads the chosen scene. Program hands
 * Build(string) and BuildPrefab to EngineHost. The inner Build expands the rows and makes every
 * object under one inactive holder. It then adds components, applies "field=value" entries, fills
 * the remaining inspector fields through FillInspectorFields and wires the widget handlers.
 * FieldObjects is static state shared by these steps and is cleared at the start of each build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The scenes the game loads: for each scene name, its root objects and the project's own components they carry.
// Types are named, not referenced, so the host builds whatever part of the game is in the build.
public static class SceneTable
{
	// Build order (Application.LoadLevel(int) counts in it).
	public static readonly string[] Order = { "LevelZero", "MainMenu", "InfoUnits", "FieldMain" };

	// The message window the game's WinMessage finds in the scenes that ask for confirmations.
	static readonly string[][] MessageWindow = {
		new[] { "_PanelWinMessage", "UIPanel" },
		new[] { "_PanelWinMessage/winMessage!", "UIWidget", "WinMessage" },
		new[] { "_PanelWinMessage/winMessage/lblMessage,lblMessageWithBtn,lblTitle", "UILabel" },
		new[] { "_PanelWinMessage/winMessage/sprMsgBtnClose,sprBtnOk,sprBtnYes,sprBtnNo", "UISprite", "UIButton(WinMessage.Button_Click)" },
		new[] { "_PanelWinMessage/winMessage/sprSpinningIndicator", "UISprite" },
		new[] { "_PanelWinMessage/winMessage/txtInput", "UIInput" } };

	// The rows the two end-of-mission screens share: backgrounds, titles and the seven point rows.
	static readonly string[][] EndMissionPanel = {
		new[] { "UI Root/Panel_EndMission/sprBack1,sprBack2,sprBack3,sprBack4,sprBack5,sprBackOverlay,sprCharacter,sprCharacterShadow,sprStar,sprFlag1,sprFlag2,sprIconsBGLabelTOT", "UISprite" },
		new[] { "UI Root/Panel_EndMission/lblTitle1,lblTitle2,lblResult,lblKillsTOT,lblKillsNum1,lblKillsNum2,lblKillsNum3,lblKillsNum4", "UILabel" },
		new[] { "UI Root/Panel_EndMission/lblPointsTOT", "UILabel", "UnityEngine.AudioSource" },
		new[] { "UI Root/Panel_EndMission/ContainerPoints1,ContainerPoints2,ContainerPoints3,ContainerPoints4,ContainerPoints5,ContainerPoints6,ContainerPoints7", "UIWidget" },
		new[] { "UI Root/Panel_EndMission/ContainerPoints1,ContainerPoints2,ContainerPoints3,ContainerPoints4,ContainerPoints5,ContainerPoints6,ContainerPoints7/lblKills1,lblKillsNum1", "UILabel" },
		new[] { "UI Root/Panel_EndMission/ContainerPoints1,ContainerPoints2,ContainerPoints3,ContainerPoints4,ContainerPoints5,ContainerPoints6,ContainerPoints7/lblPoints1", "UILabel", "TweenRotation", "UnityEngine.AudioSource" },
		new[] { "UI Root/Panel_EndMission/ContainerPoints1,ContainerPoints2,ContainerPoints3,ContainerPoints4,ContainerPoints5,ContainerPoints6,ContainerPoints7/sprIconKills1,sprIconBG1,sprIconsBGLabel1", "UISprite" } };

	// The prize window (vWindow_ShowPrize) of the campaign screens and the end of a campaign, opened by their code.
	static readonly string[][] PrizeWindow = {
		new[] { "winPrize!", "UIPanel", "vWindow_ShowPrize" },
		new[] { "winPrize/Container", "UIWidget", "TweenScale" },
		new[] { "winPrize/Container/lblTitle,lblTitle2", "UILabel" },
		new[] { "winPrize/Container/SpritePrize,SpriteCheck,SpritePrizeBack", "UISprite" },
		new[] { "winPrize/Background", "UISprite", "UIButton(vWindow_ShowPrize.Button_Click)" } };

	/// <summary>
	/// Concatenates row groups in the given order, for example a scene's own rows followed by
	/// MessageWindow. Order matters because Build looks up each parent by path when it makes a
	/// child, so a parent's row must come before its children's. Start also runs in table order.
	/// </summary>
	static string[][] Scene(params string[][][] parts) { return parts.SelectMany(p => p).ToArray(); }

	// scene -> root objects: { object name, component type names ... } (the game's own, or stand-in types by full name;
	// "UIButton(MenuStart2.Button_US)" is a button whose onClick calls that method, as the scene file sets it (a
	// "UISlider(Type.Method)" likewise its onChange);
	// "Parent/A,B" makes one object per name ("P1,P2/A" the same child under each parent), "Name#TAG" tags the object, "Name!" is saved inactive, "Name?" is a
	// placeholder (a prefab or scene object that also has whatever else the code asks of it);
	// "@field" in a root's list makes that object the one the inspector fields of that name point to;
	// "field=value" sets what the scene file set: "layer=14", "position=[x,y,z]", "rotation=[x,y,z]" on the object, else
	// the field or property of its component that has it, object fields as paths of the table's objects ("A,B" for an
	// array), a TextAsset as its Resources path, other values as JSON ("[0,1.5]", "'text'"); "UIToggle(Type.Method)", "UIPopupList(Type.Method)": onChange;
	// "(A.M1,B.M2)" wires several handlers, and a handler that takes an argument gets the widget's value)
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "LevelZero", new[] { new[] { "GameEnvironment", "GameEnvironment" }, new[] { "ThreadManager", "ThreadManager" }, new[] { "CrashReporter", "CrashReporter" } } },
		{ "MainMenu", Scene(new[] {
			new[] { "MainMenu", "MenuStart", "cGameUnitSound", "UnityEngine.AudioSource" },
			new[] { "MainMenu/Panel_Welcome", "UIPanel", "TweenPosition", "UnityEngine.AudioSource" },
			new[] { "MainMenu/Panel_Welcome/btnCampaign,btnTutorial,btnMultiplayer,btnSkirmish,btnBack,btnUSA,btnGER", "UIButton(MenuStart.PlayMenu_Click)" },
			new[] { "MainMenu/Panel_Buttons", "UIPanel" },
			new[] { "MainMenu/Panel_Buttons/btnPlay", "UIButton(MenuStart.Button_MenuPlay)" },
			new[] { "MainMenu/Panel_Buttons/btnOptions", "UIButton(MenuStart.Button_Options)" },
			new[] { "MainMenu/Panel_Buttons/btnEditor", "UIButton(MenuStart.Button_ScenarioEditor)" },
			new[] { "MainMenu/Panel_Buttons/btnStore", "UIButton(MenuStart.Button_Store)" },
			new[] { "MainMenu/Panel_Buttons/btnInfoUnits", "UIButton(MenuStart.Button_InfoUnits)" },
			new[] { "MainMenu/Panel_Buttons/btnRanking", "UIButton(MenuStart.Button_Ranking)" },
			new[] { "MainMenu/Panel_Buttons/btnCredits", "UIButton(MenuStart.Button_Story)" },
			new[] { "MainMenu/Panel_Buttons/btn_EXIT", "UIButton(MenuStart.Button_Quit)" },
			new[] { "MainMenu/Panel_Rogue", "UIPanel", "vWinRogueStart", "@Panel_Rogue" },
			new[] { "MainMenu/Panel_Rogue/winRogueStart" },
			new[] { "MainMenu/Panel_Rogue/winRogueStart/sprBackground,sfondo,sfondoTitle", "UISprite" },
			new[] { "MainMenu/Panel_Rogue/winRogueStart/btnUSA,btnGER,btnCancel", "UISprite", "UIButton(vWinRogueStart.Button_Click)" },
			new[] { "MainMenu/Panel_Login", "PanelLogin" },
			new[] { "MainMenu/Panel_Login/winLogin!" },
			new[] { "MainMenu/Panel_Login/winLogin/inputLogin", "UISprite", "UIInput", "@inputLogin" },
			new[] { "MainMenu/Panel_Login/winLogin/inputPassword", "UISprite", "UIInput", "@inputPassword" },
			new[] { "MainMenu/Panel_Login/winLogin/inputEmail", "UISprite", "UIInput", "@inputEmail" },
			new[] { "MainMenu/Panel_Login/winLogin/lblMessage", "UILabel", "@lblMessage" },
			new[] { "MainMenu/Panel_Login/winLogin/btnLogin", "UISprite", "UIButton(PanelLogin.OnLoginButton)" },
			new[] { "MainMenu/Panel_Login/winLogin/btnRegister", "UISprite", "UIButton(PanelLogin.OnRegisterButton)" },
			new[] { "MainMenu/Panel_Login/winLogin/btnCancel", "UISprite", "UIButton(PanelLogin.OnCancelButton)" },
			new[] { "MainMenu/Panel_Options", "vWinMainOptions", "UIPanel", "TweenPosition" },
			new[] { "MainMenu/Panel_Options/sprBack1", "UISprite" },
			new[] { "MainMenu/Panel_Options/sprBack2", "UISprite" },
			new[] { "MainMenu/Panel_Options/btnBack", "UIButton(MenuStart.Options_Click)" },
			new[] { "MainMenu/Panel_Options/btnOK", "UIButton(MenuStart.Options_Click)" },
			new[] { "MainMenu/Panel_Options/btnChangePlayer", "UIButton(MenuStart.ChangePlayer_Click)" },
			new[] { "MainMenu/Panel_Options/glSliderGraphics", "UISlider" },
			new[] { "MainMenu/Panel_Options/glSliderSounds", "UISlider" },
			new[] { "MainMenu/Panel_Options/chkMusic", "UIToggle" },
			new[] { "MainMenu/Panel_Options/chkScroll", "UIToggle" },
			new[] { "MainMenu/Panel_Options/texRank", "UITexture" },
			new[] { "MainMenu/Panel_Options/lblRankName", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblRankPoints", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblRankPointsNext", "UILabel" },
			new[] { "MainMenu/Panel_Options/txtName", "UISprite", "UIInput" },
			new[] { "MainMenu/Panel_Options/sprBackRank", "UISprite" },
			new[] { "MainMenu/Panel_Options/sprLangPopup", "UISprite", "UIPopupList(vWinMainOptions.OnChangeLang)", "items=['English','Deutsch','Français']" },
			new[] { "MainMenu/Panel_Options/sprLangFlag", "UISprite" },
			new[] { "MainMenu/Panel_Options/lblDescr1", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr2", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr3", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr4", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr5", "UILabel" },
			new[] { "MainMenu/Panel_Options/lblDescr6", "UILabel" } },
			MessageWindow) },
		{ "FieldMain", new[] {
			new[] { "GameArea", "vNguiWindowsManager" },
			new[] { "GameArea/GAME_WORLD", "UnityEngine.AudioSource", "UnityEngine.AudioSource", "GAME_INTERFACE", "GAME_WORLD", "fsmGameStateBasic_GameArea", "cInput", "vEffectsManager", "vEffectsManagerFire", "vEffectsManagerAssault", "vInfantrySimulator", "vInfantrySimulatorAI", "vTankSimulator", "vTankSimulatorAI" },
			new[] { "CameraRig", "position=[0,120,0]", "rotation=[90,0,0]" },
			new[] { "GO_EFFECTS?" },
			new[] { "GO_EFFECTS/MAP_AREAINSIDE_GRENADETARGET?,MAP_AREAINSIDE_SMOKETARGET?", "AnimateRotateObject", "UnityEngine.BoxCollider", "layer=12", "size={'x':12,'y':12,'z':0}" },
			new[] { "CameraRig/Main Camera#MainCamera", "UnityEngine.Camera", "cCamera", "CamTest", "vMapManager" },
			new[] { "CameraRig/Main Camera/goPREFAB_MAP?", "UnityEngine.BoxCollider", "layer=8", "size={'x':110,'y':0,'z':110}" },
			new[] { "CameraRig/Main Camera/PREFAB_UNIT_1?#Unit", "UnityEngine.BoxCollider", "size={'x':12,'y':2,'z':12}" },
			new[] { "CameraRig/Main Camera/PREFAB_TANK_1?,PREFAB_JEEP_1?" },
			new[] { "CameraRig/Main Camera/PREFAB_TANK_1/PREFAB_TANK_1_0?#Unit", "UnityEngine.BoxCollider", "size={'x':12,'y':2,'z':12}" },
			new[] { "CameraRig/Main Camera/PREFAB_JEEP_1/PREFAB_JEEP_1_0?#Unit", "UnityEngine.BoxCollider", "size={'x':12,'y':2,'z':12}" },
			new[] { "CameraRig/Main Camera/PREFAB_TANK_1,PREFAB_JEEP_1/TANK_TURRET?", "UnityEngine.SpriteRenderer", "sprite={}" },
			new[] { "CameraRig/Main Camera/PREFAB_ITEM?", "UnityEngine.BoxCollider", "size={'x':12,'y':2,'z':12}" },
			new[] { "Camera2D#CAMERA2D", "UnityEngine.Camera" },
			new[] { "Camera2D/Panel_Phase", "UIPanel", "TweenPosition", "vWinPhase" },
			new[] { "Camera2D/Panel_Phase/lblTitle_GER,lblTitle_US,lblSubTitle,lblContinue", "UILabel" },
			new[] { "Camera2D/Panel_Phase/sprLeader,sprTimeOfDay,sprBackMessage", "UISprite" },
			new[] { "Camera2D/Panel_Phase/sprBackMessage/lblMsgChat", "UILabel" },
			new[] { "Camera2D/Panel_Phase/btnHelp", "UISprite", "UIButton(vWinPhase.ButtonClick)" },
			new[] { "Camera2D/Panel_Phase/Panel_TurnSequence", "UIPanel", "TweenScale" },
			new[] { "Camera2D/Panel_Phase/Panel_TurnSequence/sprBack1,sprBack2,sprBack3,sprArrow1,sprArrow2,sprArrow3", "UISprite" },
			new[] { "Camera2D/Panel_Phase/Panel_TurnSequence/btnClose", "UISprite", "UIButton(vWinPhase.ButtonClick)" },
			new[] { "Camera2D/Panel_TutorialMessage", "UIPanel", "vWinTutorialMessage" },
			new[] { "Camera2D/Panel_TutorialMessage/sprSpeech,sprLeader,sprSpeechBack1,sprSpeechBack2,sprBackContinue", "UISprite" },
			new[] { "Camera2D/Panel_TutorialMessage/sprIconTouch", "UISprite", "TweenScale" },
			new[] { "Camera2D/Panel_TutorialMessage/sprArrow", "UISprite", "TweenPosition" },
			new[] { "Camera2D/Panel_TutorialMessage/sprSpeech/lblSpeech", "UILabel", "TypewriterEffect" },
			new[] { "Camera2D/Panel_TutorialMessage/lblContinue", "UILabel" },
			new[] { "Camera2D/Panel_TutorialMessage/sprBackMessage", "UITexture", "UIButton(vWinTutorialMessage.Button_Click)" },
			new[] { "Camera2D/Panel_BoxRight", "UIPanel", "vBoxRight" },
			new[] { "Camera2D/Panel_BoxRight/btn_BACK,btnMenu,btnChat", "UISprite", "UIButton(vBoxRight.Button_Click)" },
			new[] { "Camera2D/Panel_Chat", "UIPanel", "vChatWindow" },
			new[] { "Camera2D/Panel_Chat/lblMessages", "UILabel" },
			new[] { "Camera2D/Panel_Chat/btnClose", "UISprite", "UIButton(vChatWindow.Button_Click)" },
			new[] { "Camera2D/Panel_Chat/Phrases" },
			new[] { "Camera2D/Panel_Chat/Phrases/btnPhrase_1,btnPhrase_2,btnPhrase_3,btnPhrase_4,btnPhrase_5,btnPhrase_6,btnPhrase_7,btnPhrase_8", "UISprite", "UIButton(vChatWindow.Button_Click)" },
			new[] { "ParseWindow", "vParseWindow" },
			new[] { "Camera2D/Panel_BoxRight/sprUnit,sprJobDone", "UISprite" },
			new[] { "Camera2D/Panel_BoxRight/lblUnitName", "UILabel" },
			new[] { "Camera2D/Panel_Messages", "UIPanel", "vWinMessages" },
			new[] { "Camera2D/Panel_Messages/lblMessage1,lblMessage2,lblMessage3,lbl3DMessage,lblMessageFireTarget,lblMessageSpot1,lblMessageSpot2,lblMsgOpportunityFireFriend,lblMsgOpportunityFireEnemy", "UILabel" },
			new[] { "Camera2D/Panel_Messages/lblMsgEnemyAction1", "UILabel", "TweenAlpha", "UIFollowTarget" },
			new[] { "Camera2D/Panel_Messages/textureInfo", "UIWidget" },
			new[] { "Camera2D/Panel_Messages/Panel_Event,Panel_Mission", "UIPanel", "TweenScale" },
			new[] { "Camera2D/Panel_Messages/Panel_MessageBox,Panel_ActiveUnits", "UIPanel" },
			new[] { "Camera2D/Panel_Messages/Panel_Event/sprShadowEvent,texTargetEvent", "UISprite" },
			new[] { "Camera2D/Panel_Messages/Panel_Event/btn_OK_EVENT", "UISprite", "UIButton(vWinMessages.Button_Click)" },
			new[] { "Camera2D/Panel_Messages/Panel_Event/texMainEvent", "UITexture" },
			new[] { "Camera2D/Panel_Messages/Panel_Event/lblTitleEvent,lblBodyEvent,lblList", "UILabel" },
			new[] { "Camera2D/Panel_Messages/Panel_Mission/texMainMission,texLeaderMission", "UITexture" },
			new[] { "Camera2D/Panel_Messages/Panel_Mission/lblTitleMission,lblTypeMission,lblBodyMission", "UILabel" },
			new[] { "Camera2D/Panel_Messages/Panel_Mission/lblConsequence", "UILabel", "TweenPosition" },
			new[] { "Camera2D/Panel_Messages/Panel_Mission/texStarMission1,texStarMission2,sprReward,sprStar,texCheckMission", "UISprite" },
			new[] { "Camera2D/Panel_Messages/Panel_Mission/btn_OK_MISSION", "UISprite", "UIButton(vWinMessages.Button_Click)" },
			new[] { "Camera2D/Panel_Messages/Panel_MessageBox/ContainerMB", "UIWidget", "TweenAlpha" },
			new[] { "Camera2D/Panel_Messages/Panel_ActiveUnits/containerActiveUnit1,containerActiveUnit2,containerActiveUnit3,containerActiveUnit4,containerActiveUnit5,containerActiveUnit6", "UIWidget", "scriptActiveUnitInfo" },
			new[] { "Camera2D/Panel_Messages/Panel_ActiveUnits/sprTitle", "UISprite" },
			new[] { "Camera2D/Panel_Orders", "UIPanel", "vWinOrders" },
			new[] { "Camera2D/Panel_Orders/Container1,Container2,Container3,Container4,Container5,Container6,Container7,Container8,Container9,Container10,Container11", "UIWidget", "scriptButtonOrderType" },
			new[] { "Camera2D/Panel_Orders/btnProceed,btnObjectives,btnAuto", "UISprite", "UIButton(vWinOrders.Button_Click)" },
			new[] { "Camera2D/Panel_Orders/btnProceed/lblProceed", "UILabel" },
			new[] { "Camera2D/Panel_Orders/lblFondo,lblInit", "UILabel" },
			new[] { "Camera2D/Panel_Orders/lblMessageFade", "UILabel", "TweenAlpha" },
			new[] { "Camera2D/Panel_Orders/sprFondo,sprInit", "UISprite" },
			new[] { "Camera2D/Panel_MessageWait", "UIPanel", "vWinMessageWait" },
			new[] { "Camera2D/Panel_FireBox", "UIPanel", "TweenPosition", "vWinFireBox" },
			new[] { "Camera2D/Panel_FireBox/Texture,FIREMODS_UP,FIREMODS_DOWN", "UITexture" },
			new[] { "Camera2D/Panel_FireBox/up_mod_1,up_mod_2,up_mod_3,up_mod_4,down_mod_1,down_mod_2,down_mod_3,down_mod_4", "UISprite", "scriptSpriteInfoType" },
			new[] { "Camera2D/Panel_FireBox/SpriteDice1,SpriteDice2,SpriteDice3,SpriteDice4,SpriteDice5,SpriteDice6,unit_up,unit_down,unit_up_vehicle,unit_down_vehicle", "UISprite" },
			new[] { "Camera2D/Panel_FireBox/down_mod_final,up_mod_final", "UISprite", "TweenScale" },
			new[] { "Camera2D/Panel_FireBox/btn_down_up,btn_down_down,btn_up_up,btn_up_down", "UISprite", "UIButton(vWinFireBox.Button_Click)" },
			new[] { "Camera2D/Panel_FireBox/up_label_1,up_label_2,up_label_3,up_label_4,down_label_1,down_label_2,down_label_3,down_label_4,lblUpName,lblDownName", "UILabel" },
			new[] { "Camera2D/Panel_FireBox/up_label_final1,up_label_final2,down_label_final1,down_label_final2", "UILabel", "TweenScale" },
			new[] { "Camera2D/Panel_FireBox/Panel_Tutorial", "UIPanel", "TweenScale" },
			new[] { "Camera2D/Panel_FireBox/Panel_Tutorial/widget_myunit,widget_enemyunit,widget_die,widget_weapon", "UIWidget" },
			new[] { "Camera2D/Panel_FireBoxBarra", "UIPanel", "vWinFireBoxBarra" },
			new[] { "Camera2D/Panel_FireButtons", "UIPanel", "TweenPosition", "vWinFireButtons" },
			new[] { "Camera2D/Panel_FireButtons/btnFire1,btnFire2,btnFire3,btnFire4,btnFire5,sprAbility1,sprAbility2", "UISprite", "UIButton(vWinFireButtons.Button_Click)", "scriptButtonFireType", "scriptSpriteAssetType" },
			new[] { "Camera2D/Panel_FireButtons/btnDice", "UISprite", "UIButton(vWinFireButtons.Button_Click)", "TweenScale" },
			new[] { "Camera2D/Panel_FireButtons/btnHelmet,btn_Cancel,btnConfirmSticky,btnUNDO", "UISprite", "UIButton(vWinFireButtons.Button_Click)" },
			new[] { "Camera2D/Panel_FireButtons/button_high1,sprDiceScatter,sprFireRuntime", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/sprResult", "UISprite", "TweenRotation" },
			new[] { "Camera2D/Panel_FireButtons/ProgressBar", "UISprite", "UIProgressBar" },
			new[] { "Camera2D/Panel_FireButtons/lblInactiveUnitMsg,lblFireMessage1,lblFireMessage2,lblUnitFrozen,lblFired1", "UILabel" },
			new[] { "Camera2D/Panel_FireButtons/lblDiceHelp", "UILabel", "TweenAlpha" },
			new[] { "Camera2D/Panel_FireButtons/Panel_ModsDuringFire,Panel_BlastTargets,Panel_Sfondo,Panel_CombatResult", "UIPanel" },
			new[] { "Camera2D/Panel_FireButtons/Panel_DamageMarkers,Panel_Sniper", "UIPanel", "TweenPosition" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastFireIndirect", "UIPanel", "TweenPosition" },
			new[] { "Camera2D/Panel_FireButtons/Panel_Sfondo/Sfondo", "UITexture" },
			new[] { "Camera2D/Panel_FireButtons/Panel_Sfondo/Background", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_ModsDuringFire/btnMod1,btnMod2", "UISprite", "UIButton(vWinFireButtons.Button_Click)", "scriptButtonFireType", "scriptSpriteAssetType" },
			new[] { "Camera2D/Panel_FireButtons/Panel_ModsDuringFire/sprPlus,button_highMod1,button_highMod2", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastTargets/sprArrow,Background_Blast", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastTargets/btn_CancelBlast", "UISprite", "UIButton(vWinFireButtons.Button_Click)" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastTargets/TextureUnit1,TextureUnit2,TextureUnit3,TextureUnit4", "UITexture", "scriptBlastShootInfo" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastTargets/lblResult,lblMessage_Blast", "UILabel" },
			new[] { "Camera2D/Panel_FireButtons/Panel_CombatResult/sprArrow_CR,Background_CR,sprDamageDM", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_CombatResult/TextureUnit_INF,TextureUnit_TANK", "UITexture" },
			new[] { "Camera2D/Panel_FireButtons/Panel_CombatResult/lblResult_CR", "UILabel" },
			new[] { "Camera2D/Panel_FireButtons/Panel_CombatResult/Container_CR", "UIWidget" },
			new[] { "Camera2D/Panel_FireButtons/Panel_CombatResult/hitimpact_flesh_NGUI_CR" },
			new[] { "Camera2D/Panel_FireButtons/Panel_DamageMarkers/btnDM1,btnDM2,btnDM3,btnDM4,btnDM5", "UISprite", "UIButton(vWinFireButtons.Button_Click)" },
			new[] { "Camera2D/Panel_FireButtons/Panel_DamageMarkers/sprSfondoDM,sprTankShape1,sprTankShape2,sprTankShape3,sprTankShape4,sprTankShape5,sprSfondoAbility1,sprSfondoAbility2", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_Sniper/btnSN1,btnSN2,btnSN3,btnSN4,btnSN5,btnSN6", "UISprite", "UIButton(vWinFireButtons.Button_Click)" },
			new[] { "Camera2D/Panel_FireButtons/Panel_Sniper/sprSfondoSN", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastFireIndirect/sprSfondoSC,sprIconSC,sprDieSC,sprNoDieSC", "UISprite" },
			new[] { "Camera2D/Panel_FireButtons/Panel_BlastFireIndirect/lblMessage1SC,lblMessage2SC", "UILabel" },
			new[] { "Camera2D/Panel_DiceCamera", "UIPanel", "vWinDiceCamera" },
			new[] { "Camera2D/Panel_DiceCamera/dice1,dice2,dice3,dice4,dice5,dice6", "UnityEngine.MeshRenderer", "UnityEngine.Animation", "UnityEngine.AudioSource", "cGameUnitSound", "AnimateUnitTransparentByCommand" },
			new[] { "Camera2D/Panel_Reroll", "UIPanel", "TweenScale", "vWinReroll" },
			new[] { "Camera2D/Panel_Reroll/lblTitle,lblMessage", "UILabel" },
			new[] { "Camera2D/Panel_Reroll/sprBack1,sprVeteran", "UISprite" },
			new[] { "Camera2D/Panel_Reroll/btn_REROLL,btn_CANCEL", "UISprite", "UIButton(vWinReroll.Button_Click)" },
			new[] { "Camera2D/Panel_EndSupplyCheck", "UIPanel", "TweenScale", "vWinEndSupplyCheck" },
			new[] { "Camera2D/Panel_EndSupplyCheck/lblTitle,lblMessage", "UILabel" },
			new[] { "Camera2D/Panel_EndSupplyCheck/sprBack1", "UISprite", "UnityEngine.BoxCollider" },
			new[] { "Camera2D/Panel_EndSupplyCheck/btn_OK,btn_CANCEL", "UISprite", "UIButton(vWinEndSupplyCheck.Button_Click)" },
			new[] { "Camera2D/Panel_Options", "UIPanel", "vWinOptions" },
			new[] { "Camera2D/Panel_Options/btnRestart,btnAbandon,btnReturnMainMenu,btnClose", "UISprite", "UIButton(vWinOptions.Button_Click)" },
			new[] { "Camera2D/Panel_Options/back01,back02,backShadow", "UISprite" },
			new[] { "Camera2D/Panel_EndGame", "UIPanel", "vWinEndGame" },
			new[] { "Camera2D/Panel_Info_Unit", "UIPanel", "TweenScale", "vWinInfo_Unit" },
			new[] { "Camera2D/Panel_Info_Unit/sprMainBack,sprBackAbilities,sprBackWeapons,tex_Side1,tex_Side2,tex_SideTank,SprAbility1,SprAbility2,SprAbility3,SprAbility4,SprAbility5,sprWeapon1,sprWeapon2,sprWeaponShared1,sprWeaponShared2,sprWeaponShared3,sprWTrait1,sprWTrait2,sprWTrait3,sprWTrait4,sprWTrait5,sprWTrait6,sprBackSharedAssets,sprBackDamages,sprDamage1,sprDamage2,sprDamage3,sprDamage4,sprSuppressed1,sprSuppressed2,sprSuppressed3,sprSuppressed4,sprBackTitle,sprBackTitleFlag", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit/btnClose", "UISprite", "UIButton(vWinInfo_Unit.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Unit/lblType,lblName,lblSideFront,lblSideBack,lblDescr,lblTitleAbilities,lblTitleSharedAssets,lblTitleDamages,lblNoDamage", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/widTerrain1,widTerrain2", "UIWidget" },
			new[] { "Camera2D/Panel_Info_Unit/SprAbility1/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/SprAbility2/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/SprAbility3/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/SprAbility4/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/SprAbility5/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait1/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait2/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait3/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait4/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait5/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWTrait6/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeapon1/lblDescr,lblA1,lblA2,lblA3", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeapon2/lblDescr,lblA1,lblA2,lblA3", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared1/lblDescr,lblA1,lblA2,lblA3", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared1/sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared1/sprAvailable/lblNumber", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared2/lblDescr,lblA1,lblA2,lblA3", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared2/sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared2/sprAvailable/lblNumber", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared3/lblDescr,lblA1,lblA2,lblA3", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared3/sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit/sprWeaponShared3/sprAvailable/lblNumber", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon", "UIPanel", "TweenScale", "vWinInfo_Unit_Weapon" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon/goBase" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon/goBase/sprBackWeapon,sprWeapon1,sprWTrait1,sprWTrait2,sprWTrait3,sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon/goBase/btnClose", "UISprite", "UIButton(vWinInfo_Unit_Weapon.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon/goBase/sprBackWeapon/lblType", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Weapon/goBase/lblMessageBottom", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Ability", "UIPanel", "TweenScale", "vWinInfo_Unit_Ability" },
			new[] { "Camera2D/Panel_Info_Unit_Ability/goBase" },
			new[] { "Camera2D/Panel_Info_Unit_Ability/goBase/sprBackWeapon,sprAbility,sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit_Ability/goBase/btnClose", "UISprite", "UIButton(vWinInfo_Unit_Ability.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Unit_Ability/goBase/sprBackWeapon/lblType", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Ability/goBase/lblMessageBottom,lblMainDescr", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Consumable", "UIPanel", "TweenScale", "vWinInfo_Unit_Consumable" },
			new[] { "Camera2D/Panel_Info_Unit_Consumable/sprBackWeapon,sprWeapon1,sprWTrait1,sprWTrait2,sprWTrait3,sprAvailable", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit_Consumable/btnClose", "UISprite", "UIButton(vWinInfo_Unit_Consumable.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Unit_Consumable/sprBackWeapon/lblType", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Consumable/lblMessageBottom", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Square", "UIPanel", "TweenScale", "vWinInfo_Unit_Square" },
			new[] { "Camera2D/Panel_Info_Unit_Square/sprBackArea,sprSquare,sprWTrait1,sprWTrait2,sprWTrait3,sprWTrait4", "UISprite" },
			new[] { "Camera2D/Panel_Info_Unit_Square/btnClose", "UISprite", "UIButton(vWinInfo_Unit_Square.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Unit_Square/lblDescr,lblDescr2", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Square/sprWTrait1/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Square/sprWTrait2/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Square/sprWTrait3/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Unit_Square/sprWTrait4/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Building", "UIPanel", "TweenScale", "vWinInfo_Building" },
			new[] { "Camera2D/Panel_Info_Building/sprBackArea,sprWTrait1", "UISprite" },
			new[] { "Camera2D/Panel_Info_Building/sprBuilding,sprWTrait2,sprWTrait3,sprWTrait4", "UITexture" },
			new[] { "Camera2D/Panel_Info_Building/btnClose", "UISprite", "UIButton(vWinInfo_Building.Button_Click)" },
			new[] { "Camera2D/Panel_Info_Building/lblDescr,lblDescr2", "UILabel" },
			new[] { "Camera2D/Panel_Info_Building/sprWTrait1/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Building/sprWTrait2/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Building/sprWTrait3/Label", "UILabel" },
			new[] { "Camera2D/Panel_Info_Building/sprWTrait4/Label", "UILabel" },
			new[] { "Camera2D/Panel_Tutorial_INF", "UIPanel", "vWinTutorial_INF" },
			new[] { "Camera2D/Panel_Tutorial_INF/sprArrow1,sprArrow2,sprArrow3,sprArrow4,sprArrow5,sprArrow6", "UISprite", "TweenPosition" },
			new[] { "Camera2D/Panel_Tutorial_INF/sprBack,sprUnit", "UISprite" },
			new[] { "Camera2D/Panel_Tutorial_INF/lblTitle,lblType", "UILabel" },
			new[] { "Camera2D/Panel_Tutorial_INF/lblMsg", "UILabel", "TypewriterEffect" },
			new[] { "Camera2D/Panel_Tutorial_INF/btnBackward,btnForward,btnINF,btnLV,btnTANK,btnClose", "UISprite", "UIButton(vWinTutorial_INF.Button_Click)" },
			new[] { "Camera2D/Panel_Tutorial_LV", "UIPanel", "vWinTutorial_LV" },
			new[] { "Camera2D/Panel_Tutorial_LV/sprArrow1,sprArrow2,sprArrow3,sprArrow4,sprArrow5,sprArrow6", "UISprite", "TweenPosition" },
			new[] { "Camera2D/Panel_Tutorial_LV/sprBack,sprUnit", "UISprite" },
			new[] { "Camera2D/Panel_Tutorial_LV/lblTitle,lblType", "UILabel" },
			new[] { "Camera2D/Panel_Tutorial_LV/lblMsg", "UILabel", "TypewriterEffect" },
			new[] { "Camera2D/Panel_Tutorial_LV/btnBackward,btnForward,btnINF,btnLV,btnTANK,btnClose", "UISprite", "UIButton(vWinTutorial_LV.Button_Click)" },
			new[] { "Camera2D/Panel_Tutorial_TANK", "UIPanel", "vWinTutorial_TANK" },
			new[] { "Camera2D/Panel_Tutorial_TANK/sprArrow1,sprArrow2,sprArrow3,sprArrow4,sprArrow5,sprArrow6,sprArrow7,sprArrow8", "UISprite", "TweenPosition" },
			new[] { "Camera2D/Panel_Tutorial_TANK/sprBack,sprUnit", "UISprite" },
			new[] { "Camera2D/Panel_Tutorial_TANK/lblTitle,lblType", "UILabel" },
			new[] { "Camera2D/Panel_Tutorial_TANK/lblMsg", "UILabel", "TypewriterEffect" },
			new[] { "Camera2D/Panel_Tutorial_TANK/btnBackward,btnForward,btnINF,btnLV,btnTANK,btnClose", "UISprite", "UIButton(vWinTutorial_TANK.Button_Click)" },
			new[] { "Atlases" },
			new[] { "Atlases/InfoAtlas", "UIAtlas" },
			new[] { "Atlases/UnitENGAtlas", "UIAtlas" },
			new[] { "Atlases/UnitUSAAtlas", "UIAtlas" },
			new[] { "Atlases/UnitGERAtlas", "UIAtlas" },
			new[] { "Atlases/UnitENGAtlas_back", "UIAtlas" },
			new[] { "Atlases/UnitUSAAtlas_back", "UIAtlas" },
			new[] { "Atlases/UnitGERAtlas_back", "UIAtlas" },
		} },
		{ "MainMenuCampaign2", new[] { new[] { "MainMenuCampaign2", "MenuStart2" }, new[] { "btnUS", "UIButton(MenuStart2.Button_US)" }, new[] { "btnGERMAN", "UIButton(MenuStart2.Button_GERMAN)" }, new[] { "btnUK", "UIButton(MenuStart2.Button_UK)" }, new[] { "btnBack", "UIButton(MenuStart2.Button_Back)" } } },
		{ "Skirmish", new[] {
			new[] { "MapPreviewerContainer", "UnityEngine.AudioSource" },
			new[] { "MapPreviewerContainer/MapPreviewer", "MapPreviewer" },
			new[] { "QuickMenu", "PanelQuickMenu" },
			new[] { "QuickMenu/mapPreviewerPrefab", "MapPreviewer" },
			new[] { "PanelTitleBar" },
			new[] { "PanelButtons" },
			new[] { "PanelButtons/sprBtnBack,sprBtnPlay", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelButtons/sprBtnPlay/lblPlay", "UILabel" },
			new[] { "PanelButtons/sprBtnHelp", "UISprite", "UIButton" },
			new[] { "PanelQuickMenu" },
			new[] { "PanelQuickMenu/MapContainer0,MapContainer1,MapContainer2,SideContainer0,SideContainer1" },
			new[] { "PanelQuickMenu/MapContainer0/Map", "UISprite" },
			new[] { "PanelQuickMenu/MapContainer1/Map", "UISprite" },
			new[] { "PanelQuickMenu/MapContainer2/Map", "UISprite" },
			new[] { "PanelQuickMenu/MapContainer0/Checkmark", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelQuickMenu/MapContainer1/Checkmark", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelQuickMenu/MapContainer2/Checkmark", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelQuickMenu/MapContainer0/Lock", "UITexture" },
			new[] { "PanelQuickMenu/MapContainer1/Lock", "UITexture" },
			new[] { "PanelQuickMenu/MapContainer2/Lock", "UITexture" },
			new[] { "PanelQuickMenu/MapContainer0/Lock/lblLock", "UILabel" },
			new[] { "PanelQuickMenu/MapContainer1/Lock/lblLock", "UILabel" },
			new[] { "PanelQuickMenu/MapContainer2/Lock/lblLock", "UILabel" },
			new[] { "PanelQuickMenu/MapContainer0/Lock/sprLock", "UISprite" },
			new[] { "PanelQuickMenu/MapContainer1/Lock/sprLock", "UISprite" },
			new[] { "PanelQuickMenu/MapContainer2/Lock/sprLock", "UISprite" },
			new[] { "PanelQuickMenu/SideContainer0/Icon", "UISprite" },
			new[] { "PanelQuickMenu/SideContainer1/Icon", "UISprite" },
			new[] { "PanelQuickMenu/SideContainer0/Checkmark", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelQuickMenu/SideContainer1/Checkmark", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelQuickMenu/arrow0,arrow1,arrow2,arrow3", "UISprite", "UIButton(PanelQuickMenu.Button_Click)", "TweenPosition" },
			new[] { "PanelQuickMenu/hourSlider", "UISlider(PanelQuickMenu.OnChangeDayTime)" },
			new[] { "PanelQuickMenu/lblHour,lblMapTitle,lblHiScore,lblNotCompleted", "UILabel" },
			new[] { "PanelQuickMenu/sprCupIcon", "UITexture" },
			new[] { "PanelQuickMenu/sprLocked", "UISprite", "TweenAlpha", "TweenScale", "UnityEngine.AudioSource" },
			new[] { "PanelQuickMenu/sprLocked/Label", "UILabel" },
			new[] { "Point light", "UnityEngine.Light" },
			new[] { "RecruitmentName" },
			new[] { "RecruitmentName/lblRecruitmentName", "UILabel" },
			new[] { "RecruitmentName/armyArrow0,armyArrow1", "UISprite", "UIButton(PanelQuickMenu.Button_Click)" },
			new[] { "PanelPurchase", "PanelPurchase" },
			new[] { "Atlases" },
			new[] { "Atlases/RecruitGERAtlas,RecruitUSAAtlas,CounterGERAtlas,CounterUSAAtlas,UnitGERAtlas,UnitUSAAtlas,UnitGERAtlas_back,UnitUSAAtlas_back", "UIAtlas" },
		} },
		{ "Campaign", Scene(new[] {
			new[] { "PanelCampaignsRoot", "PanelCampaignsRoot", "barButtons=" },
			new[] { "PanelCampaignsRoot/PanelCampaigns", "UIPanel", "PanelCampaigns2" },
			new[] { "PanelCampaignsRoot/PanelCampaigns/gridScrCampaigns", "UIGrid" },
			new[] { "PanelCampaignsRoot/PanelCampaigns/lblScenarioTitle,lblRanking,lblPoints,lblScenarioDescr,lblTitleCampaign", "UILabel" },
			new[] { "PanelCampaignsRoot/PanelCampaigns/sprDifficulty,sprMaxDifficulty,sprCampaignsBackUp,sprCampaignsBack,sprCampaignBackAndIcon,sprScenarioDescrBack,frameDifficulty,framePoints,frameRanking,sprIcon", "UISprite" },
			new[] { "PanelCampaignsRoot/PanelCampaigns/texCampaignImage,Texture_mainback,Texture_bottomback", "UITexture" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail", "UIPanel", "PanelCampaignsDetail" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/gridScrScenarios", "UIGrid" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/lblCampaignTitle,lblScenarioDescr,lblScenarioTitle,lblScenarioDuration,lblPrimaryObjective,lblSecondaryObjective,lblInitiative", "UILabel" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/sprDifficulty,sprMaxDifficulty,sprScenarioDetailBackBriefing,sprScenarioDetailBackMain,sprCampaignTitleBack,frameDifficulty,frameDuration,framePrimary,frameSecondary,frameInitiative", "UISprite" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/texCampaignImage", "UITexture" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog", "UIPanel", "PanelCampaignsDialog" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/texLeftCharacter,texRightCharacter", "UITexture", "TweenPosition" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/txtDialog", "UILabel", "TypewriterEffect" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/txtName,lblClickToContinue", "UILabel" } },
			MessageWindow,
			new[] {
			new[] { "PanelCampaignBar", "UIPanel" },
			new[] { "PanelCampaignBar/sprBar", "UITexture" },
			new[] { "PanelCampaignBar/sprBtnPlay,sprBtnPlayScenario,sprBtnBuy,sprBtnTutorial,sprBtnBack,sprBtnSkip,sprBtnHelp,sprBtnResignScenario", "UISprite", "UIButton" },
			new[] { "PanelCampaignBar/sprBtnPlayScenario,sprBtnBuy/Label", "UILabel" },
			new[] { "PanelCampaignBar/sprBtnPrize", "UISprite", "UIButton(PanelCampaignsDetail.Button_Click)" },
			new[] { "sprBackgroundGER,sprBackgroundUSA", "UISprite" } }, PrizeWindow) },
		{ "EndCampaign", Scene(new[] {
			new[] { "Panel_EndCampaign", "UIPanel", "vWinEndCampaign" },
			new[] { "Panel_EndCampaign/Panel_Back", "UIPanel" },
			new[] { "Panel_EndCampaign/Panel_Back/TextureBackGER,TextureBackALL", "UITexture" },
			new[] { "Panel_EndCampaign/TITLE,SUBTITLE,lblSpeech,lblResult,lblScore", "UILabel" },
			new[] { "Panel_EndCampaign/texRibbon2,sprGold,sprBack2", "UISprite" },
			new[] { "Panel_EndCampaign/texHero", "UITexture" },
			new[] { "Panel_EndCampaign/lblScore/NGUI_Psys_sparks_FAST" },
			new[] { "Panel_EndCampaign/texRibbon2/NGUI_Psys_sparks_FAST" },
			new[] { "Panel_EndCampaign/texRibbon2/sprMiniRib", "UISprite" },
			new[] { "Panel_EndCampaign/btn_BACK", "UISprite", "UIButton(vWinEndCampaign.Button_Click)" } }, PrizeWindow) },
		{ "CampaignStory", Scene(new[] {
			new[] { "PanelCampaignsRoot", "PanelCampaignsRootStory", "barButtons=" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail", "UIPanel", "PanelCampaignsDetailStory" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/lblCampaignTitle,lblScenarioDescr,lblScenarioTitle,lblScenarioDuration,lblPrimaryObjective,lblSecondaryObjective,lblInitiative,lblBestScore,lblGoldAmount", "UILabel" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/sprScenarioDetailBackBriefing,sprScenarioDetailBackMain,sprCampaignTitleBack,frameBestScore,frameDuration,framePrimary,frameSecondary,frameInitiative,sprHelmetNumber", "UISprite" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/texCampaignImage,texTodoMap,texDoneMap,texCurrentMap,texHelmet", "UITexture" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/DynamicScore", "UIWidget" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDetail/helmetTextures0,helmetTextures1,barTextures0,barTextures1" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog", "UIPanel", "PanelCampaignsDialogStory" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/texLeftCharacter,texRightCharacter", "UITexture", "TweenPosition" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/txtDialog", "UILabel", "TypewriterEffect" },
			new[] { "PanelCampaignsRoot/PanelCampaignsDialog/txtName", "UILabel" },
			new[] { "PanelCampaignBar", "UIPanel" },
			new[] { "PanelCampaignBar/sprBar", "UITexture" },
			new[] { "PanelCampaignBar/sprBtnPlay,sprBtnBack,sprBtnSkip,sprBtnResign", "UISprite", "UIButton" },
			new[] { "PanelCampaignBar/sprBtnPlay/Label", "UILabel" },
			new[] { "PanelCampaignBar/sprBtnPrize", "UISprite", "UIButton(PanelCampaignsDetailStory.Button_Click)" },
			new[] { "sprBackgroundGER,sprBackgroundUSA", "UISprite" },
			new[] { "winHelpCampaignOver!", "UIPanel", "vWindow_EndRogueLost" },
			new[] { "winHelpCampaignOver/Container", "UIWidget", "TweenScale" },
			new[] { "winHelpCampaignOver/Container/lblTitle,lblBody,lblScoreDescr,lblScoreNumer", "UILabel" },
			new[] { "winHelpCampaignOver/Background", "UISprite", "UIButton(vWindow_EndRogueLost.Button_Click)" } }, PrizeWindow) },
		{ "Leaderboard", new[] {
			new[] { "Panel_Leaderboard", "UIPanel", "vWinLeaderboard" },
			new[] { "Panel_Leaderboard/CMP0,CMP1,CMP2,CMP3,CMP4", "UIWidget" },
			new[] { "Panel_Leaderboard/TITLE", "UILabel" },
			new[] { "Panel_Leaderboard/Background", "UITexture" },
			new[] { "Panel_Leaderboard/btnBack,btnHelp,btnLeaderboard", "UISprite", "UIButton(vWinLeaderboard.Button_Click)" },
			new[] { "Panel_Leaderboard/WinRanking", "vWinRanking", "TweenPosition" },
			new[] { "Panel_Leaderboard/panelRank", "UIPanel", "winRankScrollView" },
			new[] { "Panel_Leaderboard/panelRank/grid", "UIGrid", "UICenterOnChild" },
			new[] { "Panel_Leaderboard/panelRank/grid/Rank1,Rank2,Rank3,Rank4,Rank5" },
			new[] { "Panel_Leaderboard/panelHelpAwards", "UIPanel", "win_HelpAwards" },
			new[] { "Panel_Leaderboard/panelHelpAwards/btnClose", "UISprite", "UIButton(win_HelpAwards.Button_Click)" },
			new[] { "winLeaderboard", "UIPanel", "TweenPosition", "WinLeaderboard" },
			new[] { "winLeaderboard/scrCampaigns,scrScores,scrScenarios", "UIScrollView" },
			new[] { "winLeaderboard/scrCampaigns/gridScrCampaigns", "UIGrid" },
			new[] { "winLeaderboard/scrScores/gridScrScores", "UIGrid" },
			new[] { "winLeaderboard/scrScenarios/scenarioCellAll,scenarioCell1,scenarioCell2,scenarioCell3,scenarioCell4,scenarioCell5,scenarioCell6", "UIToggle", "UIButton(WinLeaderboard.FetchScores)", "group=2" },
			new[] { "winLeaderboard/yourScoreCell", "UIWidget" },
			new[] { "winLeaderboard/lblLoadingScores", "UILabel" },
			new[] { "winLeaderboard/btnCloseLeaderboard", "UISprite", "UIButton(WinLeaderboard.Hide)" } } },
		{ "Store", Scene(new[] {
			new[] { "PanelStore", "PanelStore", "UnibillerInitializer" },
			new[] { "PanelStore/sprBtnBack,sprBtnRestorePurchases", "UISprite", "UIButton(PanelStore.Button_Click)" },
			new[] { "PanelStore/scrPurchaseItems,scrScreenshots", "UIScrollView" },
			new[] { "PanelStore/scrPurchaseItems/gridScrPurchaseItems", "UIGrid" },
			new[] { "PanelStore/scrScreenshots/gridScrScreenshots", "UIGrid" },
			new[] { "PanelStore/lblCannotConnect,lblPreviewTitle,lblPreviewMainText", "UILabel" },
			new[] { "PanelStore/sprPreviewImage", "UITexture" } },
			MessageWindow) },
		{ "InfoUnits", new[] {
			new[] { "Camera#MainCamera", "UnityEngine.Camera", "cInputEditor", "orthographic=true", "orthographicSize=360", "position=[0,0,-100]" },
			new[] { "Camera2D#CAMERA2D", "UnityEngine.Camera" },
			new[] { "InfoUnits", "InfoUnitsPanelHandler" },
			new[] { "InfoUnits/unitListPanelGER", "UnitListPanelManager", "side='GER'", "GameAsset=XML/MAPS/UNIT_EDITOR", "itemName='UNIT'", "attributeName='SPRITE'", "item=Prefabs/unitCard", "position=[-820,84,0]" },
			new[] { "InfoUnits/unitListPanelUSA!", "UnitListPanelManager", "side='USA'", "GameAsset=XML/MAPS/UNIT_EDITOR", "itemName='UNIT'", "attributeName='SPRITE'", "item=Prefabs/unitCard", "position=[-820,84,0]" },
			new[] { "InfoUnits/unitListPanelENG!", "UnitListPanelManager", "side='ENG'", "GameAsset=XML/MAPS/UNIT_EDITOR", "itemName='UNIT'", "attributeName='SPRITE'", "item=Prefabs/unitCard", "position=[-820,84,0]" },
			new[] { "InfoUnits/unitListPanelGER,unitListPanelUSA,unitListPanelENG/itemList", "UIGrid", "cellWidth=80" },
			new[] { "Prefabs", "position=[0,5000,0]" },
			new[] { "Prefabs/unitCard" },
			new[] { "Prefabs/unitCard/sprite#UnitItem", "UISprite", "SelectableUnit", "UnityEngine.BoxCollider" },
			new[] { "InfoUnits/btnGER", "UISprite", "UIButton(InfoUnitsPanelHandler.OnButtonGER)" },
			new[] { "InfoUnits/btnUSA", "UISprite", "UIButton(InfoUnitsPanelHandler.OnButtonUSA)" },
			new[] { "InfoUnits/btnENG", "UISprite", "UIButton(InfoUnitsPanelHandler.OnButtonENG)" },
			new[] { "InfoUnits/btnBOOK", "UISprite", "UIButton(InfoUnitsPanelHandler.OnButtonBOOK)" },
			new[] { "InfoUnits/btnBack", "UISprite", "UIButton(InfoUnitsPanelHandler.OnBackButton)" },
			new[] { "InfoUnits/UnitGER,UnitUSA,UnitGE2,UnitENG,UnitENG_BACK,UnitGER_BACK,UnitUSA_BACK,Atlas7,UnitGE2_BACK", "UIAtlas" },
			new[] { "InfoUnits/Panel_WinInfo_Unit", "UIPanel", "TweenScale", "vWinInfo_Unit_Wiki", "cGameUnit" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprMainBack,sprBackAbilities,sprBackWeapons,tex_Side1,tex_Side2,tex_SideTank,SprAbility1,SprAbility2,SprAbility3,SprAbility4,sprWeapon1,sprWeapon2,sprWeaponShared1,sprWeaponShared2,sprWeaponShared3,sprWTrait1,sprWTrait2,sprWTrait3,sprWTrait4,sprWTrait5,sprWTrait6,sprBackTitleFlag", "UISprite" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/lblType,lblName,lblSideFront,lblSideBack,lblDescr,lblTitle_Abilities1,lblTitle_Abilities2", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/SprAbility1/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/SprAbility2/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/SprAbility3/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/SprAbility4/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait1/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait2/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait3/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait4/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait5/Label", "UILabel" },
			new[] { "InfoUnits/Panel_WinInfo_Unit/sprWTrait6/Label", "UILabel" },
			new[] { "InfoUnits/Panel_Topics", "@unitListPanelBOOK", "UIPanel", "vWinPanelTopics" },
			new[] { "InfoUnits/Panel_Topics/Grid", "UIGrid" },
			new[] { "InfoUnits/Panel_Topics/Grid/TopicItem1,TopicItem2,TopicItem3,TopicItem4,TopicItem5,TopicItem6,TopicItem7,TopicItem8", "UISprite", "scriptTopicItem", "UIButton(vWinPanelTopics.Button_Click)" },
			new[] { "InfoUnits/Panel_Rules", "@Panel_Rules", "UIPanel", "TweenScale", "vWinInfoRules" },
			new[] { "InfoUnits/Panel_Rules/Background", "UISprite" },
			new[] { "InfoUnits/Panel_Rules/sprArrowRight,sprArrowLeft", "UISprite", "UIButton(vWinInfoRules.Button_Click)" },
			new[] { "InfoUnits/Panel_Rules/ScreenShot", "UITexture", "TweenAlpha" },
			new[] { "InfoUnits/Panel_Rules/widInfo1,widInfo2,widInfo3,widInfo4", "UIWidget", "UIButton(vWinInfoRules.Button_Click)" } } },
		{ "RecruitmentTileStory", new[] {
			new[] { "PanelPurchaseStory", "UIPanel", "PanelPurchaseStory" },
			new[] { "PanelPurchaseStory/audioSource", "UnityEngine.AudioSource" },
			new[] { "scrSideBar,scrItems,scrUnits", "UIPanel", "UIScrollView" },
			new[] { "scrSideBar/tblSideBar", "UITable" },
			new[] { "scrItems/tblItems", "UITable" },
			new[] { "scrUnits/tblUnits", "UITable" },
			new[] { "lblGoldAmount,lblOrderAmount,lblRogueMissionNumber,lblUnitName,lblUnitDescription", "UILabel" },
			new[] { "sprSidePaper", "UISprite" },
			new[] { "grdOrders", "UIGrid" },
			new[] { "ArmyPanel", "UIPanel", "TweenPosition" },
			new[] { "sprBtnBack,sprBtnRestart,sprBtnUndo,sprBtnRedo,sprBtnPlay,btnShowArmy,btnHideArmy,dhItems", "UISprite", "UIButton(PanelPurchaseStory.Button_Click)" },
			new[] { "Atlases" },
			new[] { "Atlases/RecruitUSAAtlas,RecruitGERAtlas,CounterUSAAtlas,CounterGERAtlas,UnitUSAAtlas,UnitGERAtlas,UnitUSAAtlas_back,UnitGERAtlas_back", "UIAtlas" } } },
		{ "EndMissionStory", Scene(new[] {
			new[] { "Main Camera#MainCamera", "UnityEngine.Camera", "UnityEngine.AudioSource", "MenuEndMissionStory" },
			new[] { "UI Root" },
			new[] { "UI Root/Panel_Back", "UIPanel" },
			new[] { "UI Root/Panel_Back/TextureBackGER,TextureBackALL", "UITexture", "TweenColor" },
			new[] { "UI Root/Panel_EndMission", "UIPanel", "TweenPosition", "vWinEndGameStory" },
			new[] { "UI Root/Panel_EndMission/btn_BACK", "UISprite", "UIButton(vWinEndGameStory.Button_Click)" } },
			EndMissionPanel,
			new[] {
			new[] { "sprHighscore,sprLevelUp", "UISprite" } }) },
		{ "PlayOnline", Scene(new[] {
			new[] { "PanelMPBar", "PanelMPBar" },
			new[] { "PanelMPBar/PrefabMapPreviewer", "MapPreviewer" },
			new[] { "PanelMPBar/sprBtnMyGames,sprBtnChallenges,sprBtnNewChallenge", "UISprite", "UIButton(PanelMPBar.Button_Click)", "UIToggle" },
			new[] { "PanelMPBar/sprBtnBack,sprBtnRefresh,sprBtnHelp", "UISprite", "UIButton(PanelMPBar.Button_Click)" },
			new[] { "PanelMPBar/sprBtnRefresh/Texture", "UITexture", "TweenRotation" },
			new[] { "PanelMPBar/panelMyGames,panelChallenges,panelNewChallenge", "UIPanel" },
			new[] { "PanelMPBar/panelMyGames/scrMyGames", "UIScrollView" },
			new[] { "PanelMPBar/panelMyGames/scrMyGames/gridScrMyGames", "UIGrid" },
			new[] { "PanelMPBar/panelChallenges/scrChallenges", "UIScrollView" },
			new[] { "PanelMPBar/panelChallenges/scrChallenges/gridScrChallenges", "UIGrid" },
			new[] { "PanelMPBar/panelNewChallenge/scrScenarios", "UIScrollView" },
			new[] { "PanelMPBar/panelNewChallenge/scrScenarios/gridScrScenarios", "UIGrid" },
			new[] { "PanelMPBar/panelNewChallenge/txtChallengePassword", "UISprite", "UIInput" },
			new[] { "PanelMPBar/panelNewChallenge/ToggleSide1,ToggleSide2", "UISprite", "UIButton(PanelMPBar.Button_Click)", "UIToggle" },
			new[] { "PanelMPBar/panelNewChallenge/sprBtnIssueChallenge", "UISprite", "UIButton(PanelMPBar.Button_Click)" },
			new[] { "PanelMPBar/lblPreviewScenarioTitle,lblPreviewMainText", "UILabel" },
			new[] { "PanelMPBar/armyPoints", "UIWidget" },
			new[] { "PanelMPBar/armyPoints/lblArmyPoints0,lblArmyPoints1", "UILabel" },
			new[] { "PreviewerCamera", "UnityEngine.Camera" },
			new[] { "PreviewerCamera/MapPreviewerContainer" },
			new[] { "GameSwitcherManager", "GameSwitcherManager" } },
			MessageWindow) },
		{ "MpPurchase", Scene(new[] {
			new[] { "PanelPurchase", "PanelPurchase" },
			new[] { "PanelPurchase/audioSource", "UnityEngine.AudioSource" },
			new[] { "PanelPurchase/sprTopBar" },
			new[] { "PanelPurchase/sprTopBar/sprBtnBack,sprBtnPlay", "UISprite", "UIButton(MpPurchase.Button_Click)" },
			new[] { "PanelPurchase/ArmyPanel" },
			new[] { "PanelPurchase/ArmyPanel/lblArmyTitle,lblUnitName,lblUnitDescription", "UILabel" },
			new[] { "PanelPurchase/titleArmy0,titleArmy1" },
			new[] { "PanelPurchase/titleArmy0/lblSelectArmySide", "UILabel" },
			new[] { "PanelPurchase/titleArmy1/lblSelectArmySide", "UILabel" },
			new[] { "PanelPurchase/scrSideBar,scrItems,scrUnits", "UIScrollView" },
			new[] { "PanelPurchase/scrSideBar/tblSideBar", "UITable" },
			new[] { "PanelPurchase/scrItems/tblItems", "UITable" },
			new[] { "PanelPurchase/scrUnits/tblUnits", "UITable" },
			new[] { "PanelPurchase/lblGoldAmount", "UILabel" },
			new[] { "PanelPurchase/sprSidePaper", "UISprite" },
			new[] { "PanelPurchase/grdOrders", "UIGrid" },
			new[] { "MpPurchase", "MpPurchase" },
			new[] { "Atlases" },
			new[] { "Atlases/RecruitGERAtlas,RecruitUSAAtlas,CounterGERAtlas,CounterUSAAtlas,UnitGERAtlas,UnitUSAAtlas,UnitGERAtlas_back,UnitUSAAtlas_back", "UIAtlas" } },
			MessageWindow) },
		{ "ScenarioEditorFinalUser", new[] {
			new[] { "Editor", "ScenarioCreator", "GameState_Manager", "ControllerManager", "cInputEditor", "EffectManagerEditor" },
			new[] { "EasyTouch", "EasyTouch", "autoSelect=true" },
			new[] { "Prefabs!" },
			new[] { "Camera2D#CAMERA2D", "UnityEngine.Camera", "orthographic=true", "orthographicSize=360", "position=[0,5000,0]" },
			new[] { "Main Camera#MainCamera", "UnityEngine.Camera", "CameraManager", "orthographic=true", "position=[0,10,0]", "rotation=[90,0,0]" },
			new[] { "Map3dManager", "Map3dManager", "mapQuad=Prefabs/mapQuad", "units=Prefabs/unit1,Prefabs/unit15,Prefabs/unit2", "item=Prefabs/item3D", "buildings=Prefabs/building1x1,Prefabs/building2x1,Prefabs/building2x2,Prefabs/building3x2,Prefabs/building2x3,Prefabs/building3x3", "xStartPos=[0,0,0]", "yStartPos=[0,0,0]", "microSquareSize=0.0714286" },
			new[] { "Map3dManager/firstMicroSquare", "position=[-0.4642857,0,0.4642857]" },
			new[] { "Map3dManager/unitsContainer,buildingsContainer,objectsContainer,gridContainer" },
			new[] { "Prefabs/unit1,unit15,unit2", "PositionableUnit", "UnityEngine.BoxCollider", "size={'x':0.14,'y':0.1,'z':0.14}" },
			new[] { "Prefabs/unit1/toRender", "UnityEngine.MeshRenderer" },
			new[] { "Prefabs/unit15/toRender", "UnityEngine.MeshRenderer" },
			new[] { "Prefabs/unit2/toRender", "UnityEngine.MeshRenderer" },
			new[] { "Prefabs/mapQuad#Map3D", "GridManager", "UnityEngine.BoxCollider", "layer=14", "size={'x':1,'y':0.01,'z':1}" },
			new[] { "Prefabs/mapQuad/toRender", "UnityEngine.MeshRenderer" },
			new[] { "Prefabs/building1x1,building2x1,building2x2,building3x2,building2x3,building3x3", "PositionableBuilding", "UnityEngine.BoxCollider", "UnityEngine.MeshRenderer", "size={'x':0.14,'y':0.1,'z':0.14}" },
			new[] { "Atlases" },
			new[] { "Atlases/Map,Building,UnitGER,UnitUSA,RecruitTileGER,RecruitTileUSA,CounterGER,CounterUSA,Item,UnitENG", "UIAtlas", "spriteList=[{'name':'tile'}]" },
			new[] { "UI", "MenuManager", "position=[0,5000,100]", "recruitSlider=UI/mapSizePanel/secondPanel/recruitPointsSlider/recruitSlider", "recruitPointLabel=UI/mapSizePanel/secondPanel/recruitPointsSlider/recruitPointLabel", "roundSlider=UI/mapSizePanel/secondPanel/roundSlider", "roundLabel=UI/mapSizePanel/secondPanel/roundLabel", "mapSizePanel=UI/mapSizePanel", "mapSprites=UI/mapSizePanel/secondPanel/size1/spr,UI/mapSizePanel/secondPanel/size2/spr,UI/mapSizePanel/secondPanel/size3/spr,UI/mapSizePanel/secondPanel/size4/spr,UI/mapSizePanel/secondPanel/size5/spr,UI/mapSizePanel/secondPanel/size6/spr", "buttons=UI/mainPanel/set0/btnMap/icon,UI/mainPanel/set0/btnBuild/icon,UI/mainPanel/set1/btnRecTile1_1/icon,UI/mainPanel/set1/btnRecTile1_2/icon,UI/mainPanel/set1/btnRecTile2_1/icon,UI/mainPanel/set1/btnRecTile2_2/icon,UI/mainPanel/set2/btnGerUnits1/icon,UI/mainPanel/set2/btnGerUnits2/icon,UI/mainPanel/set2/btnUsaUnits1/icon,UI/mainPanel/set2/btnUsaUnits2/icon,UI/mainPanel/set3/btnGerOptions/icon,UI/mainPanel/set3/btnUsaOptions/icon,UI/mainPanel/set4/btnArea/icon,UI/mainPanel/set4/btnItems/icon,UI/mainPanel/set5/btnVictory/icon,UI/mainPanel/set4/btnDeploy1/icon,UI/mainPanel/set4/btnDeploy2/icon", "buttonSets=UI/mainPanel/set0,UI/mainPanel/set1,UI/mainPanel/set2,UI/mainPanel/set3,UI/mainPanel/set4,UI/mainPanel/set5" },
			new[] { "UI/mapSizePanel", "StartPanelHandler", "firstPanel=UI/mapSizePanel/firstPanel", "secondPanel=UI/mapSizePanel/secondPanel", "isMultiplayerBox=UI/mapSizePanel/firstPanel/chkMultiplayer", "side1=UI/mapSizePanel/secondPanel/side1", "side2=UI/mapSizePanel/secondPanel/side2", "germanBox=UI/mapSizePanel/secondPanel/germanBox", "isMultiPoints=UI/mapSizePanel/secondPanel/multiPoints/chkMultiPoints", "recruitPointsSlider=UI/mapSizePanel/secondPanel/recruitPointsSlider", "multiPointBox=UI/mapSizePanel/secondPanel/multiPointBox", "humanSide=UI/mapSizePanel/secondPanel/humanSide" },
			new[] { "UI/mapSizePanel/firstPanel" },
			new[] { "UI/mapSizePanel/firstPanel/chkMultiplayer", "UIToggle" },
			new[] { "UI/mapSizePanel/firstPanel/btnOK", "UIButton(StartPanelHandler.OnOkButton)" },
			new[] { "UI/mapSizePanel/firstPanel/btnBack", "UIButton(MenuManager.OnBackButton)" },
			new[] { "UI/mapSizePanel/firstPanel/btnLoadScenario", "UIButton(MenuManager.OnLoadButton)" },
			new[] { "UI/mapSizePanel/firstPanel/btnPlayScenario", "UIButton(MenuManager.OnPlaySavedButton)" },
			new[] { "UI/mapSizePanel/secondPanel" },
			new[] { "UI/mapSizePanel/secondPanel/side1", "UIPopupList(StartPanelHandler.OnSide1Selected,MenuManager.SetSide1)", "items=['GERMANY','ENGLAND']", "value='GERMANY'" },
			new[] { "UI/mapSizePanel/secondPanel/side2", "UIPopupList(StartPanelHandler.OnSide2Selected,MenuManager.SetSide2)", "items=['USA','ENGLAND']", "value='USA'" },
			new[] { "UI/mapSizePanel/secondPanel/germanBox", "ToggleFix", "firstBox=UI/mapSizePanel/secondPanel/germanBox/chkGerman", "secondBox=UI/mapSizePanel/secondPanel/germanBox/chkAllies" },
			new[] { "UI/mapSizePanel/secondPanel/germanBox/chkGerman", "UIToggle", "group=1701", "value=true" },
			new[] { "UI/mapSizePanel/secondPanel/germanBox/chkAllies", "UIToggle", "group=1701" },
			new[] { "UI/mapSizePanel/secondPanel/recruitPointsSlider" },
			new[] { "UI/mapSizePanel/secondPanel/recruitPointsSlider/recruitSlider", "UISlider(MenuManager.OnSliderRecruitChange)" },
			new[] { "UI/mapSizePanel/secondPanel/recruitPointsSlider/recruitPointLabel", "UILabel", "text='300'" },
			new[] { "UI/mapSizePanel/secondPanel/multiPointBox,humanSide" },
			new[] { "UI/mapSizePanel/secondPanel/multiPoints" },
			new[] { "UI/mapSizePanel/secondPanel/multiPoints/chkMultiPoints", "UIToggle" },
			new[] { "UI/mapSizePanel/secondPanel/size1", "UIButton(MenuManager.On2x1Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size1/spr", "UISprite", "spriteName='size_on'" },
			new[] { "UI/mapSizePanel/secondPanel/size2", "UIButton(MenuManager.On1x2Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size2/spr", "UISprite", "spriteName='size_off'" },
			new[] { "UI/mapSizePanel/secondPanel/size3", "UIButton(MenuManager.On1x3Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size3/spr", "UISprite", "spriteName='size_off'" },
			new[] { "UI/mapSizePanel/secondPanel/size4", "UIButton(MenuManager.On2x2Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size4/spr", "UISprite", "spriteName='size_off'" },
			new[] { "UI/mapSizePanel/secondPanel/size5", "UIButton(MenuManager.On3x2Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size5/spr", "UISprite", "spriteName='size_off'" },
			new[] { "UI/mapSizePanel/secondPanel/size6", "UIButton(MenuManager.On2x3Size)" },
			new[] { "UI/mapSizePanel/secondPanel/size6/spr", "UISprite", "spriteName='size_off'" },
			new[] { "UI/mapSizePanel/secondPanel/roundSlider", "UISlider(MenuManager.OnSliderRoundChange)" },
			new[] { "UI/mapSizePanel/secondPanel/roundLabel", "UILabel" },
			new[] { "UI/mapSizePanel/secondPanel/btnCreate", "UIButton(MenuManager.OnNewScenarioButton)" },
			new[] { "UI/mapSizePanel/secondPanel/btnBack", "UIButton(StartPanelHandler.OnBackButton)" },
			new[] { "UI/mainPanel!" },
			new[] { "UI/mainPanel/set0" },
			new[] { "UI/mainPanel/set1!" },
			new[] { "UI/mainPanel/set2!" },
			new[] { "UI/mainPanel/set3!" },
			new[] { "UI/mainPanel/set4!" },
			new[] { "UI/mainPanel/set5!" },
			new[] { "UI/mainPanel/set0/btnMap", "UIButton(MenuManager.OnMapButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set0/btnMap/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set0/btnBuild", "UIButton(MenuManager.OnBuildButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set0/btnBuild/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile1_1", "UIButton(MenuManager.OnRecTileSide1_1Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile1_1/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile1_2", "UIButton(MenuManager.OnRecTileSide1_2Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile1_2/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile2_1", "UIButton(MenuManager.OnRecTileSide2_1Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile2_1/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile2_2", "UIButton(MenuManager.OnRecTileSide2_2Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set1/btnRecTile2_2/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set2/btnGerUnits1", "UIButton(MenuManager.OnGermanUnitButton1)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set2/btnGerUnits1/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set2/btnGerUnits2", "UIButton(MenuManager.OnGermanUnitButton2)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set2/btnGerUnits2/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set2/btnUsaUnits1", "UIButton(MenuManager.OnAlliesUnitButton1)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set2/btnUsaUnits1/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set2/btnUsaUnits2", "UIButton(MenuManager.OnAlliesUnitButton2)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set2/btnUsaUnits2/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set3/btnGerOptions", "UIButton(MenuManager.OnGermanOptionButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set3/btnGerOptions/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set3/btnUsaOptions", "UIButton(MenuManager.OnAlliesOptionButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set3/btnUsaOptions/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set3/btnArea", "UIButton(MenuManager.OnAreaButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set3/btnArea/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set4/btnArea", "UIButton(MenuManager.OnAreaButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set4/btnArea/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set4/btnItems", "UIButton(MenuManager.OnItemButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set4/btnItems/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set5/btnVictory", "UIButton(MenuManager.OnVictoryPanelButton)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set5/btnVictory/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set4/btnDeploy1", "UIButton(MenuManager.OnDeploySide1Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set4/btnDeploy1/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/set4/btnDeploy2", "UIButton(MenuManager.OnDeploySide2Button)", "normalSprite='btn_off'" },
			new[] { "UI/mainPanel/set4/btnDeploy2/icon", "UISprite", "spriteName='btn_off'" },
			new[] { "UI/mainPanel/btnForward", "UIButton(MenuManager.OnForwardButton)" },
			new[] { "UI/mainPanel/btnBackStep", "UIButton(MenuManager.OnBackButton)" },
			new[] { "UI/infoLog!", "InfoLogHandler" },
			new[] { "UI/mapPanel!", "ItemPanelManager", "itemName='MAPTILE'", "attributeName='NAME'", "attributeName2='WIDTH'", "item=Prefabs/mapCard", "scaleFactor=1", "position=[-807,83.5,0]" },
			new[] { "UI/buildingPanel!", "ItemPanelManager", "itemName='MAPBUILDING'", "attributeName='NAME'", "attributeName2='WIDTH'", "item=Prefabs/mapCard", "scaleFactor=1", "position=[-807,83.5,0]" },
			new[] { "UI/mapPanel,buildingPanel/itemList", "UIGrid", "cellWidth=120" },
			new[] { "UI/mapPanel,buildingPanel/dragScroll", "UIDragScrollView" },
			new[] { "Prefabs/mapCard" },
			new[] { "Prefabs/mapCard/sprite", "UISprite", "DraggableMapItem", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/mapCard/label", "UILabel" },
			new[] { "UI/rotationPanel!" },
			new[] { "UI/areaSelectPanel!" },
			new[] { "UI/areaSelectPanel/btnGermanArea", "UIButton(AreaSelectHandler.OnGermanAreaButton)" },
			new[] { "UI/areaSelectPanel/btnAlliesArea", "UIButton(AreaSelectHandler.OnAlliesAreaButton)" },
			new[] { "UI/areaSelectPanel/btnCloseArea", "UIButton(AreaSelectHandler.OnCloseAreaButton)" },
			new[] { "UI/extraFreezeButton!" },
			new[] { "UI/eventDeletePanel!" },
			new[] { "UI/recruitList1_1Panel!", "RecruitListPanelHandler", "item=Prefabs/recruitCard", "loadItemOnStart=false", "panelSide=0", "position=[-807,0,0]" },
			new[] { "UI/recruitList1_1Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/recruitList1_1Panel/dragScroll", "UIDragScrollView" },
			new[] { "UI/recruitList1_2Panel!", "RecruitListPanelHandler", "item=Prefabs/recruitCard", "loadItemOnStart=false", "panelSide=0", "position=[-807,0,0]" },
			new[] { "UI/recruitList1_2Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/recruitList1_2Panel/dragScroll", "UIDragScrollView" },
			new[] { "UI/recruitList2_1Panel!", "RecruitListPanelHandler", "item=Prefabs/recruitCard", "loadItemOnStart=false", "panelSide=1", "position=[-807,0,0]" },
			new[] { "UI/recruitList2_1Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/recruitList2_1Panel/dragScroll", "UIDragScrollView" },
			new[] { "UI/recruitList2_2Panel!", "RecruitListPanelHandler", "item=Prefabs/recruitCard", "loadItemOnStart=false", "panelSide=1", "position=[-807,0,0]" },
			new[] { "UI/recruitList2_2Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/recruitList2_2Panel/dragScroll", "UIDragScrollView" },
			new[] { "UI/recruitBoxPanelSide1!", "RecruitPanelHandler", "currentPanelSide=0", "newOption_4Slots=Prefabs/tile4", "newOption_3Slots=Prefabs/tile3", "newOption_0Slots=Prefabs/tile0" },
			new[] { "UI/recruitBoxPanelSide1/listFather", "UIGrid", "cellHeight=120" },
			new[] { "UI/recruitBoxPanelSide1/pointsLabel", "UILabel" },
			new[] { "UI/recruitBoxPanelSide2!", "RecruitPanelHandler", "currentPanelSide=1", "newOption_4Slots=Prefabs/tile4", "newOption_3Slots=Prefabs/tile3", "newOption_0Slots=Prefabs/tile0" },
			new[] { "UI/recruitBoxPanelSide2/listFather", "UIGrid", "cellHeight=120" },
			new[] { "UI/recruitBoxPanelSide2/pointsLabel", "UILabel" },
			new[] { "UI/buyOptionPanelSide1!", "CounterPanelHandler", "item=Prefabs/optionCard", "position=[-807,0,0]" },
			new[] { "UI/buyOptionPanelSide1/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/buyOptionPanelSide1/dragScroll", "UIDragScrollView" },
			new[] { "UI/optionBoxPanelSide1!", "BuyOptionBoxHandler", "optionItem=Prefabs/boughtOption", "currentPanelSide=0" },
			new[] { "UI/optionBoxPanelSide1/listFather", "UIGrid" },
			new[] { "UI/buyOptionPanelSide2!", "CounterPanelHandler", "item=Prefabs/optionCard", "position=[-807,0,0]" },
			new[] { "UI/buyOptionPanelSide2/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/buyOptionPanelSide2/dragScroll", "UIDragScrollView" },
			new[] { "UI/optionBoxPanelSide2!", "BuyOptionBoxHandler", "optionItem=Prefabs/boughtOption", "currentPanelSide=1" },
			new[] { "UI/optionBoxPanelSide2/listFather", "UIGrid" },
			new[] { "Prefabs/optionCard" },
			new[] { "Prefabs/optionCard/sprite", "UISprite", "BuyableOption" },
			new[] { "Prefabs/boughtOption" },
			new[] { "Prefabs/boughtOption/sprite", "UISprite", "BoughtOption" },
			new[] { "Prefabs/recruitCard" },
			new[] { "Prefabs/recruitCard/sprite", "UISprite", "DraggableRecruit", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/recruitCard/label", "UILabel" },
			new[] { "Prefabs/tile4", "RecruitTileHandler", "UnityEngine.BoxCollider", "tileSpriteName=Prefabs/tile4/tileSprite", "recruitAreas=Prefabs/tile4/area1,Prefabs/tile4/area2,Prefabs/tile4/area3,Prefabs/tile4/area4" },
			new[] { "Prefabs/tile4/tileSprite", "UISprite" },
			new[] { "Prefabs/tile4/deleteButton" },
			new[] { "Prefabs/tile4/glowWindow", "UISprite" },
			new[] { "Prefabs/tile4/selectButton", "UISprite", "UIButton(RecruitTileHandler.OnSelectTileButton)", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/tile4/area1", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[-150,0,0]" },
			new[] { "Prefabs/tile4/area2", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[-50,0,0]" },
			new[] { "Prefabs/tile4/area3", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[50,0,0]" },
			new[] { "Prefabs/tile4/area4", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[150,0,0]" },
			new[] { "Prefabs/tile3", "RecruitTileHandler", "UnityEngine.BoxCollider", "tileSpriteName=Prefabs/tile3/tileSprite", "recruitAreas=Prefabs/tile3/area1,Prefabs/tile3/area2,Prefabs/tile3/area3" },
			new[] { "Prefabs/tile3/tileSprite", "UISprite" },
			new[] { "Prefabs/tile3/deleteButton" },
			new[] { "Prefabs/tile3/glowWindow", "UISprite" },
			new[] { "Prefabs/tile3/selectButton", "UISprite", "UIButton(RecruitTileHandler.OnSelectTileButton)", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/tile3/area1", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[-100,0,0]" },
			new[] { "Prefabs/tile3/area2", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[0,0,0]" },
			new[] { "Prefabs/tile3/area3", "UnitRecruitArea", "UnityEngine.BoxCollider", "position=[100,0,0]" },
			new[] { "Prefabs/tile0", "RecruitTileHandler", "UnityEngine.BoxCollider", "tileSpriteName=Prefabs/tile0/tileSprite", "recruitAreas=" },
			new[] { "Prefabs/tile0/tileSprite", "UISprite" },
			new[] { "Prefabs/tile0/deleteButton" },
			new[] { "Prefabs/tile0/glowWindow", "UISprite" },
			new[] { "Prefabs/tile0/selectButton", "UISprite", "UIButton(RecruitTileHandler.OnSelectTileButton)", "UnityEngine.BoxCollider" },
			new[] { "UI/buyUnitList1_1Panel!", "UnitListPanelManager", "item=Prefabs/buyCard", "loadItemOnStart=false", "listInEditor=true", "limitXSize=1" },
			new[] { "UI/buyUnitList1_1Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/buyUnitList1_2Panel!", "UnitListPanelManager", "item=Prefabs/buyCard", "loadItemOnStart=false", "listInEditor=true", "limitXSize=1" },
			new[] { "UI/buyUnitList1_2Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/buyUnitList2_1Panel!", "UnitListPanelManager", "item=Prefabs/buyCard", "loadItemOnStart=false", "listInEditor=true", "limitXSize=1" },
			new[] { "UI/buyUnitList2_1Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/buyUnitList2_2Panel!", "UnitListPanelManager", "item=Prefabs/buyCard", "loadItemOnStart=false", "listInEditor=true", "limitXSize=1" },
			new[] { "UI/buyUnitList2_2Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/unitListSide1Panel", "UnitListPanelManager", "item=Prefabs/deployCard", "loadItemOnStart=false", "listInEditor=true", "position=[-807,100,0]" },
			new[] { "UI/unitListSide1Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/unitListSide2Panel", "UnitListPanelManager", "item=Prefabs/deployCard", "loadItemOnStart=false", "listInEditor=true", "position=[-807,-100,0]" },
			new[] { "UI/unitListSide2Panel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/unitBoxPanelSide1!", "BuyUnitBoxHandler", "unitItem=Prefabs/boughtUnit", "currentPanelSide=0" },
			new[] { "UI/unitBoxPanelSide1/listFather", "UIGrid" },
			new[] { "UI/unitBoxPanelSide2!", "BuyUnitBoxHandler", "unitItem=Prefabs/boughtUnit", "currentPanelSide=1" },
			new[] { "UI/unitBoxPanelSide2/listFather", "UIGrid" },
			new[] { "Prefabs/buyCard" },
			new[] { "Prefabs/buyCard/sprite", "UISprite", "BuyableUnit" },
			new[] { "Prefabs/boughtUnit" },
			new[] { "Prefabs/boughtUnit/sprite", "UISprite", "BoughtUnit" },
			new[] { "Prefabs/deployCard" },
			new[] { "Prefabs/deployCard/sprite", "UISprite", "SelectableUnit", "UnityEngine.BoxCollider" },
			new[] { "UI/counterPanel!", "CounterPanelHandler", "item=Prefabs/counterCard", "scaleFactor=1", "position=[-807,0,0]" },
			new[] { "UI/counterPanel/itemList", "UIGrid", "cellWidth=80" },
			new[] { "UI/counterPanel/dragScroll", "UIDragScrollView" },
			new[] { "UI/counterPanel/scrollBar", "UIScrollBar" },
			new[] { "Prefabs/counterCard" },
			new[] { "Prefabs/counterCard/sprite", "UISprite", "DraggableOption", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/counterCard/label", "UILabel" },
			new[] { "UI/infoPanel!", "InfoPanelHandler" },
			new[] { "UI/toolPanel!", "ToolPanelHandler", "limitXSize=60" },
			new[] { "UI/toolPanel/spritePreview", "UISprite" },
			new[] { "UI/toolPanel/nameItem", "UILabel" },
			new[] { "UI/toolPanel/rotateButton", "UIButton(ToolPanelHandler.OnRotateButton)" },
			new[] { "UI/toolPanel/flipButton", "UIButton(ToolPanelHandler.OnFlipButton)" },
			new[] { "UI/toolPanel/deleteButton", "UIButton(ToolPanelHandler.OnDeleteButton)" },
			new[] { "UI/toolPanel/btnCloseTool", "UIButton(MenuManager.OnCloseTool)" },
			new[] { "UI/armyPanel!", "ArmyPanelHandler" },
			new[] { "UI/itemListPanel!", "ItemListPanelHandler", "UseItemHandler", "item=Prefabs/itemCard", "loadItemOnStart=false", "scaleFactor=1", "position=[-807,0,0]" },
			new[] { "UI/itemListPanel/itemList", "UIGrid", "cellWidth=120" },
			new[] { "UI/itemListPanel/draggablePanel", "UIDragScrollView" },
			new[] { "UI/itemListPanel/buttonsPanel" },
			new[] { "UI/itemListPanel/itemLabel", "UILabel" },
			new[] { "Prefabs/itemCard" },
			new[] { "Prefabs/itemCard/sprite#ObjectItem", "UISprite", "DraggableObject", "UnityEngine.BoxCollider" },
			new[] { "Prefabs/item3D#Item3D", "PositionableObject", "UnityEngine.BoxCollider", "UnityEngine.MeshRenderer", "size={'x':0.14,'y':0.1,'z':0.14}" },
			new[] { "UI/saveLoadPanel!", "SaveLoadHandler", "glowFile=Prefabs/glow", "saveInput=UI/saveLoadPanel/savePanel/saveInput", "loadTitle=UI/saveLoadPanel/loadPanel/loadTitle", "saveList=UI/saveLoadPanel/savePanel/saveList", "loadList=UI/saveLoadPanel/loadPanel/loadList", "saveSlots=UI/saveLoadPanel/savePanel/saveList/saveSlot1,UI/saveLoadPanel/savePanel/saveList/saveSlot2,UI/saveLoadPanel/savePanel/saveList/saveSlot3", "loadSlots=UI/saveLoadPanel/loadPanel/loadList/loadSlot1,UI/saveLoadPanel/loadPanel/loadList/loadSlot2,UI/saveLoadPanel/loadPanel/loadList/loadSlot3" },
			new[] { "UI/saveLoadPanel/savePanel" },
			new[] { "UI/saveLoadPanel/savePanel/saveList", "UIGrid" },
			new[] { "UI/saveLoadPanel/savePanel/saveList/saveSlot1", "FileItem", "slotID=0" },
			new[] { "UI/saveLoadPanel/savePanel/saveList/saveSlot2", "FileItem", "slotID=1" },
			new[] { "UI/saveLoadPanel/savePanel/saveList/saveSlot3", "FileItem", "slotID=2" },
			new[] { "UI/saveLoadPanel/savePanel/saveInput", "UIInput" },
			new[] { "UI/saveLoadPanel/savePanel/btnOkSave", "UIButton(SaveLoadHandler.OnOkSaveButton)" },
			new[] { "UI/saveLoadPanel/savePanel/btnCloseSave", "UIButton(SaveLoadHandler.OnClosePanel)" },
			new[] { "UI/saveLoadPanel/loadPanel" },
			new[] { "UI/saveLoadPanel/loadPanel/loadList", "UIGrid" },
			new[] { "UI/saveLoadPanel/loadPanel/loadList/loadSlot1", "FileItem", "slotID=0" },
			new[] { "UI/saveLoadPanel/loadPanel/loadList/loadSlot2", "FileItem", "slotID=1" },
			new[] { "UI/saveLoadPanel/loadPanel/loadList/loadSlot3", "FileItem", "slotID=2" },
			new[] { "UI/saveLoadPanel/loadPanel/loadTitle", "UILabel" },
			new[] { "UI/saveLoadPanel/loadPanel/btnOkLoad", "UIButton(SaveLoadHandler.OnOkLoadButton)" },
			new[] { "UI/saveLoadPanel/loadPanel/btnDelete", "UIButton(SaveLoadHandler.DeleteFiles)" },
			new[] { "UI/saveLoadPanel/loadPanel/btnCloseLoad", "UIButton(SaveLoadHandler.OnClosePanel)" },
			new[] { "UI/saveLoadPanel/saveFeedbackPanel!,loadFeedbackPanel!" },
			new[] { "Prefabs/glow", "UISprite" },
			new[] { "UI/victoryConditionPanel", "ConditionPanelManager", "pointsPanel=UI/victoryConditionPanel/pointsPanel", "survivePanel=UI/victoryConditionPanel/survivePanel", "eliminatePanel=UI/victoryConditionPanel/eliminatePanel", "eventListPanel=UI/victoryConditionPanel/eventList", "conditionTypeList=UI/victoryConditionPanel/conditionType", "germanSide=UI/victoryConditionPanel/germanSide", "eventLabels=UI/victoryConditionPanel/eventList/event0,UI/victoryConditionPanel/eventList/event1,UI/victoryConditionPanel/eventList/event2,UI/victoryConditionPanel/eventList/event3,UI/victoryConditionPanel/eventList/event4,UI/victoryConditionPanel/eventList/event5,UI/victoryConditionPanel/eventList/event6,UI/victoryConditionPanel/eventList/event7,UI/victoryConditionPanel/eventList/event8,UI/victoryConditionPanel/eventList/event9" },
			new[] { "UI/victoryConditionPanel/eventList" },
			new[] { "UI/victoryConditionPanel/eventList/event0,event1,event2,event3,event4,event5,event6,event7,event8,event9", "UILabel" },
			new[] { "UI/victoryConditionPanel/eventList/btnEvent0,btnEvent1,btnEvent2,btnEvent3,btnEvent4,btnEvent5,btnEvent6,btnEvent7,btnEvent8,btnEvent9", "UIButton(ConditionPanelManager.OnEventButton)" },
			new[] { "UI/victoryConditionPanel/conditionType", "UIPopupList(ConditionPanelManager.OnConditionTypeSelected)" },
			new[] { "UI/victoryConditionPanel/germanSide", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/germanSide/firstBox", "UIToggle", "group=1702", "value=true" },
			new[] { "UI/victoryConditionPanel/germanSide/secondBox", "UIToggle", "group=1702" },
			new[] { "UI/victoryConditionPanel/survivePanel", "SurvivePanelHandler", "surviveListPanel=UI/victoryConditionPanel/survivePanel/surviveList", "unitPickPanel=UI/victoryConditionPanel/survivePanel/surviveList", "conseqPanel=UI/victoryConditionPanel/survivePanel/conseq", "roundCheckboxes=UI/victoryConditionPanel/survivePanel/rounds/turn1,UI/victoryConditionPanel/survivePanel/rounds/turn2,UI/victoryConditionPanel/survivePanel/rounds/turn3,UI/victoryConditionPanel/survivePanel/rounds/turn4,UI/victoryConditionPanel/survivePanel/rounds/turn5,UI/victoryConditionPanel/survivePanel/rounds/turn6,UI/victoryConditionPanel/survivePanel/rounds/turn7,UI/victoryConditionPanel/survivePanel/rounds/turn8" },
			new[] { "UI/victoryConditionPanel/survivePanel/surviveList!", "PickPanelHandler" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn1,turn2,turn3,turn4,turn5,turn6,turn7,turn8", "UIToggle(SurvivePanelHandler.OnRoundBox)" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn1/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn2/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn3/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn4/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn5/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn6/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn7/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/rounds/turn8/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/survivePanel/unitSlider", "UISlider(SurvivePanelHandler.OnUnitSlider)" },
			new[] { "UI/victoryConditionPanel/survivePanel/btnOkSurvive", "UIButton(SurvivePanelHandler.OnOkButton)" },
			new[] { "UI/victoryConditionPanel/survivePanel/btnBackSurvive", "UIButton(SurvivePanelHandler.OnBackButton)" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq", "ConsequencesPanelHandler", "optionSet=UI/victoryConditionPanel/survivePanel/conseq/options/option0,UI/victoryConditionPanel/survivePanel/conseq/options/option1,UI/victoryConditionPanel/survivePanel/conseq/options/option2,UI/victoryConditionPanel/survivePanel/conseq/options/option3,UI/victoryConditionPanel/survivePanel/conseq/options/option4,UI/victoryConditionPanel/survivePanel/conseq/options/option5,UI/victoryConditionPanel/survivePanel/conseq/options/option6,UI/victoryConditionPanel/survivePanel/conseq/options/option7,UI/victoryConditionPanel/survivePanel/conseq/options/option8,UI/victoryConditionPanel/survivePanel/conseq/options/option9", "checkboxList=UI/victoryConditionPanel/survivePanel/conseq/checks/check0,UI/victoryConditionPanel/survivePanel/conseq/checks/check1,UI/victoryConditionPanel/survivePanel/conseq/checks/check2,UI/victoryConditionPanel/survivePanel/conseq/checks/check3,UI/victoryConditionPanel/survivePanel/conseq/checks/check4,UI/victoryConditionPanel/survivePanel/conseq/checks/check5,UI/victoryConditionPanel/survivePanel/conseq/checks/check6,UI/victoryConditionPanel/survivePanel/conseq/checks/check7,UI/victoryConditionPanel/survivePanel/conseq/checks/check8,UI/victoryConditionPanel/survivePanel/conseq/checks/check9", "sideVictory=UI/victoryConditionPanel/survivePanel/conseq/options/option8/sideVictory", "sidePoints=UI/victoryConditionPanel/survivePanel/conseq/options/option6/sidePoints" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/checks" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/checks/check0,check1,check2,check3,check4,check5,check6,check7,check8,check9", "UIToggle(ConsequencesPanelHandler.OnToggleConseq)" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option0!,option1!,option2!,option3!,option4!,option5!,option6!,option7!,option8!,option9!" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option8/sideVictory", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option8/sideVictory/firstBox", "UIToggle", "group=1703", "value=true" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option8/sideVictory/secondBox", "UIToggle", "group=1703" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option6/sidePoints", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option6/sidePoints/firstBox", "UIToggle", "group=1704" },
			new[] { "UI/victoryConditionPanel/survivePanel/conseq/options/option6/sidePoints/secondBox", "UIToggle", "group=1704", "value=true" },
			new[] { "UI/victoryConditionPanel/eliminatePanel", "EliminateUnitHandler", "UnitAttackListPanel=UI/victoryConditionPanel/eliminatePanel/attackList", "UnitDefendListPanel=UI/victoryConditionPanel/eliminatePanel/defendList", "attackPickPanel=UI/victoryConditionPanel/eliminatePanel/attackList", "defendPickPanel=UI/victoryConditionPanel/eliminatePanel/defendList", "conseqPanel=UI/victoryConditionPanel/eliminatePanel/conseqE", "whenToCheck=UI/victoryConditionPanel/eliminatePanel/whenToCheck", "roundCheckboxes=UI/victoryConditionPanel/eliminatePanel/roundsE/turnE1,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE2,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE3,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE4,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE5,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE6,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE7,UI/victoryConditionPanel/eliminatePanel/roundsE/turnE8" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/attackList!,defendList!", "PickPanelHandler" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE1,turnE2,turnE3,turnE4,turnE5,turnE6,turnE7,turnE8", "UIToggle(EliminateUnitHandler.OnRoundBox)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE1/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE2/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE3/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE4/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE5/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE6/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE7/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/roundsE/turnE8/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/whenToCheck", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/whenToCheck/firstBox", "UIToggle", "group=1707" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/whenToCheck/secondBox", "UIToggle", "group=1707", "value=true" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/attackSlider", "UISlider(EliminateUnitHandler.OnAttackSlider)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/defendSlider", "UISlider(EliminateUnitHandler.OnDefendSlider)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/btnOkEliminate", "UIButton(EliminateUnitHandler.OnOkButton)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/btnBackEliminate", "UIButton(EliminateUnitHandler.OnBackButton)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/btnConsequences", "UIButton(EliminateUnitHandler.AddConsequencesButton)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE!", "ConsequencesPanelHandler", "optionSet=UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE0,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE1,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE2,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE3,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE4,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE5,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE7,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE8,UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE9", "checkboxList=UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE0,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE1,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE2,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE3,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE4,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE5,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE6,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE7,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE8,UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE9", "sideVictory=UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE8/sideVictory", "sidePoints=UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sidePoints", "labelPoints=UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/labelPoints", "sliderPoints=UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sliderPoints" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/checksE" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/checksE/checkE0,checkE1,checkE2,checkE3,checkE4,checkE5,checkE6,checkE7,checkE8,checkE9", "UIToggle(ConsequencesPanelHandler.OnToggleConseq)" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE0!,optionE1!,optionE2!,optionE3!,optionE4!,optionE5!,optionE6!,optionE7!,optionE8!,optionE9!" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE8/sideVictory", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE8/sideVictory/firstBox", "UIToggle", "group=1705", "value=true" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE8/sideVictory/secondBox", "UIToggle", "group=1705" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sidePoints", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sidePoints/firstBox", "UIToggle", "group=1706", "value=true" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sidePoints/secondBox", "UIToggle", "group=1706" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/labelPoints", "UILabel", "text='100'" },
			new[] { "UI/victoryConditionPanel/eliminatePanel/conseqE/optionsE/optionE6/sliderPoints", "UISlider(ConsequencesPanelHandler.OnSliderPoints)", "value=1" },
			new[] { "UI/victoryConditionPanel/pointsPanel", "PointsHandler", "UnitAttackListPanel=UI/victoryConditionPanel/pointsPanel/attackList", "UnitDefendListPanel=UI/victoryConditionPanel/pointsPanel/defendList", "attackPickPanel=UI/victoryConditionPanel/pointsPanel/attackList", "defendPickPanel=UI/victoryConditionPanel/pointsPanel/defendList", "conseqPanel=UI/victoryConditionPanel/pointsPanel/conseqP", "whenToCheck=UI/victoryConditionPanel/pointsPanel/whenToCheck", "roundCheckboxes=UI/victoryConditionPanel/pointsPanel/roundsP/turnP1,UI/victoryConditionPanel/pointsPanel/roundsP/turnP2,UI/victoryConditionPanel/pointsPanel/roundsP/turnP3,UI/victoryConditionPanel/pointsPanel/roundsP/turnP4,UI/victoryConditionPanel/pointsPanel/roundsP/turnP5,UI/victoryConditionPanel/pointsPanel/roundsP/turnP6,UI/victoryConditionPanel/pointsPanel/roundsP/turnP7,UI/victoryConditionPanel/pointsPanel/roundsP/turnP8" },
			new[] { "UI/victoryConditionPanel/pointsPanel/attackList!,defendList!", "PickPanelHandler" },
			new[] { "UI/victoryConditionPanel/pointsPanel/attackLabel,defendLabel,numEventLabel,conseqListLabel", "UILabel" },
			new[] { "UI/victoryConditionPanel/pointsPanel/pointSlider", "UISlider(PointsHandler.OnPointSlider)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/pointsLabel", "UILabel", "text='500'" },
			new[] { "UI/victoryConditionPanel/pointsPanel/roundsP" },
			new[] { "UI/victoryConditionPanel/pointsPanel/roundsP/turnP1,turnP2,turnP3,turnP4,turnP5,turnP6,turnP7,turnP8", "UIToggle(PointsHandler.OnRoundBox)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/roundsP/turnP1,turnP2,turnP3,turnP4,turnP5,turnP6,turnP7,turnP8/label", "UILabel" },
			new[] { "UI/victoryConditionPanel/pointsPanel/whenToCheck", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/pointsPanel/whenToCheck/firstBox", "UIToggle", "group=1710" },
			new[] { "UI/victoryConditionPanel/pointsPanel/whenToCheck/secondBox", "UIToggle", "group=1710", "value=true" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnOkPoints", "UIButton(PointsHandler.OnOkButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnBackPoints", "UIButton(PointsHandler.OnBackButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnPickAttack", "UIButton(PointsHandler.OnPickAttackButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnPickDefend", "UIButton(PointsHandler.OnPickDefendButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnCloseAttack", "UIButton(PointsHandler.OnCloseAttackPanel)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnCloseDefend", "UIButton(PointsHandler.OnCloseDefendPanel)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnConsequencesP", "UIButton(PointsHandler.AddConsequencesButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/btnCloseConsequencesP", "UIButton(PointsHandler.CloseConsequencesButton)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP!", "ConsequencesPanelHandler", "optionSet=UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP0,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP1,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP2,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP3,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP4,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP5,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP7,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP8,UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP9", "checkboxList=UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP0,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP1,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP2,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP3,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP4,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP5,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP6,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP7,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP8,UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP9", "sideVictory=UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP8/sideVictory", "sidePoints=UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sidePoints", "labelPoints=UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/labelPoints", "sliderPoints=UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sliderPoints" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/checksP" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/checksP/checkP0,checkP1,checkP2,checkP3,checkP4,checkP5,checkP6,checkP7,checkP8,checkP9", "UIToggle(ConsequencesPanelHandler.OnToggleConseq)" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP0!,optionP1!,optionP2!,optionP3!,optionP4!,optionP5!,optionP6!,optionP7!,optionP8!,optionP9!" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP8/sideVictory", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP8/sideVictory/firstBox", "UIToggle", "group=1711", "value=true" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP8/sideVictory/secondBox", "UIToggle", "group=1711" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sidePoints", "ToggleFix" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sidePoints/firstBox", "UIToggle", "group=1712", "value=true" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sidePoints/secondBox", "UIToggle", "group=1712" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/labelPoints", "UILabel", "text='100'" },
			new[] { "UI/victoryConditionPanel/pointsPanel/conseqP/optionsP/optionP6/sliderPoints", "UISlider(ConsequencesPanelHandler.OnSliderPoints)", "value=1" },
			new[] { "UI/missionInfoPanel!", "MissionInfoPanelHandler", "germanCheckbox=UI/missionInfoPanel/germanCheckbox", "southCheckbox=UI/missionInfoPanel/southCheckbox" },
			new[] { "UI/missionInfoPanel/titleInput,numberInput,infoInput", "UIInput" },
			new[] { "UI/missionInfoPanel/germanCheckbox,southCheckbox", "ToggleFix" },
			new[] { "UI/missionInfoPanel/germanCheckbox/firstBox,secondBox", "UIToggle", "group=1708" },
			new[] { "UI/missionInfoPanel/southCheckbox/firstBox,secondBox", "UIToggle", "group=1709" },
			new[] { "UI/missionInfoPanel/btnSaveMission", "UIButton(MissionInfoPanelHandler.OnSaveButton)" },
			new[] { "UI/missionInfoPanel/btnMenu", "UIButton(MissionInfoPanelHandler.OnMenuButton)" },
			new[] { "UI/AreaSelectHandler", "AreaSelectHandler" },
		} },
		{ "EndMission", Scene(new[] {
			new[] { "Main Camera#MainCamera", "UnityEngine.Camera", "UnityEngine.AudioSource", "MenuEndMission" },
			new[] { "UI Root" },
			new[] { "UI Root/Panel_Back", "UIPanel" },
			new[] { "UI Root/Panel_Back/TextureBack", "UITexture", "TweenColor" },
			new[] { "UI Root/Panel_EndMission", "UIPanel", "TweenPosition", "vWinEndGame" },
			new[] { "UI Root/Panel_EndMission/btn_BACK", "UISprite", "UIButton(vWinEndGame.Button_Click)" } },
			EndMissionPanel,
			new[] {
			new[] { "UI Root/Panel_EndMission/winRanking", "vWinRanking", "TweenPosition", "UnityEngine.AudioSource" },
			new[] { "UI Root/Panel_EndMission/winRanking/texRank", "UITexture" },
			new[] { "UI Root/Panel_EndMission/winRanking/lblRankName,lblRankPoints,lblRankPointsNext,lblName,lblRank", "UILabel" },
			new[] { "UI Root/Panel_EndMission/winRanking/sprBackRank", "UISprite" },
			new[] { "sprHighscore,sprLevelUp", "UISprite" } }) },
	};

	// The prefabs the code loads by name (Resources.Load) that are not in src/Resources: rows as a scene's, the first
	// the prefab itself; an object field may name another of them ("PrefabGameCell=GameCell").
	public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
	{
		{ "GameSwitcher", new[] {
			new[] { "GameSwitcher", "GameSwitcher", "UnityEngine.AudioSource", "PrefabGameCell=GameCell" },
			new[] { "GameSwitcher/Anchor" },
			new[] { "GameSwitcher/Anchor/Window", "UIWidget" },
			new[] { "GameSwitcher/Anchor/Window/btnShow", "UISprite", "UIButton(GameSwitcher.OnClickTab)" },
			new[] { "GameSwitcher/Anchor/Window/btnShow/Label", "UILabel" },
			new[] { "GameSwitcher/Anchor/Window/btnClose", "UISprite", "UIButton(GameSwitcher.OnClickClose)" },
			new[] { "GameSwitcher/Anchor/Window/games" },
			new[] { "GameSwitcher/Anchor/Window/games/scrGames", "UIScrollView" },
			new[] { "GameSwitcher/Anchor/Window/games/scrGames/tblGames", "UITable" },
			new[] { "GameSwitcher/Anchor/Window/noGamesContainer" },
			new[] { "GameSwitcher/Anchor/Window/noGamesContainer/btnNewChallenge", "UISprite", "UIButton(GameSwitcher.OpenSceneNewChallenge)" },
			new[] { "GameSwitcher/Anchor/Window/noGamesContainer/btnChallenges", "UISprite", "UIButton(GameSwitcher.OpenSceneChallenges)" } } },
		{ "GameCell", new[] {
			new[] { "GameCell", "UIWidget" },
			new[] { "GameCell/sprTitle", "UISprite" },
			new[] { "GameCell/sprTitle/lblTitle", "UILabel" },
			new[] { "GameCell/lblTurn,lblOpponent", "UILabel" },
			new[] { "GameCell/sprIconTurnSide1,sprIconTurnSide2", "UISprite" },
			new[] { "GameCell/texIcon", "UITexture" },
			new[] { "GameCell/sprBtnPlayGame", "UISprite", "UIButton" } } },
	};

	// "A/B1,B2/C" stands for the rows "A/B1/C" and "A/B2/C": the same children under each of several parents.
	static IEnumerable<string[]> Expand(string[] row)
	{
		// Only the first segment that holds a comma is split on each call, and the recursion
		// handles the rest. "P1,P2/Q1,Q2/L" first becomes "P1/Q1,Q2/L" and "P2/Q1,Q2/L", then four
		// rows.
		string[] parts = row[0].Split('/');
		// The last segment is left out of the search (count parts.Length - 1), so commas in the
		// leaf name stay in the row. Build then makes one object per leaf name. A one-segment row
		// searches nothing and returns as it is.
		int i = Array.FindIndex(parts, 0, parts.Length - 1, p => p.Contains(","));
		// With no comma in a parent segment, the row passes through unchanged, array and all.
		if (i < 0) return new[] { row };
		// For "A/B1,B2/C", parts is { "A", "B1,B2", "C" } and i is 1. Each name in parts[1]
		// produces its own row, "A/B1/C" and then "A/B2/C", in the written order.
		return parts[i].Split(',').SelectMany(one =>
		{
			// Each expanded row gets its own array, so rewriting the path does not touch the table
			// or the sibling rows. The other entries still refer to the same strings.
			string[] copy = (string[])row.Clone();
			// Only the split segment is replaced. Markers such as "#TAG" on the leaf ride along
			// unchanged in the last segment.
			copy[0] = string.Join("/", parts.Take(i).Concat(new[] { one }).Concat(parts.Skip(i + 1)));
			// A later segment may still list several parents, so each copy is expanded again. The
			// recursion ends when no parent segment has a comma.
			return Expand(copy);
		});
	}

	// The start: a scene other than LevelZero first gets LevelZero's objects, kept across loads as LevelZero keeps them.
	public static void Start(string scene)
	{
		// Asking for LevelZero itself skips this step, and the scene is only loaded.
		if (scene != "LevelZero")
		{
			// LevelZero's objects are built directly here rather than loaded, and they exist
			// before the chosen scene's objects do.
			Build("LevelZero");
			// Each LevelZero row is a bare root name with no path or markers, so
			// GameObject.Find(row[0]) reaches it. They are active by now because Build(string)
			// activated their holder. They are marked before the load, so the load does not
			// destroy them.
			foreach (string[] row in Scenes["LevelZero"]) UnityEngine.Object.DontDestroyOnLoad(GameObject.Find(row[0]));
		}
		// The chosen scene is loaded by name.
		Application.LoadLevel(scene);
	}

	/// <summary>
	/// The scene hook that Program hands to EngineHost.BuildScene: it builds the objects of one
	/// scene and leaves them as loose roots.
	/// </summary>
	public static void Build(string scene)
	{
		string[][] roots;
		// A scene that is not in the table prints a host line and builds nothing, without
		// throwing. The load goes on with no objects.
		if (!Scenes.TryGetValue(scene, out roots))
		{
			Console.Out.WriteLine("host: scene '" + scene + "' is not in the scene table");
			return;
		}
		// Every object is made under this holder, which is still inactive at this point.
		GameObject holder = Build(scene, roots);
		// Activating the holder makes the whole tree active together, as the comment inside the
		// inner Build explains. Rows marked "!" stay inactive because their own active flag is
		// off.
		holder.SetActive(true);
		// The children are copied with ToList before they are reparented, because setting parent
		// to null removes each child from the transform being enumerated. Each root then stands
		// alone in the scene.
		foreach (Transform root in holder.transform.Cast<Transform>().ToList()) root.parent = null;
		// The holder is empty by now, so only the holder goes, and the scene keeps its roots.
		UnityEngine.Object.DestroyImmediate(holder);
	}

	// A prefab of the table (Resources.Load asks for it by name), built as a scene's objects are, out of the scene.
	public static GameObject BuildPrefab(string name)
	{
		// Only names in Prefabs are built here.
		string[][] rows;
		// An unknown name returns null to the caller.
		if (!Prefabs.TryGetValue(name, out rows)) return null;
		// A prefab table is built like a scene, under its own holder named after the prefab. This
		// clears FieldObjects like any other build.
		GameObject holder = Build(name, rows);
		// The holder's first child is the object of the first expanded row, which by the table's
		// rule is the prefab itself. The holder is never activated here, and
		// EngineHost.KeepAsPrefab receives that first object.
		GameObject prefab = EngineHost.KeepAsPrefab(holder.transform.GetChild(0).gameObject);
		// The holder is destroyed once KeepAsPrefab has returned. Only the value it returned is
		// handed back.
		UnityEngine.Object.DestroyImmediate(holder);
		return prefab;
	}

	/// <summary>
	/// The inner Build turns expanded rows into objects, components, values and handler bindings,
	/// all under a new holder named after the scene. It returns that holder still inactive.
	/// Build(string) activates it and frees its roots, while BuildPrefab keeps only its first
	/// child.
	/// </summary>
	static GameObject Build(string scene, string[][] roots)
	{
		// After expansion each row names a single parent path, and the rest of this method relies
		// on that. Only the leaf segment may still list several names.
		roots = roots.SelectMany(Expand).ToArray();
		// Everything is made under one inactive holder, so that all objects are active when the first Awake runs, as
		// in a loaded scene; Start runs in the order of the table.
		FieldObjects.Clear();
		// The holder takes the scene's name, so a failed lookup message or an inspection shows
		// which build it belongs to.
		var holder = new GameObject(scene);
		// The holder is switched off before any object is put under it, so nothing below it is
		// active while components are being added and set.
		holder.SetActive(false);
		// Maps each object's full path without markers to the object, for example
		// "MainMenu/Panel_Login/winLogin" rather than "winLogin!". Parent lookups, value paths and
		// handler fallbacks use it. A repeated path makes Add throw, so every path appears once
		// per table.
		var made = new Dictionary<string, GameObject>();
		// Every added component, in table order. FillInspectorFields later uses it as the scene's
		// component list, so "first in the scene" means first in the table.
		var added = new List<Component>();
		// Pairs each widget with the text inside its parentheses, for example
		// "MenuStart.PlayMenu_Click". The text may hold several comma-separated handlers.
		var clicks = new List<KeyValuePair<Component, string>>();
		foreach (string[] root in roots)
		{
			// The part after "#" is the tag, and every leaf name of the row gets the same tag.
			// "PREFAB_UNIT_1?#Unit" gives the path "CameraRig/Main Camera/PREFAB_UNIT_1?" and the
			// tag "Unit".
			string[] tagged = root[0].Split('#');
			// A root row has no slash, so slash is -1, Substring(0) is the whole name and the
			// parent becomes the holder.
			int slash = tagged[0].LastIndexOf('/');
			// A leaf such as "btnCampaign,btnTutorial" makes one object per name, each with the
			// same components and entries.
			foreach (string name in tagged[0].Substring(slash + 1).Split(','))
			{
				// A "?" name comes from EngineHost.Placeholder and any other name from a new
				// GameObject. Both markers are trimmed from the object's name and may be combined,
				// as in "winPrize!" or "X!?".
				var go = name.Contains("?") ? EngineHost.Placeholder(name.TrimEnd('!', '?')) : new GameObject(name.TrimEnd('!', '?'));
				// Only the object's own active flag is turned off. It stays inactive after the
				// holder is activated, as a scene saved with that object disabled would.
				if (name.Contains("!")) go.SetActive(false);
				// The tag is set on each object of the row.
				if (tagged.Length > 1) go.tag = tagged[1];
				// The parent path is written without markers and must already be in made. A child
				// row placed before its parent's row throws KeyNotFoundException here.
				go.transform.parent = slash >= 0 ? made[tagged[0].Substring(0, slash)].transform : holder.transform;
				// Entries are handled in row order, so components are added in the order written.
				// Later lookups by type, such as GetComponents in SetValue or the first matching
				// scene component, follow that order.
				foreach (string entry in root.Skip(1))
				{
					// Records this object as the target for every inspector field of that name, in
					// any component of the build. If several rows or leaf names register the same
					// field, the last one wins.
					if (entry.StartsWith("@")) { FieldObjects[entry.Substring(1)] = go; continue; }
					// Value entries wait for the second pass, so a path value can name an object
					// that a later row makes.
					if (entry.Contains("=")) continue;
					// "UIButton(MenuStart.Button_Play)" gives "UIButton". Entries without
					// parentheses come through whole.
					string typeName = entry.Split('(')[0];
					// The type is looked up in the Game assembly first, then in Stubs. A full name
					// such as "UnityEngine.AudioSource" resolves in whichever of the two defines
					// it.
					Type t = Type.GetType(typeName + ", Game") ?? Type.GetType(typeName + ", Stubs");
					// A missing type is reported and skipped. The object is still made and
					// registered, just without that component, and its handler text is dropped
					// too.
					if (t == null) Console.Out.WriteLine("host: component type '" + typeName + "' of scene '" + scene + "' is not in the build");
					else
					{
						// Components go onto an object below the inactive holder.
						Component c = go.AddComponent(t);
						// Recorded for FillInspectorFields, which runs after every value entry has
						// been set.
						added.Add(c);
						// Only these four widget kinds keep their parenthesised handlers, and a
						// plain "UIButton" with no parentheses binds nothing. The text between "("
						// and the closing ")" is kept, for example "vWinPhase.ButtonClick". On any
						// other component type, the parenthesised part is ignored.
						if ((c is UIButton || c is UIProgressBar || c is UIToggle || c is UIPopupList) && entry != typeName) clicks.Add(new KeyValuePair<Component, string>(c, entry.Substring(typeName.Length + 1).TrimEnd(')')));
					}
				}
				// The key is the parent path plus the trimmed leaf name, so
				// "MainMenu/Panel_Welcome/btnCampaign,btnTutorial" registers
				// "MainMenu/Panel_Welcome/btnCampaign" and "MainMenu/Panel_Welcome/btnTutorial".
				// Children and value paths use exactly these keys.
				made.Add(tagged[0].Substring(0, slash + 1) + name.TrimEnd('!', '?'), go);
			}
		}
		// The second pass runs over the same expanded rows after every object and component
		// exists, so a value can point to any path of the build.
		foreach (string[] root in roots)
			foreach (string entry in root.Skip(1).Where(e => e.Contains("=")))
			{
				// Paths are worked out the same way as in the first pass. That way each leaf name
				// of a comma row finds the object made for it.
				string[] tagged = root[0].Split('#');
				int slash = tagged[0].LastIndexOf('/');
				// A value entry applies to every leaf name of the row, so "cellWidth=80" on
				// ".../a,b,c/itemList" sets all three grids.
				foreach (string name in tagged[0].Substring(slash + 1).Split(','))
					SetValue(made[tagged[0].Substring(0, slash + 1) + name.TrimEnd('!', '?')], entry, made);
			}
		// This runs after the value entries. It skips fields that are already non-null, so
		// anything the table set explicitly is kept, and only empty fields get defaults. Each
		// component starts at depth 0 with its own transform as the parent for children and
		// placeholders.
		foreach (Component c in added) FillInspectorFields(c, c.transform, 0, added);
		// "UIButton(Type.Method)": the button's onClick calls Method of the scene's Type component, as the scene file sets it.
		foreach (var click in clicks.SelectMany(c => c.Value.Split(',').Select(v => new KeyValuePair<Component, string>(c.Key, v))))
		{
			// Each handler is written "Type.Method".
			// "(StartPanelHandler.OnSide1Selected,MenuManager.SetSide1)" has already been split
			// into two entries, so the same widget gets two delegates in that order.
			string[] tm = click.Value.Split('.');
			// The handler on the widget or its nearest parent, else the scene's first one.
			Component target = null;
			// GetComponent by type name is tried on the widget first and then on each ancestor, so
			// the nearest handler of that type wins. For example, a close button inside
			// Panel_Info_Unit finds vWinInfo_Unit on the panel.
			for (Transform up = click.Key.transform; up != null && target == null; up = up.parent) target = up.GetComponent(tm[0]);
			// With no handler among the ancestors, the first object in made that carries one is
			// used. This is how a widget in a separate root, such as a MainMenu button calling
			// MenuStart on the MainMenu root, reaches its handler.
			target = target ?? made.Values.Select(g => g.GetComponent(tm[0])).FirstOrDefault(c => c != null);
			// The binding is skipped and reported, and the widget stays in the scene with no
			// handler.
			if (target == null) Console.Out.WriteLine("host: no " + tm[0] + " in scene '" + scene + "' for button " + click.Key.name);
			else
			{
				// A handler that takes an argument gets the widget's value, as the scene file binds it.
				var del = new EventDelegate((MonoBehaviour)target, tm[1]);
				// Only a parameterless instance method of that name counts as taking no argument.
				// When there is none, the delegate gets one parameter bound to the widget's
				// "value" member, so a slider's handler receives the slider value.
				if (target.GetType().GetMethod(tm[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) del.parameters = new[] { new EventDelegate.Parameter(click.Key, "value") };
				((List<EventDelegate>)click.Key.GetType().GetField(click.Key is UIButton ? "onClick" : "onChange").GetValue(click.Key)).Add(del);
			}
		}
		// The holder goes back still inactive, with its objects under it and its handlers wired.
		return holder;
	}

	/// <summary>
	/// Applies one "key=value" entry to an object. "layer", "position" and "rotation" act on the
	/// object itself. Any other key goes to the first component that has a field or writable
	/// property of that name.
	/// </summary>
	static void SetValue(GameObject go, string entry, Dictionary<string, GameObject> made)
	{
		// The key ends at the first "=", and everything after it is the value, even if it holds
		// more "=" signs. For "items=['English']" the key is "items" and the value is
		// "['English']".
		string key = entry.Substring(0, entry.IndexOf('=')), value = entry.Substring(key.Length + 1);
		// The layer must be a plain integer, or int.Parse throws.
		if (key == "layer") { go.layer = int.Parse(value); return; }
		if (key == "position" || key == "rotation")
		{
			// The value is a JSON array read as floats, and only its first three numbers are used.
			// "position=[0,120,0]" puts the object 120 units up from its parent.
			float[] v = Newtonsoft.Json.JsonConvert.DeserializeObject<float[]>(value);
			// The position is local, so it is relative to the parent row's object, not to the
			// world.
			if (key == "position") go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
			else go.transform.localRotation = Quaternion.Euler(v[0], v[1], v[2]);
			return;
		}
		// Components are tried in the order the object carries them. The first with a matching
		// member takes the value and ends the search, so two components with the same member name
		// never both receive it.
		foreach (Component c in go.GetComponents<Component>())
		{
			// Instance fields of any visibility are tried first.
			FieldInfo f = c.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A public property is tried only when there is no field, for example Camera's
			// orthographicSize. A read-only property is passed over like a missing member.
			PropertyInfo p = f == null ? c.GetType().GetProperty(key) : null;
			if (f == null && (p == null || !p.CanWrite)) continue;
			// t is the member's type, and e is its element type for an array or t itself
			// otherwise. The cases below choose on e.
			Type t = f != null ? f.FieldType : p.PropertyType, e = t.IsArray ? t.GetElementType() : t;
			// A GameObject path is looked up in made first, then through Resources.Load. A
			// component path must be in made and yields that object's component of type e. An
			// unknown component path throws KeyNotFoundException.
			Func<string, object> obj = path => e == typeof(GameObject) ? (made.ContainsKey(path) ? made[path] : Resources.Load<GameObject>(path)) : (object)made[path].GetComponent(e);
			object set;
			// Text assets come from Resources by path, as in "GameAsset=XML/MAPS/UNIT_EDITOR".
			if (typeof(TextAsset).IsAssignableFrom(e)) set = Resources.Load(value, t);
			else if (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) set = Newtonsoft.Json.JsonConvert.DeserializeObject(value, t);
			else if (!t.IsArray) set = obj(value);
			else
			{
				// An empty value such as "recruitAreas=" gives an empty array rather than one
				// entry named "". Otherwise commas separate the paths, as in
				// "units=Prefabs/unit1,Prefabs/unit15,Prefabs/unit2", which gives three elements.
				string[] paths = value.Length == 0 ? new string[0] : value.Split(',');
				// The array is created with the exact element type, so it can be assigned to a
				// typed array field such as a GameObject[] or a component array.
				Array a = Array.CreateInstance(e, paths.Length);
				// Elements keep the order of the paths in the value.
				for (int i = 0; i < paths.Length; i++) a.SetValue(obj(paths[i]), i);
				set = a;
			}
			// The value goes on the field when one matched, otherwise on the property.
			if (f != null) f.SetValue(c, set);
			else p.SetValue(c, set);
			// One member is set per entry, on the first component that has it.
			return;
		}
		// Reached only when no component of the object has a field or writable property of that
		// name. The entry is reported and the build goes on.
		Console.Out.WriteLine("host: no field '" + key + "' on " + go.name);
	}

	// What the scene file would have set in the inspector: an array of the scene's components of its element type
	// (of objects: the children named after the field and numbered, e.g. dice1..dice6; else empty) or an empty list where the field is null, a component of the field's type on the same object or a
	// game component of that type in the scene, and a placeholder object (child of the root) for each object or
	// component field left null; the game's own components only for the fields of the root's components (deeper
	// ones the scene would have left empty).
	static readonly Dictionary<string, GameObject> FieldObjects = new Dictionary<string, GameObject>();

	/// <summary>
	/// c is the component to fill, and parent is the transform whose children count as named or
	/// numbered field objects and under which placeholders are hung. depth counts placeholder
	/// levels from the table's own components, which start at 0. scene lists the build's components
	/// in table order.
	/// </summary>
	static void FillInspectorFields(Component c, Transform parent, int depth, List<Component> scene)
	{
		// Only components from the Game assembly are filled. Engine and library components keep
		// their defaults, and a placeholder of such a type ends the recursion here at once.
		if (c.GetType().Assembly.GetName().Name != "Game") return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			// Readonly fields, fields the inspector would not show and fields that already hold a
			// value are skipped. A value-type field such as an int, float or Vector3 always boxes
			// to non-null, so only reference fields are ever filled. A null string field passes
			// this test but matches no case below and stays null.
			if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) != null) continue;
			Type t = f.FieldType;
			// A field registered through "@field" wins. Otherwise the object is a direct child of
			// parent with exactly the field's name, or none.
			Transform named = FieldObjects.ContainsKey(f.Name) ? FieldObjects[f.Name].transform : parent.Cast<Transform>().FirstOrDefault(ch => ch.name == f.Name);
			// A component of the field's type on the same object is the first choice. At depth 0,
			// a Game type can also come from the first such component anywhere in the build. A
			// field typed as the panel's own handler thus links to the handler on that panel.
			Component link = scene.FirstOrDefault(s => t.IsInstanceOfType(s) && s.gameObject == c.gameObject) ?? (depth == 0 && t.Assembly.GetName().Name == "Game" ? scene.FirstOrDefault(t.IsInstanceOfType) : null);
			// These are the direct children named as the field plus a run of digits. For a field
			// "dice" they are dice1 to dice6. They come in child order, which is table order, so
			// "dice10" would follow "dice9" only if written after it.
			Transform[] numbered = parent.Cast<Transform>().Where(ch => ch.name.Length > f.Name.Length && ch.name.StartsWith(f.Name) && ch.name.Substring(f.Name.Length).All(char.IsDigit)).ToArray();
			// An object array takes the numbered children, or an empty array when there are none.
			if (t.IsArray && t.GetElementType() == typeof(GameObject)) f.SetValue(c, numbered.Select(ch => ch.gameObject).ToArray());
			else if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) && !typeof(Component).IsAssignableFrom(t.GetElementType()))
			{
				// Art (textures, sprites, clips): one blank asset per numbered child, as for objects.
				Array art = Array.CreateInstance(t.GetElementType(), numbered.Length);
				// One blank asset per numbered child, created even through a non-public
				// constructor. Three children sprWTrait1 to sprWTrait3 under a field "sprWTrait"
				// would give three assets, and no numbered children give an empty array.
				for (int i = 0; i < numbered.Length; i++) art.SetValue(Activator.CreateInstance(t.GetElementType(), true), i);
				// The array is stored even when empty, so the field is never left null.
				f.SetValue(c, art);
			}
			else if (t.IsArray)
			{
				// A component array at depth 0 gets every component of that type in the whole
				// build, in table order. Deeper down it stays empty, as the scene would have left
				// a placeholder's arrays.
				Component[] listed = depth == 0 ? scene.Where(t.GetElementType().IsInstanceOfType).ToArray() : new Component[0];
				// The array is built with the field's exact element type so it can be assigned.
				Array a = Array.CreateInstance(t.GetElementType(), listed.Length);
				// The elements go in in table order.
				for (int i = 0; i < listed.Length; i++) a.SetValue(listed[i], i);
				// The field gets a real array even when nothing matched, not null.
				f.SetValue(c, a);
			}
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
			else if (link != null && named == null) f.SetValue(c, link);
			else if (depth < 3 && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (depth == 0 || t.Assembly.GetName().Name != "Game")))
			{
				// A named or registered object is used first. At depth 0, an object anywhere in
				// the build whose name equals the field name also counts, for example a field
				// lblMessage finding the object lblMessage.
				Transform declared = named ?? (depth == 0 ? scene.Select(s => s.transform).FirstOrDefault(s => s.name == f.Name) : null);
				// A found object ends this field's handling before any placeholder is made.
				if (declared != null)
				{
					// A GameObject field takes the object itself, a Transform field its transform,
					// and any other component field whatever GetComponent(t) returns on that
					// object.
					f.SetValue(c, t == typeof(GameObject) ? declared.gameObject : t == typeof(Transform) ? declared : (object)declared.GetComponent(t));
					// No placeholder is made for a field that found its object by name, even when
					// the object lacks a component of type t.
					continue;
				}
				// The placeholder takes the field's name. A later field of the same name on a
				// component under the same parent can then find it as a named child.
				GameObject ph = EngineHost.Placeholder(f.Name);
				// At depth 0 the placeholder hangs under the component's own object. Deeper down
				// it hangs under the placeholder above it.
				ph.transform.parent = parent;
				// A GameObject field takes the bare placeholder.
				if (t == typeof(GameObject)) f.SetValue(c, ph);
				else
				{
					// A Transform field takes the placeholder's own transform instead of adding a
					// second one. Any other type is added as a new component of exactly the
					// field's type.
					Component added = t == typeof(Transform) ? ph.transform : ph.AddComponent(t);
					// The field is set before the recursion, so the new component is already
					// reachable while its own fields are being filled.
					f.SetValue(c, added);
					// The new component's fields are filled one level deeper, with the placeholder
					// as their parent. From depth 1 on, no placeholders of Game types are made,
					// arrays stay empty and no scene-wide links are used. The depth test stops the
					// chain at depth 3.
					FillInspectorFields(added, ph.transform, depth + 1, scene);
				}
			}
		}
	}
}
