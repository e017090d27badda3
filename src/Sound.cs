/*
 * Declares three enums that name sounds in groups: basic and music cues, weapon and vehicle
 * sounds, and interface and miscellaneous effects. None of them sets explicit values, so each
 * member's integer is its zero-based position in its own enum. The enums are separate types, so a
 * name can appear in more than one of them without a clash.
 */
using UnityEngine;

public enum eSoundsBASIC {
	/// <summary>
	/// Tap1 is 0 and each later member is one more, so MainTheme is 4. Adding or removing a member
	/// before the end shifts every value after it, which changes what any stored integer refers to.
	/// </summary>
	Tap1, Crumple1, Swipe1, Rumble1, MainTheme, slide_09, slide_19, HoN_Turn, lock_padlock_2, trumpet_trombone_tube_great_vi, Explosions_distant_battlefield, Country_meadow_ambience_aftern, taptest,
	S000880874_victory_march, S008368494_ultimate_victory, S042757049_total_defeat, pickup_ring_04, pickup_ring_05, Roll1,
	S049532996_warfare, S011409918_gunfire_distant,

	/// <summary>
	/// Blank lines are layout only and do not affect numbering. S008891572_thunder_rain continues
	/// the count at 21, right after S011409918_gunfire_distant at 20.
	/// </summary>
	S008891572_thunder_rain,
	S043052316_dramatic_timpani_drum_02
}

public enum eSoundsGUNS {
	//Weapons default/generic
	Weapon_Submachine_Gun_Thompson,

	/// <summary>
	/// The //Weapons comment and the blank line do not affect numbering.
	/// Weapon_Submachine_Gun_Thompson is 0, so S0003_gun_1_shot_1 is 1.
	/// </summary>
	S0003_gun_1_shot_1,
	S0003_machine_gun_03_loop,
	S0050_cannon_fire,
	S000199946_grenade_explosion,
	S006219478_tank_fire_01,
	S006219486_tank_fire_06,
	S008617835_tank_centurion_start_stop02,
	Truck_military_m816,
	S008723845_bullet_impact,
	S008723875_bullet_impact,
	S008723888_bullet_impact,
	S008723939_bullet_impact,
	S008746065_explosionlarge,
	S008746158_explosionsmall,
	S008843588_machineguns1_sound_effect_gun_,
	S008844699_gagun_rifle_30_caliber_m1_gara,
	S025324512_gun_mg_42_pov_2_06,
	S025679623_explosion_9,
	S032512417_bullet_impact_dirt_02,
	S008723978_bullet_pass,
	S008877289_missile,
	S025679622_explosion_8,
	S027089185_missile,
	S027089720_bazooka,
	S008723961_bullet_pass,
	S008723966_bullet_pass,
	S008723971_bullet_pass,
	S008746104_explosionmedium,
	S004829998_pipemetalslideliteslow_4,
	S008757160_gun_machine_gun,
	S000200443_gun_machine_gun,

	rock2,
	warsounds_explosion_grenade_10,
	rock_impact,

	GRENADE_START,
	GRENADE_EXPLOSION,

	S043529616_karabiner_98k_rifle,

	EngineJeep,
	EngineZundapp,

	S008734975_cow,

	S008910846_human_whistle_attention,

	rexbark,

	Sniper_single_shot_reload,
	
	MG_42_01,
	DP_28_MG_01,
	ZB_30_MG_01,

	S008844786_rifle_m1_garand, 
	S008758313_gun_rifle, 
	S000224897_gun_submachine_gun, 
	/// <summary>
	/// Members written on one line still count up one at a time in order, so this line alone holds
	/// twelve consecutive values.
	/// </summary>
	S008757159_gun_machine_gun, S050502590_machine_gun_version_6a, S049369616_machine_gun_mp40_long_burst, S049673618_machine_gun_bren_light_machine, S049673629_vickers_long_burst, S000224476_gun_machine_gun, S053362460_cannon_medium_100, S053361605_cannon_medium_010, S053362454_cannon_medium_094, S053363073_cannon_huge_002, S021223079_cannon_fire_02, S053363106_cannon_huge_030
}

public enum eSoundsVARIOUS {
	BUTTON_Plastic_Light_Switch_Off, footstep_dirt_large_02, footstep_dirt_large_05, footstep_grass_large_01, footstep_snow_large_01, footstep_snow_medium_05, footstep_wood_large_03,
	popup_open_56, putdown_metalsmall_05, putdown_woodlarge_01, RollDie, select_08, select_11, select_30, select_61, slide_11, slide_22, slide_23, slide_53, slide_54,
	/// <summary>
	/// rock_impact and lock_padlock_2 share their names with members of eSoundsGUNS and
	/// eSoundsBASIC. Each is still a distinct value of its own enum type, so the two cannot be
	/// compared or swapped without a cast.
	/// </summary>
	rock_impact, foliage_tree_bush_rustle_05, foliage_hit_medium_02,
	footstep_stone_large_04,
	lock_padlock_2, short_woosh_4, lock_deadbolt, cancel_08, UI_Beep_Single_Clean, UI_Click_Subtle, S033466166_moogy_cancel_01,
	S036789979_coin_keep_change, S041778610_coins_falling_ceramic_03, S008886686_stamp_rubber, S039572052_gun_cocking_01, S029974988_stone_building_explosion, S008605480_building_collapse_scaffolding, S008861719_knife_throw, S042140624_beeps_alarm, S027830044_clock_ticking, S010559483_game_win_ident_1, S038898707_typewriter_classic_end_line_be, S006199143_typewriter_type_02,
	popup_open_04, pickup_bag_03, S033781376_shiny_achievement_unlocked, 
	S046059823_success_12_small_luck, S008855314_human_kiss, S046739836_timpani_p_rh_d1
}
