/*
 * Public static string fields naming sound clips, grouped into UI, lobby, main-game and
 * per-bonus-game blocks. None is readonly, so any code can reassign a field at runtime and every
 * later read sees the new value. Several values equal names in the key list AssetService loads
 * from the theme bundle: Intro, Wheels_Stop, Win_Small, Win_Medium, Win_Big and FreeSpin_01 to
 * FreeSpin_05.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Static class containing the list of all sound names
/// </summary>
public static class Sound {
	// UI sounds
	public static string ButtonClick			= "ui_click01";
	/// <summary>
	/// Each value is the clip name itself; editing one changes the name referenced, so keep it
	/// matched to the asset it names.
	/// </summary>
	public static string ButtonPress			= "ui_press";
	public static string ButtonRelease			= "ui_release";
	public static string ButtonSwoosh			= "ui_swoosh";
	public static string LayerSlide				= "ui_slide";
	public static string LayerOpen				= "ui_open";
	public static string LayerClose				= "ui_close";
	
	// Lobby sounds
	public static string LobbyAmbient			= "Lobby_Ambient_Sound";
	public static string MachineSlide			= "Machine_Slide";
	/// <summary>
	/// Field and value names need not match: LobbyToGame holds Click_Play_Button. Callers use the
	/// field, while only the value carries the clip name.
	/// </summary>
	public static string LobbyToGame			= "Click_Play_Button";
	public static string AdjustBetDown			= "Adjust_Bet_Down";
	public static string AdjustBetUp			= "Adjust_Bet_Up";
	public static string AdjustLinesDown		= "Adjust_Lines_Down";
	public static string AdjustLinesUp			= "Adjust_Lines_Up";
	public static string ConfirmLine			= "Confirm_Line";
	public static string ConfirmBet				= "Confirm_Bet";
	public static string Levelup				= "Player_Level_Up";
	/// <summary>
	/// The _Lp suffix belongs to the value and recurs in GG_Ambience1 and GG_Ambience2.
	/// </summary>
	public static string LevelupBGM				= "Player_Level_Up_ambience_Lp";
	public static string LevelupUnlockLine 		= "Player_Level_Up_Lines";	
	public static string JackPotBGM				= "Jackpot_sfx";
	public static string StartScene				= "Jingle_Intro";
	public static string PurchaseBoost			= "Purchase_of_Boost";
	/// <summary>
	/// PurchaseDiamond holds the same value as PurchaseBoost, so both fields name one clip.
	/// </summary>
	public static string PurchaseDiamond		= "Purchase_of_Boost";
	public static string PurchaseGold			= "Purchase_of_gold_coins";
	public static string SendGift				= "Send_Gift";
	public static string CollectGift			= "Collect_Gift";
	public static string PlayerProfile			= "Player_Profile_Opens";
	public static string SurpriseBox			= "Surprise_Box";
	public static string SurpriseBoxRattle		= "Surprise_Box_rattle";

	// Game sounds
	public static string PressSpinButton		= "Press_Spin";
	/// <summary>
	/// Wheels_Stop here, like Intro below, is also a key in AssetService's game key list.
	/// </summary>
	public static string StripStop				= "Wheels_Stop";
	/// <summary>
	/// The win levels shift names: NormalWin is Win_Small, BigWin is Win_Medium and SuperWin is
	/// Win_Big.
	/// </summary>
	public static string NormalWin				= "Win_Small";
	public static string BigWin					= "Win_Medium";
	public static string SuperWin				= "Win_Big";
	/// <summary>
	/// A format pattern rather than a name: string.Format(FreeSpin, 3) gives FreeSpin_03. The 0 is
	/// fixed, so 10 would give FreeSpin_010; the game key list holds FreeSpin_01 to FreeSpin_05.
	/// </summary>
	public static string FreeSpin				= "FreeSpin_0{0}";		// for freespin0 to freespin0x
	public static string MachineIntro			= "Intro";				// the in-game machine intro
	public static string RunningWon				= "Coins_counting_up";
	/// <summary>
	/// The space and parentheses are part of this value.
	/// </summary>
	public static string FlyWon					= "Coins_fly_up_(play once)";
	public static string BonusTrigger			= "Bonus_game_Trigger";
	/// <summary>
	/// FreeSpinResult and FreeSpinJingle keep upper-case words in their values, unlike
	/// FreeSpinTrigger.
	/// </summary>
	public static string FreeSpinResult			= "FREESPIN_RESULT";
	public static string FreeSpinTrigger		= "Free_Spin_Trigger";
	public static string FreeSpinTriggerAlarm	= "Free_Spin_Trigger_Alarm";
	public static string DailySpinSpinning 		= "SpinWheel_Spin_single_click";
	public static string DailySpinCeleberation 	= "Wheel_of_wealth_Jingle";
	public static string GeneralSparkle         = "Generic_Sparkle";
	public static string FreeSpinJingle			= "FREE_SPIN_Jingle";
	public static string BonusGameJingle		= "BONUS_GAME_Jingle";
	public static string DrumRoll				= "Drum_roll";
	public static string FiveOfAKind			= "5_of_a_kind";


	// WK11 BonusGame sounds
	public static string WK11_TextIn			= "WK11-minigame_text_slide-in"; 
	/// <summary>
	/// WK11 values use hyphens in some names and underscores in others, and keep the Mulitplier
	/// spelling; each must stay exactly as written.
	/// </summary>
	public static string WK11_MultiplierIn		= "WK11-minigame_mulitplier_fly-in";
	public static string WK11_NextRound			= "WK11-minigame_next_round_progress";
	public static string WK11_BonusResultTitle	= "WK11_Bonus_Game_result_1";
	public static string WK11_BonusResultRound	= "WK11_Bonus_Game_result_2";
	public static string WK11_BonusResultNumber	= "WK11_Bonus_Game_result_3";


	// GG BonusGame sounds
	public static string GG_DiceRoll		= "GG_Dice_roll";
	public static string GG_Earthquake		= "GG_Earthquake_rumble";
	/// <summary>
	/// GG ambience values are numbered 01 and 02 and carry the _Lp suffix.
	/// </summary>
	public static string GG_Ambience1		= "GG_Minigame_Background_ambience_01_Lp";
	public static string GG_Ambience2		= "GG_Minigame_Background_ambience_02_Lp";
	public static string GG_Result1			= "GG_Minigame_final_result_1";
	public static string GG_Result2			= "GG_Minigame_final_result_2";
	public static string GG_Intro1			= "GG_Minigame_Intro_animation_1";
	public static string GG_Instruction		= "GG_Minigame_Play_Instruction";
	public static string GG_DiceResult		= "GG_Minigame_roll_dice_result";
	public static string GG_Lightning		= "GG_Minigame_roll_lightning";
	public static string GG_PairMatch		= "GG_Pair_match";
	public static string GG_EruptsInBG      = "GG_Volcano_erupts_in_background";

	
	// FJ BonusGame sounds
	public static string FJ_TouchMeTrigger	= "FJ_TOUCH_ME_trigger";
	/// <summary>
	/// FJ values stay in upper case apart from Start in FJ_GameStart.
	/// </summary>
	public static string FJ_RevealMultiplier= "FJ_REVEAL_MULTIPLIER";
	public static string FJ_GameStart		= "FJ_BONUS_GAME_Start";

	
	// DS BonusGame sounds
	public static string DS_Transition			= "DS_Minigame_Transition";
	/// <summary>
	/// DS rounds share a naming pattern: an action, then Result_Next_Round_Success, Result_Small
	/// and Ambient_BG_sound. Round 3 ends in Result_Finish instead of a next-round value.
	/// </summary>
	public static string DS_Round1RadarPing		= "DS_Round_1_Radar_Ping";
	public static string DS_Round1NextRound		= "DS_Round_1_Result_Next_Round_Success";
	public static string DS_Round1Fail			= "DS_Round_1_Result_Small";
	public static string DS_Round1Ambient		= "DS_Round_1_Ambient_BG_sound";
	public static string DS_Round2TapDiver		= "DS_Round_2_Diver_Selection";
	public static string DS_Round2DiverGoDown	= "DS_Round_2_Diver_goes_down";
	/// <summary>
	/// This and the next value contain spaces where round 1 uses underscores; the spaces belong to
	/// the value.
	/// </summary>
	public static string DS_Round2NextRound		= "DS_Round_2_Result Next Round Success";
	public static string DS_Round2Fail			= "DS_Round_2_Result Small";
	public static string DS_Round2Ambient		= "DS_Round_2_Ambient_BG_sound";
	public static string DS_Round3OpenChest		= "DS_Round_3_Chest_Opening";
	public static string DS_Round3Result		= "DS_Round_3_Result_Finish";
	public static string DS_Round3Fail			= "DS_Round_3_Result_Small";
	public static string DS_Round3Ambient		= "DS_Round_3_Ambient_BG_sound";

	
	// OG BonusGame sounds
	public static string OG_Transition		= "OG_Minigame_Transition";
	/// <summary>
	/// OG values keep the OG_ prefix but add words such as Mahjong that the field names leave out.
	/// </summary>
	public static string OG_TileBounce		= "OG_Mahjong_Tile_Bounce";
	public static string OG_ResultRevelation	= "OG_Result_Revelation";
	public static string OG_Shuffle			= "OG_Mahjong_Shuffle";
	public static string OG_RevealAll		= "OG_Reveal_all_Mahjong_Tiles";
	public static string OG_SelectedMahjong	= "OG_Selected_Mahjong";
	
	
	// S7 BonusGame sounds
	public static string S7_Transition		= "S7_Minigame_Transition";
	public static string S7_RoundIntro		= "S7_Minigame_Round_Intro";
	/// <summary>
	/// S7_CardReveal and S7_CardShuffle differ in casing inside their values, Card_Reveal against
	/// card_shuffle.
	/// </summary>
	public static string S7_CardReveal		= "S7_Minigame_Card_Reveal";
	public static string S7_CardShuffle		= "S7_Minigame_card_shuffle_sound";

	
	// MF BonusGame sounds
	public static string MF_IntroRopesFlying			= "MF_Minigame_Intro_Ropes_flying_in";
	/// <summary>
	/// This value has a space before in, unlike the underscore form in MF_IntroRopesFlying.
	/// </summary>
	public static string MF_IntroPinatasFlying			= "MF_Minigame_Intro_Pinatas_flying in";
	public static string MF_PinataSelection				= "MF_Pinata_Selection";
	public static string MF_Whack						= "MF_Whack_1";
	public static string MF_Breaking					= "MF_Pinata_breaking";

	
	// SS BonusGame sounds
	public static string SS_Belt			= "SS_Conveyor_Belt";
	/// <summary>
	/// The three numbered soundfx values are told apart only by their field names.
	/// </summary>
	public static string SS_StompingFeet	= "SS_Sumo_wrestler_soundfx_01";
	public static string SS_Punches			= "SS_Sumo_wrestler_soundfx_02";
	public static string SS_Removing		= "SS_Sumo_wrestler_soundfx_03";
	public static string SS_EbiDancing		= "SS_Referee_Dancing";
	public static string SS_Result			= "SS_Mini_Game_Result";


	// HF BonusGame sounds
	public static string HF_SheepScuffle			= "HF_Sheep_Scuffle";
	/// <summary>
	/// This value ends in _sound, which its field name leaves out.
	/// </summary>
	public static string HF_SheepStrip				= "HF_Sheep_strip_sound";
	public static string HF_Yelp					= "HF_Sheep_yelp";

	
	// WOTW BonusGame sounds
	public static string WOTW_Transition		= "WOTW_Minigame_Transition";
	/// <summary>
	/// WOTW values reuse the DS endings Result_Next_Round_Success, Result_Small and Result_Finish.
	/// </summary>
	public static string WOTW_Round1Select		= "WOTW_Round_1_Select_Destination";
	public static string WOTW_Round1NextRound	= "WOTW_Round_1_Result_Next_Round_Success";
	public static string WOTW_Round1Fail		= "WOTW_Round_1_Result_Small";
	public static string WOTW_Round2Flipping	= "WOTW_Round_2_Departure_Chart_Selection";
	/// <summary>
	/// This value has a space after Round_2 where the neighbouring values use underscores.
	/// </summary>
	public static string WOTW_Round2NextRound	= "WOTW_Round_2 Result_Next_Round_Success";
	public static string WOTW_Round2Fail		= "WOTW_Round_2_Result_Small";
	public static string WOTW_Round2Ambient		= "WOTW_Round_2_Ambient_BG_sound";
	public static string WOTW_Round3Stamp		= "WOTW_Round_3_Passport_Stamp";
	public static string WOTW_Round3Result		= "WOTW_Round_3_Result_Finish";

	// D BonusGame sounds
	public static string D_Transition 			= "D_Minigame_Transition";
	/// <summary>
	/// D values keep lower-case words after the first, as in D_Egg_crack.
	/// </summary>
	public static string D_OviraptorScreech 	= "D_Oviraptor_screech";
	public static string D_EggCrack				= "D_Egg_crack";
	public static string D_DinosaurBabyScreech	= "D_Dinosaur_baby_screech";
	public static string D_Ambient				= "D_ambient_jungle_waterfall";

	// FG BonusGame sounds
	public static string FG_Ambient 			= "FG_Garden ambient sound";
	/// <summary>
	/// FG_Ambient above has a space in its value; this one keeps the Mulitplier spelling also found
	/// in WK11_MultiplierIn.
	/// </summary>
	public static string FG_MultiplierShow  	= "FG_Mulitplier_received";
	public static string FG_PlantBloom			= "FG_plant_bloom";
	public static string FG_SelectPot 			= "FG_Select_pot";
	public static string FG_WaterFX				= "FG_water_sfx";

	// HSD BonusGame sounds
	public static string HSD_BettingSlipSlider 	= "HSD_Betting_Slip_slide";
	public static string HSD_GatesOpen 			= "HSD_Gates_Open";
	public static string HSD_HorsesGallop 		= "HSD_Horse_Gallop";
	/// <summary>
	/// The hyphen in mini-game is part of this value. HSD_BettingSlipSlider likewise holds a value,
	/// HSD_Betting_Slip_slide, that differs from its field name.
	/// </summary>
	public static string HSD_Intro	 			= "HSD_mini-game_intro_song";
	public static string HSD_PickHorse 			= "HSD_Pick_Horse";
	/// <summary>
	/// HSD has three race-end values, Lose, Win and BIG_WIN, each in a separate field.
	/// </summary>
	public static string HSD_RaceEndLose	 		= "HSD_Race_End_Lose";
	public static string HSD_RaceEndWin			= "HSD_Race_End_Win";
	public static string HSD_RaceStart 			= "HSD_Race_Start";
	public static string HSD_CrowdCheer 		= "HSD_Crowd_Cheer";
	public static string HSD_RaceEndBigWin		= "HSD_Race_End_BIG_WIN";
	public static string HSD_Umpire 			= "HSD_Umpire";

	// H BonusGame_sounds
	public static string H_Ambiant_Sound 			= "H_Ambiant_Sound";
	/// <summary>
	/// Each H field name equals its value, including H_Ambiant_Sound above; the H2 block spells it
	/// Ambient.
	/// </summary>
	public static string H_Bonus_Game_Transition 	= "H_Bonus_Game_Transition";
	public static string H_Bubbly_Spell 			= "H_Bubbly_Spell";
	public static string H_Cauldron_Splash			= "H_Cauldron_Splash";
	public static string H_Selecting_Ingredient_01 	= "H_Selecting_Ingredient_01";
	public static string H_Selecting_Ingredient_02 	= "H_Selecting_Ingredient_02";
	public static string H_Wsh_Bonus_Smoke			= "H_Wsh_Bonus_Smoke";
	public static string H_Wsh_Multipliers			= "H_Wsh_Multipliers";

	// H2 BonusGame_sounds
	public static string H2_Ambient_Sound 				= "H2_Ambient_Sound";
	public static string H2_Bonus_Game_Transition 		= "H2_Bonus_Game_Transition";
	public static string H2_Candy_Pourring_Forth 		= "H2_Candy_Pourring_Forth";
	public static string H2_Dice_Roll 					= "H2_Dice_Roll";
	public static string H2_Game_Over 					= "H2_Game_Over";
	public static string H2_Ghost_Show_Up				= "H2_Ghost_Show_Up";
	public static string H2_Spooky_Celebration_Sound	= "H2_Spooky_Celebration_Sound";
	public static string H2_Sumbie_Footsteps 			= "H2_Sumbie_Footsteps";
	/// <summary>
	/// Its value has spaces, Trick or treat, where the field name uses underscores.
	/// </summary>
	public static string H2_Trick_or_treat 				= "H2_Trick or treat";

	/// <summary>
	/// The CNY block has no heading comment. Its field names equal their values except
	/// CNY_Bonus_Revealed, whose value has lower-case revealed.
	/// </summary>
	public static string CNY_Bonus_Revealed 		= "CNY_Bonus_revealed"; 
	public static string CNY_Game_Appears			= "CNY_Game_Appears";
	public static string CNY_Game_End 				= "CNY_Game_End";
	public static string CNY_Packets_Appears 		= "CNY_Packets_Appears";
	public static string CNY_Packets_Selection 		= "CNY_Packets_Selection"; 
	public static string CNY_Fuse 					= "CNY_Fuse";
	public static string CNY_Firecrackers 			= "CNY_Firecrackers";
}
