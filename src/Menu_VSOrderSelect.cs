/*
 * Plays the coin-toss and judge animations that show the player's or the rival's result. setup
 * must be called first with the coin object so the "vs_coin" and "FX_judge" animations are found.
 * Each coroutine starts its pair of clips and yields every frame until both have stopped.
 */
using System.Collections;

using UnityEngine;

public class Menu_VSOrderSelect : MonoBehaviour {
	GameObject coin_;
	Animation coinAnime_;
	Animation judgeAnime_;

	void Awake() {
	}

	public void setup(GameObject coin) {
		coin_ = coin;

		Transform trans = coin_.transform;

		coinAnime_ = Libs.getChildComponent<Animation>(trans, "vs_coin");
		judgeAnime_ = Libs.getChildComponent<Animation>(trans, "FX_judge");
	}

	public IEnumerator playProd_Player() {
		coinAnime_.Play("coin_anim_you");
		judgeAnime_.Play("judge_anim_you");

		while(coinAnime_.animation.isPlaying ||
		      judgeAnime_.animation.isPlaying) {
			yield return null;
		}
	}

	public IEnumerator playProd_Enemy() {
		coinAnime_.Play("coin_anim_rival");
		judgeAnime_.Play("judge_anim_rival");
		
		while(coinAnime_.animation.isPlaying ||
		      judgeAnime_.animation.isPlaying) {
			yield return null;
		}
	}
}
