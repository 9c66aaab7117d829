/*
 * Shows one 0 to 1 value across MaxCount gauge objects laid out by an ArrangementObject, filling
 * them in order like segments. setup builds the gauges from Prefab and setFacter maps the value
 * onto them. play animates from the last value set to a target with a coroutine that stop can
 * cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game/UI/MultiGauge")]
public class MultiGauge : MonoBehaviour {

    public ArrangementObject.Arrangement Arrangment;
    public GameObject Prefab;
    public int MaxCount;
    public float Space;

    private ArrangementObject arrang_;
    private float start_facter_;

    List<Gauge> gauges_;

	// Use this for initialization
	void Awake () {
        setup();
    }

    // マルチゲージをセットアップ
    public void setup()
    {
        if (gauges_ == null){
            gauges_ = new List<Gauge>();
        }
        gauges_.Clear();

        arrang_ = Libs.attachComponent<ArrangementObject>(gameObject);
        arrang_.Prefab = new List<ArrangementObject.MoveUP>();
        arrang_.Prefab.Add(new ArrangementObject.MoveUP(Prefab, 1, Space));
        arrang_.ObjectArrangement = Arrangment;
        arrang_.IsForceSize = true;
        arrang_.setObjectNum(MaxCount);
        foreach (GameObject gameObj in arrang_.Objects)
        {
            // Each gauge object needs a UIFilledSprite child, because setFacter writes to
            // Gauge.filledSprite directly.
            Gauge gauge = Libs.attachComponent<Gauge>(gameObj);
            gauges_.Add(gauge);
        }

        // 空で初期化
        setFacter(0);
    }

    // ゲージの長さをセットする
    public void setFacter(float facter)
    {
        facter = Mathf.Clamp01(facter);
        // Remembered as the starting point of the next play.
        start_facter_ = facter;
        

        // Example: MaxCount 4 and facter 0.6 give 2.4 segments, so gauges 0 and 1 are full, gauge
        // 2 is at about 0.4 and gauge 3 is empty. A facter of 1 fills every gauge and returns
        // early.
        float now_volume = 1f / MaxCount;
        float lightsNum = facter / now_volume;
        int full_gauge_num = Mathf.FloorToInt(lightsNum);
        float last_value = lightsNum - full_gauge_num;
        for (int i = 0; i < full_gauge_num; ++i)
        {
            gauges_[i].filledSprite.fillAmount = 1;
        }
        for (int i = full_gauge_num+1; i < MaxCount; ++i)
        {
            gauges_[i].filledSprite.fillAmount = 0;
        }
        if(full_gauge_num >= MaxCount)
        {
            return;
        }
        gauges_[full_gauge_num].filledSprite.fillAmount = last_value;
    }
    // ゲージを進める
    public void play(float end_facter, float time)
    {
        end_facter_ = end_facter;
        time_ = time;
        // Started by name so stop can end it with StopCoroutine.
        StartCoroutine("playInner");
    }
    // ゲージを中断する
    public void stop()
    {
        StopCoroutine("playInner");
        setFacter(end_facter_);
    }
    // ゲージを進める内部処理
    private IEnumerator playInner()
    {
        float f = start_facter_;
        float now_time = Time.time;
        // The last frame sets a value short of end_facter_; only stop writes it exactly.
        while (Time.time - now_time < time_)
        {
            float t1 = Time.time - now_time;
            float t2 = t1 == 0 ? 0 : t1 / time_;
            setFacter(Mathf.Lerp(f, end_facter_, t2));
            yield return null;
        }
    }


    private float end_facter_;
    private float time_;
}
