/*
 * Shared battle tuning values in one record. These include damage factors for base, hit and blow;
 * timing and timeout limits for matching and battle; hand card counts; starting SP; a background
 * number range bounded by vs_bg_number_min and vs_bg_number_max; and three damage-size values.
 */
namespace Param.Common{
	///
	/// バトル共通データ
	///
	[System.Serializable]
	public class BattleCommonData : JsonParamBase
	{
	  public float battle_damage_base_facter;	
	  public float battle_damage_hit_facter;    
	  public float battle_damage_blow_facter;  
	  public float battle_time_max;             
	  public float matching_update_timing;     
	  public float battle_update_timing;       
	  public float battle_timeout_max;         
	  public float battle_timeout_max_force;   
	  public float battle_announce_resttime;   
	  /// <summary>
	  /// An integer count, unlike the float timing values around it.
	  /// </summary>
	  public int   matching_timeout_count;     
	  public float friend_battle_matching_timeout_max;
	  public int   battle_handcard_num;			//バトルでの手札の数
	  public float battle_sensitive_tap_card_skill;
	  public int   battle_number_select_time;
	  public int   battle_handcard_num_leter;
	  public int   battle_start_sp_base;
	  public int   vs_bg_number_min;
	  public int   vs_bg_number_max;
	  public int   battle_damage_s;
	  public int   battle_damage_m;
	  public int   battle_damage_l;
	}

}
