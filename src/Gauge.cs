/*
 * Animates a single NGUI gauge, either a UISlider or a UIFilledSprite found among the children,
 * from its current value to a target over a set time. Optional callbacks fire at the start, on
 * each frame and at the end. play and playFillSprite each drive one value with a linear lerp per
 * frame and share is_done and the skip flag. playGaugeAnim chains playFillSprite calls into
 * several full laps followed by a final run to end_facter. stopGaugeAnim cancels everything and
 * snaps both widgets to that end value.
 */
using UnityEngine;
using System.Collections;

public class Gauge : MonoBehaviour
{
    public Libs.SelectCB OnAnimCountCB;

    public Libs.CB OnGaugeBeginCB;
    public Libs.GetCB OnGaugePlayingCB;
    public Libs.CB OnGaugeEndCB;

    public UISlider slider;
    public UIFilledSprite filledSprite;
    public bool is_done { get; private set; }
    private bool is_skip_;

	// Use this for initialization
	void Awake()
    {
        slider = GetComponentInChildren<UISlider>();
        filledSprite = GetComponentInChildren<UIFilledSprite>();
        // Starts as done so playGaugeAnim does not try to stop an animation that never ran.
        is_done = true;
	}
    public void setSkip(bool isSkip)
    {
        // Checked once per frame by a running play or playFillSprite, which then jumps to its end
        // value. Both clear the flag when they finish.
        is_skip_ = isSkip;
    }
	//------------------------------------------------------------------------
    // ゲージを進める
    public IEnumerator play(float end_value, float time)
    {
        // Cleared before the null check, so with no slider is_done stays false and no callbacks
        // run.
        is_done = false;

        if (slider == null){
            yield break;
        }
        if (OnGaugeBeginCB != null){
            OnGaugeBeginCB();
        }

        end_value = Mathf.Clamp01( end_value );
        float start = slider.sliderValue;
        float now_time = Time.time;
        // Example: start 0.2, end_value 1, time 2 gives t2 = 0.5 one second in, and the slider
        // reads 0.6. A time of 0 or less skips the loop and sets the end value at once.
        while (Time.time - now_time < time)
        {
            if(is_skip_)
            {
                break;
            }
            float t1 = Time.time - now_time;
            float t2 = t1 == 0 ? 0 : t1 / time;
            slider.sliderValue = Mathf.Lerp(start, end_value, t2);
            if (OnGaugePlayingCB != null){
                OnGaugePlayingCB(slider.sliderValue);
            }
            yield return null;
        }
        slider.sliderValue = end_value;
        is_done = true;
        is_skip_ = false;

        if (OnGaugeEndCB != null){
            OnGaugeEndCB();
        }
    }

	//------------------------------------------------------------------------
    // ゲージを進める
    public IEnumerator playFillSprite(float end_value, float time)
    {
        is_done = false;

        if (filledSprite == null) {
            yield break;
        }
        if (OnGaugeBeginCB != null){
            OnGaugeBeginCB();
        }

        // Unlike play, end_value is not clamped here.
        float start = filledSprite.fillAmount;
        float now_time = Time.time;
        while (Time.time - now_time < time)
        {
            if(is_skip_)
            {
                break;
            }
            float t1 = Time.time - now_time;
            float t2 = t1 == 0 ? 0 : t1 / time;
            filledSprite.fillAmount = Mathf.Lerp(start, end_value, t2);
            if (OnGaugePlayingCB != null){
                OnGaugePlayingCB(filledSprite.fillAmount);
            }
            yield return null;
        }
        filledSprite.fillAmount = end_value;
        is_done = true;
        is_skip_ = false;

        if(OnGaugeEndCB != null){
            OnGaugeEndCB();
        }
    }

    // ゲージを進めるアニメを再生
    public void playGaugeAnim(GaugeAnimData dat)
    {
        // A running animation is stopped first, which snaps the gauge to the previous data's end
        // value before the new one starts.
        if (is_done == false)
        {
            stopGaugeAnim();
        }

        lastData_ = dat;
        // Started by name. This and the fills it launches all end through StopAllCoroutines in
        // stopGaugeAnim.
        StartCoroutine("gaugeAnimInner");
    }
    // ゲージアニメを止める
    public void stopGaugeAnim()
    {
        is_done = true;
        // Also stops any play or playFillSprite started on this component, including ones not from
        // playGaugeAnim. Their end callbacks do not run.
        StopAllCoroutines();
        if (lastData_ != null)
        {
            // Needs both filledSprite and slider to exist once animation data has been set.
            filledSprite.fillAmount = lastData_.end_facter;
            slider.sliderValue = lastData_.end_facter;
        }
    }
    // ゲージを進めるアニメを再生
    private IEnumerator gaugeAnimInner()
    {
        filledSprite.fillAmount = lastData_.start_facter;
        slider.sliderValue = lastData_.start_facter;

        int now_cb_count = 0;
        if (OnAnimCountCB != null){
            OnAnimCountCB(now_cb_count++);
        }

        for (int i = 0; i < lastData_.loop_count; ++i)
        {
            // Laps fill to 1. Only the last of two or more laps uses end_facter, and only to size
            // its duration; the fill target passed below stays 1.
            float now_end = i == lastData_.loop_count-1 && i != 0? lastData_.end_facter : 1f;

            float now_start = filledSprite.fillAmount;
            float st = Mathf.Abs(now_end - now_start);
            st = st == 0f ? 0f : st;
            // Example: start 0.3, end 0.6, loop_count 2, use_time 1. Lap 0 runs 0.7 s from 0.3 to
            // 1, lap 1 runs 0.6 s from 0 to 1, then the final run takes 1 s from 0 to 0.6.
            // OnAnimCountCB receives 0, 1 and 2.
            float now_use_time = lastData_.use_time * st;

            yield return StartCoroutine(playFillSprite(1f, now_use_time));

            // The laps animate only the sprite; the slider is just reset to 0 here alongside it.
            filledSprite.fillAmount = 0f;
            slider.sliderValue = 0f;

            if (OnAnimCountCB != null){
                OnAnimCountCB(now_cb_count++);
            }
        }

        yield return StartCoroutine(playFillSprite(lastData_.end_facter, lastData_.use_time));
        
    }
    // データ
    public class GaugeAnimData
    {
        public float start_facter;      // 最初のゲージの値   0-1で指定
        public float end_facter;        // 最終的に行き着くゲージの値
        public int loop_count;          // ループ回数
        public float use_time;          // 終了まで達する時間
    }
    private GaugeAnimData lastData_ = null;
}
