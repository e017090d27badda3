/*
 * Declares one enum that names map highlights, symbols, particle effects and target panels. It
 * sets no explicit values, so each member's integer is its zero-based position.
 */
using UnityEngine;

public enum eEffectTypes {
	/// <summary>
	/// MAP_MINITANKS is 0 and MAP_AREAOUTSIDE_OPPFIRE is 6. Inserting a member anywhere shifts
	/// every later value, so code that stores these as integers would then point to different
	/// members.
	/// </summary>
	MAP_MINITANKS,
	MAP_TANK_ARROW,
	MAP_AREAOUTSIDE_RED,
	MAP_AREAOUTSIDE_GREEN,
	MAP_AREAOUTSIDE_GREEN2,
	MAP_AREAOUTSIDE_BLOCKLOS,
	MAP_AREAOUTSIDE_OPPFIRE,
	
	MAP_AREAINSIDE_OPPFIREUNIT,
	
	MAP_AREAINSIDE_US,
	MAP_AREAINSIDE_US_TARGET,
	MAP_AREAINSIDE_GER,
	MAP_AREAINSIDE_GER_TARGET,
	MAP_AREAINSIDE_FIRETARGET,
	MAP_AREAINSIDE_BLASTTARGET,
	MAP_AREAINSIDE_GRENADETARGET,
	MAP_AREAINSIDE_BOMBTARGET,
	MAP_AREAINSIDE_SMOKETARGET,
	MAP_AREAINSIDE_DESTRUCTIONTARGET,

	MAP_AREAINSIDE_SYMBOL_FIRETARGET,
	MAP_AREAINSIDE_SYMBOL_GRENADETARGET,
	MAP_AREAINSIDE_SYMBOL_BOMBTARGET,
	MAP_AREAINSIDE_SYMBOL_ASSAULTTARGET,
	MAP_AREAINSIDE_SYMBOL_FIREASSAULT,	
	MAP_AREAINSIDE_SYMBOL_DESTRUCTIONTARGET,

	MAP_SYMBOL_US,
	MAP_SYMBOL_US2,
	MAP_SYMBOL_US_TARGET,
	MAP_SYMBOL_GER,
	MAP_SYMBOL_GER2,
	MAP_SYMBOL_GER_TARGET,

	MAP_AREAINSIDE_INACTIVE,

	MAP_AREAINSIDE_SPOTTARGET,
	
	MAP_LOSPEN_1,
	MAP_LOSPEN_2,
	MAP_LOSPEN_SMOKE,

	MAP_AREAINSIDE_SCATTER,

	MAP_SCATTER_DICE,

	RockFall_INF,
	RockFall_TANK,

	SmokeCubeLarge_INF,
	SmokeCubeLarge_INF_BLACK,
	SmokeCubeLarge_TANK,

	FIRE_TANK,
	groundImpact,
	groundImpact1,
	groundImpact1_FAIL,

	baseLineEffect_INF,

	PistolMuzzleFire_INF,

	WFX_Explosion_StarSmoke_DAMAGE,
	WFX_Explosion_StarSmoke_FAIL,

	PointLight_INF,
	PointLight_LVMG,

	machinegunAutoMuzzleFire_v1,
	machinegunAutoMuzzleFire_v2,
	machinegunInfantryAutoMuzzleFire_v2,

	sniperBullet,
	sniperMuzzleFire,

	Explosion_02_TANK,
	Explosion_02_TANK_FAIL,

	Explosion_07_GRENADE,

	smokeLight_DAMAGE_MED,

	TARGET_SELECTED_TRI,

	WFX_MY_SmokeGrenade_AlphaBlend_Black,

	go_SmallGrenadeImpact,

	Rocket_Trail,
	CFXM2_GroundRockHit,

	GO_TEXT_ORDER,

	decal_concrete_05,
	hitimpact_flesh,

	GO_BLAST,
	GO_TANK_MOVE,

	Alpha_Core01, //tank GO

	Alpha_Core08_mod_tank_smoke,
	Alpha_Core08_mod_tank_wreck,
	Alpha_Core08_mod_tank_wreck_small,

	Alpha_Core06_HIT, //tank FIRE
	Alpha_Core06_FAIL, //tank FIRE Fail

	Alpha_CoreSmoke02_DESTRUCTION1, //tank FIRE
	Alpha_CoreSmoke02_DESTRUCTION1_FAIL, //tank FIRE Fail

	SmokeBuildingCollapse,

	/// <summary>
	/// The nine panel members on this line take consecutive values in the order written, ELIMINATE
	/// first and GENERIC last.
	/// </summary>
	Panel_TARGET_ELIMINATE, Panel_TARGET_OCCUPY, Panel_TARGET_OCCUPY_SMALL, Panel_TARGET_ITEM, Panel_TARGET_SURVIVE, Panel_TARGET_UNIT, Panel_TARGET_FROZEN, Panel_TARGET_UNFREEZE, Panel_TARGET_GENERIC,

	/// <summary>
	/// CFX2_PickupHeart3 is the last member, so it holds the largest underlying value.
	/// </summary>
	CFX2_PickupHeart, CFX2_PickupHeart3
}
