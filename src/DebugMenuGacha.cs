/*
 * Debug page that simulates gacha pulls against the server and writes the drawn cards to a CSV
 * file. The chosen entry of GP.Instance.LastGachaList is cached in mst_ by updateGachaData, which
 * also copies its draws per request and cost per round. OnDraw loads that entry lazily, and
 * OnExecute reloads it when the index changes. Pressing Start runs calc, which tops up MP or
 * jewels through debug requests, sends the gacha request count_ times and then writes one row per
 * resolved card. While calc runs, is_connecting_ blocks all input, so the cached entry cannot
 * change mid-run.
 */
using Param;
using Common = Param.Common;
using Param.Card;
using Param.Gacha;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;


public class DebugMenuGacha : DebugMenuBase
{
		/// <summary>
		/// Index into GP.Instance.LastGachaList, kept between 0 and its last index by OnExecute.
		/// </summary>
		int gacha_idx_ = 0;
		/// <summary>
		/// Number of gacha requests to send, 0 to 100; reset to 0 whenever the selected gacha
		/// changes.
		/// </summary>
		int count_ = 0;
	GachaMst mst_;

		/// <summary>
		/// Jewels charged per request and draws per request, copied from the cached entry's
		/// bulk_consume and bulk_num.
		/// </summary>
		int gacha_cost_;
		int gacha_count_;

		public string Name = "Gacha";

		private enum Item
		{
				Start,

				Gacha_ID,
				Count,

				Bar,

				Info_1,
				Info_2,
				Info_3,

				MAX,
		};

		public DebugMenuGacha()
		{
		}

		IEnumerator Start()
		{
			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		bool is_connecting_ = false;
		string output_path_;

		public override void OnDraw()
		{

				// While the next scene is Loading or None, only a notice row is drawn, and
				// OnExecute skips all input in the same case.
				if (SceneBase.Next == SceneBase.eScene.Loading || SceneBase.Next == SceneBase.eScene.None)
				{
						DrawItem((int)Item.Start, "タイトル画面以降に使う事", eItemType.unchangible);
				}
				else
				{
						if (is_connecting_)
						{
								DrawItem((int)Item.Start, "現在集計中...", eItemType.unchangible);
								DrawItem((int)Item.Gacha_ID, "デバッグメニューを閉じないで下さい", eItemType.unchangible);
						}
						else
						{

								// Start does not load the entry, so the first draw that passes the
								// guard loads it here.
								if (mst_ == null)
								{
										updateGachaData(gacha_idx_);
								}

								DrawItem((int)Item.Start, "開始", eItemType.unchangible);
								if (mst_ != null)
								{
										DrawItem((int)Item.Gacha_ID, "ガチャID " + mst_.gacha_id, eItemType.changible);
										// Shows total draws, not requests: 5 requests of a 10-draw
										// gacha show 50.
										DrawItem((int)Item.Count, "回数" + count_ * gacha_count_, eItemType.changible);

										DrawItem((int)Item.Bar, "-------------", eItemType.unchangible);

										DrawItem((int)Item.Info_1,
											"開始日 " + mst_.start_time, eItemType.unchangible);

										DrawItem((int)Item.Info_2,
											"終了日 " + mst_.end_time, eItemType.unchangible);

										DrawItem((int)Item.Info_3,
											"種類 " + (Common.eGachaType)mst_.gacha_type, eItemType.unchangible);

								}
						}

						// 投げた後の出力先を見る
						GUI.Label(new Rect(0, 200.0f, 300, 100), "最新出力先 : " + output_path_);
				}
		}

		public override void OnExecute()
		{

				if (SceneBase.Next == SceneBase.eScene.Loading || SceneBase.Next == SceneBase.eScene.None)
				{
						return;
				}

				if (is_connecting_)
				{
						return;
				}

				// ガチャIDを変更
				int gacha_idx = (int)Vary(
					(int)Item.Gacha_ID, gacha_idx_, 1, 0, GP.Instance.LastGachaList.Length - 1);

				// モード決定
				if (gacha_idx_ != gacha_idx)
				{
						count_ = 0;

						gacha_idx_ = gacha_idx;
						// Reloads the entry so the cost and draw count match the new selection.
						updateGachaData(gacha_idx_);
				}

				// カウント数を変更
				count_ = (int)Vary((int)Item.Count, count_, 1, 0, 100);

				if (mst_ == null || count_ < 0)
				{
						return;
				}

				// 通信を開始
				if (IsPressCenterButton((int)Item.Start))
				{
						StartCoroutine(calc(mst_.gacha_id, count_));
				}
		}

	

		/// <summary>
		/// ローカルでガチャ集計
		/// </summary>
		IEnumerator calc(int id,int count)
		{
				// テキストを出力
				is_connecting_ = true;

				// The file goes in the parent folder of Application.dataPath; gacha 7 with 20
				// requests becomes gacha_007_0020.csv.
				output_path_ = Application.dataPath + "/../gacha_" + id.ToString("000") + "_" + count.ToString("0000") + ".csv";

				List<GachaResult> results = new List<GachaResult>();

				// Gacha types other than the three cases below send nothing, so the file holds
				// only the header row.
				switch ( (Common.eGachaType)mst_.gacha_type )
				{
						// A debug MP heal is sent before every free request.
						case Common.eGachaType.FreeSimple:
								{
										for (int i = 0; i < count; i++)
										{
												// ガチャ
												yield return StartCoroutine(NetworkUtility.sendDebugHealMP_NotApply());
												yield return StartCoroutine(NetworkUtility.sendGetGacha_NotApply(id, gacha_count_));

												// Results are copied out after each request, before
												// the next one is sent.
												foreach (GachaResult itr in GP.Instance.LastGachaResult)
												{
														results.Add(itr);
												}
										}
								}
								break;
						case Common.eGachaType.PaySimple:
						case Common.eGachaType.PayBox:
								{
										// Paid types get all jewels in one request up front: a
										// cost of 300 with 10 requests adds 3000.
										yield return StartCoroutine(NetworkUtility.sendDebugAddJewel_NotApply(gacha_cost_ * count));

										for (int i = 0; i < count; i++)
										{
												// ガチャ
												yield return StartCoroutine(NetworkUtility.sendGetGacha_NotApply(id, gacha_count_));

												foreach (GachaResult itr in GP.Instance.LastGachaResult)
												{
														results.Add(itr);
												}
										}
								}
								break;
				}



				string output_file = string.Empty;
				output_file += "回数,レア度,カードID,カード名,\n";

				CardData dat = null;
				int now_cnt = 0;
				foreach ( GachaResult itr in results )
				{
						// Results with no card data are skipped and do not advance the row
						// counter.
						if (false == GP.Instance.getCardData(itr.card_id, out dat))
						{
								continue;
						}

						output_file += now_cnt.ToString("00000") + "," + (Common.eRare)dat.rarity + "," + dat.card_id.ToString("0000") + "," + GP.getMsg(dat.name_msg_id) + ",\n";
						++now_cnt;
				}


				// The text is written with code page 932 encoding.
				File.WriteAllText(output_path_, output_file, Encoding.GetEncoding(932));

				// Clearing the flag re-enables input and the normal rows.
				is_connecting_ = false;

				yield break;
		}


		private void updateGachaData(int gacha_idx)
		{
				// The index must lie within LastGachaList; callers pass gacha_idx_, which Vary
				// keeps in range.
				mst_ = GP.Instance.LastGachaList[gacha_idx];

				gacha_count_ = mst_.bulk_num;
				gacha_cost_ = mst_.bulk_consume;
		}
}
