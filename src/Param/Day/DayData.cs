/*
 * Wraps the day-bound effect list. DayMst.create parses the get_day_effect array from a response.
 * The instance methods query that array by eDayEffect: testing whether an effect is present,
 * fetching its entry, reading an adjusted rate, or packing all effects into one bitmask-and-rates
 * string.
 */
using System.Collections.Generic;

namespace Param.Day {
    public class DayMst : JsonParamBase{
        public DayEffect[] get_day_effect;

        static public DayMst create(string response) {
            DayEffect[] get_day_effect = null;
            // A failed parse or a null array both make create return null, so callers get either
            // null or an instance whose array is non-null.
            if (Param.JsonParamBase.parce_basic<DayEffect>(out get_day_effect, response, "get_day_effect", false)) {
                if (get_day_effect == null) {
                    return null;
                }

                return new DayMst { get_day_effect = get_day_effect };
            }
            return null;
        }

        //argsを作成
        public string getArgs() {
            // The result has the form "mask|rate,rate,..." and is empty when there are no effects.
            string result = string.Empty;
            if (this.get_day_effect == null) {
                return string.Empty;
            }
            if (this.get_day_effect.Length == 0) {
                return string.Empty;
            }

            //エフェクトを作成
            int i_result = 0;
            string s_rates = string.Empty;
            foreach (DayEffect effect in this.get_day_effect) {
                // Each effect sets one bit, and effect&31 keeps the shift within 0 to 31. Effects
                // 2 and 5 give 4|32 = 36; effect 33 sets bit 1.
                i_result |= 1<<(effect.effect&31);
                s_rates += effect.rate.ToString() +",";
            }
            // This drops the trailing comma, which exists because the length check above
            // guarantees at least one rate. Effects 2 (rate 1.5) and 5 (rate 2) end as "36|1.5,2".
            s_rates = s_rates.Remove(s_rates.Length - 1);
            
            result += i_result.ToString() + "|";
            result += s_rates;

            return result;
        }

        //Effectを取得
        public Param.Day.DayEffect getEffect(Param.Common.eDayEffect effectType) {
            // Checking isEffect first ensures get_day_effect is non-null before the loop below.
            if (this.isEffect(effectType) == false) {
                return null;
            }
            foreach (Param.Day.DayEffect effect in this.get_day_effect) {
                if (effect.effect == (int)effectType) {
                    return effect;
                }
            }
            return null;
        }

        //指定したEffectが有効か
        public bool isEffect(Param.Common.eDayEffect effectType) {
            if (this.get_day_effect == null) {
                return false;
            }
            foreach (Param.Day.DayEffect effect in this.get_day_effect) {
                if (effect.effect == (int)effectType) {
                    return true;
                }
            }
            return false;
        }

        //指定したEffectのrateを返す
        public float getRate(Param.Common.eDayEffect effectType) {
            if (this.get_day_effect == null) {
                // 1.0 is the neutral rate returned when no effects exist or the type is absent.
                return 1.0f;
            }
            foreach (Param.Day.DayEffect effect in this.get_day_effect) {
                if (effect.effect == (int)effectType) {
                    float result = effect.rate;
                    //色々な所に被らないように変換する
                    switch (effectType) {
                        case Param.Common.eDayEffect.Powerup:
                        case Param.Common.eDayEffect.Combine:
                            // For Powerup and Combine the stored rate is turned into a multiplier
                            // of (100 - rate) * 0.01; for example a rate of 20 gives 0.8. Every
                            // other type returns the raw rate.
                            result = 100.0f - result;
                            result *= 0.01f;
                            break;
                    }
                    return result;
                }
            }
            return 1.0f;
        }
    }

    /// 日付由来の効果効能ペアリング
    [System.Serializable]
    public class DayEffect : JsonParamBase{
        public int effect; //エフェクト
        public float rate; //加算率
    }
}
