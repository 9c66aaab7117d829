/*
 * A lookup table of hit-and-blow damage factors keyed by table id, hit and blow. add merges arrays
 * in and replaces entries that have the same key. getFacter reads both factors for a key and gives
 * 0 for each when nothing matches.
 */
using System.Collections.Generic;

namespace Param.Common{
	/// テーブルを保持するクラス
	public class BattleHBDamageTable : JsonParamBase{

		public BattleHBDamageTable (){}
		
		private List<BattleHBDamageFacter> data;	//取得した全テーブル
		
		/// HBテーブルの追加
		public void add(BattleHBDamageFacter[] facts){
			//最初だけ初期化する
			if(data == null){
				// Lazy creation lets either add or getFacter be called first.
				data = new List<BattleHBDamageFacter>();
			}

			foreach (BattleHBDamageFacter fact in facts) {
				//初期化
				bool is_find = false;
				//データが存在しているなら置き換える
				for (int i = 0,max = data.Count; i <max; i++) {
					BattleHBDamageFacter d = data[i];
					// A matching (id, hit, blow) key is replaced in place, so the newest value
					// wins. The scan runs over the current list for every incoming fact, so a
					// duplicate key later in the same array also replaces the earlier one.
					if(d.id == fact.id && d.hit == fact.hit && d.blow == fact.blow ){
						is_find = true;
						data[i] = fact;
						break;
					}
				}
				//なかった場合には追加
				if(!is_find){
					data.Add(fact);
				}
			}
		}
		
		//ファクターの取得
		public void getFacter(int hb_table_id,int hit,int blow,out float h_facter ,out float b_facter){
			//最初だけ初期化する
			if(data == null){
				data = new List<BattleHBDamageFacter>();
			}
			// Both outputs stay 0 when no entry matches, for example for an unknown table id.
			h_facter = 0;
			b_facter = 0;
			
			for (int i = 0,max = data.Count; i <max; i++) {
				BattleHBDamageFacter d = data[i];
				// Rows from other tables are skipped before hit and blow are compared.
				if(hb_table_id != d.id ){
					continue;
				}
				if(d.hit == hit && d.blow == blow){
					h_facter = d.hit_facter;
					b_facter = d.blow_facter;
					return ;
				}
			}
		}
	}
}
