/*
 * Debug menu page for trying out the hit-and-blow guessing AI. The user sets a count of random
 * guesses, a three-digit answer and a string of excluded digits. Pressing Begin scores that many
 * random guesses against the answer and hands them to a HitAndBlow solver as its history. The
 * solver then guesses up to 100 times, and every guess is printed once one hits all three digits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DebugMenuAI : DebugMenuBase
{
    public string Name = "AI";

    /// <summary>項目タイプ</summary>
    enum eItem
    {
        Random,
        Number,
        InvalidNumber,
        Begin,
        MAX,
    }
    int randNum_;
    string number_ = "1234";
    string invalidNumber_ = string.Empty;
    List<BattleManager.BattleHitLog> logs_ = new List<BattleManager.BattleHitLog>();
    public static System.Random cRandom = new System.Random();

    IEnumerator Start()
    {
        // Registers eItem.MAX, which is four items, with the debug menu before drawing starts.
        yield return StartCoroutine(Setup((int)eItem.MAX, Name));
    }

    public override void OnDraw()
    {        
        DrawItem((int)eItem.Random, "Random:" + randNum_.ToString());
        DrawItem((int)eItem.Number, string.Empty, eItemType.StringBox);
        DrawItem((int)eItem.InvalidNumber, string.Empty, eItemType.StringBox);        
        DrawItem((int)eItem.Begin, "Begin", eItemType.Button);
    }

    public override void OnExecute()
    {
        // The random guess count steps by 1 within 0 to 999.
        randNum_ = (int)Vary((int)eItem.Random, randNum_, 1, 0, 999);
        number_ = VaryString((int)eItem.Number, number_);
        invalidNumber_ = VaryString((int)eItem.InvalidNumber, invalidNumber_);
                
        if (IsPressCenterButton((int)eItem.Begin))
        {
            logs_.Clear();
            // The answer must be exactly three characters, each parsed as one digit, so a
            // non-digit makes int.Parse throw. Repeated digits such as "112" are accepted, even
            // though random guesses never repeat a digit.
            if(number_.Length != 3)
            {
                Debug.LogWarning("Number Length Not 3");
                return;
            }

            int[] answer = new int[]{int.Parse(number_.Substring(0,1)),int.Parse(number_.Substring(1,1)),int.Parse(number_.Substring(2,1))}; 

            List<int> invalidList =createInvalidNumberList(invalidNumber_);
            thinkRand(ref logs_, randNum_, answer, invalidList);
           

            thinkAI01(logs_, answer, invalidList);
            
        }
    }

    List<int> createInvalidNumberList(string invalidNumber)
    {
        List<int> list = new List<int>();

        // Each character becomes one digit, so "05" gives [0, 5]. An empty string gives an empty
        // list, and repeated digits are kept.
        if (invalidNumber.Length == 0) return list;

        for (int i = 0; i < invalidNumber.Length; ++i)
        {
            int num = int.Parse(invalidNumber.Substring(i, 1));
            list.Add(num);
        }

        return list;
    }

    /// <summary>
    /// For each guessed digit, the first equal answer digit decides: the same index adds a hit, a
    /// different index adds a blow, and the break makes each guessed digit count once. Guess 123
    /// against answer 132 gives 1 hit and 2 blows. Counts add onto the ref values, so callers start
    /// them at 0, and a true result means all three digits hit.
    /// </summary>
    private bool calcHitAndBlow(int[] codes, int[] answers, ref int hit, ref int blow)
    {
        for (int i = 0; i < codes.Length; ++i)
        {
            for (int j = 0; j < answers.Length; ++j)
            {
                int ans = answers[j];
                int code = codes[i];

                if (code == ans)
                {
                    // 数はあっている
                    if (i == j)
                    {
                        // 場所もあっている
                        hit += 1;
                    }
                    else
                    {
                        blow += 1;
                    }
                    break;
                }
            }
        }

        return hit == 3;
    }

    int[] randomNumber(List<int> invalidNumberList)
    {
        int[] randCodes = new int[3];

        // The pool holds 0 to 9 minus the excluded digits, and each pick is removed, so the three
        // digits are distinct. At least three digits must stay available: with an empty pool,
        // Next(0) returns 0 and indexing the list throws.
        List<int> remainList = new List<int>();
        // 重複を防ぐため、一度入れる
        for (int i = 0; i < 10; ++i)
        {
            if (invalidNumberList.Contains(i))
            {
                continue;
            }
            remainList.Add(i);
        }

        for (int i = 0; i < 3; ++i)
        {
            int index = cRandom.Next(remainList.Count);
            randCodes[i] = remainList[index];
            remainList.Remove(randCodes[i]);
        }

        return randCodes;
    }

    void thinkRand(ref List<BattleManager.BattleHitLog> logs, int randNum, int[] answers, List<int> invalidNumberList)
    {
        for (int i = 0; i < randNum_; ++i)
        {
            int[] codes = randomNumber(invalidNumberList);

            // Each random guess is scored against the answer and stored as a hit log, giving the
            // solver a history to start from.
            BattleManager.BattleHitLog hitLog = createHitLog(codes, answers);

            logs.Add(hitLog);
        }
    }

    BattleManager.BattleHitLog createHitLog(int[] codes, int[] answer)
    {
        BattleManager.BattleHitLog hitLog = new BattleManager.BattleHitLog();

        for (int j = 0; j < codes.Length; ++j)
        {
            hitLog.numbers.Add(codes[j]);
        }
        int hit = 0;
        int blow = 0;

        calcHitAndBlow(codes, answer, ref hit, ref blow);

        hitLog.hit = hit;
        hitLog.blow = blow;

        return hitLog;
    }

    void thinkAI01(List<BattleManager.BattleHitLog> logs, int[] answers, List<int> invalidNumberList)
    {
        HitAndBlow ai = new HitAndBlow(10, 3);

        BattleThinkManager.InputData inputData = new BattleThinkManager.InputData();
        inputData.invalidNumberList = invalidNumberList;

        BattleCharacterBase.ActionRecode recode = new BattleCharacterBase.ActionRecode();
        inputData.attacker_action_recode = recode;
        inputData.attacker_action_recode.hit_logs = new List<BattleManager.BattleHitLog>();

        // The logs are copied into a new list, so the solver's own guesses are appended there and
        // logs_ keeps only the random ones.
        for (int i = 0; i < logs.Count; ++i)
        {
            inputData.attacker_action_recode.hit_logs.Add(logs[i]);
        }

        // Stops at 100 guesses; if none scores three hits, nothing is printed.
        for (int i = 0; i < 100; ++i)
        {
            int[] codes = ai.answer(inputData);

            int hit = 0;
            int blow = 0;

            bool bNext = calcHitAndBlow(codes, answers, ref hit, ref blow);

            // The guess is recorded before the check, so the printed history ends with the winning
            // guess.
            inputData.attacker_action_recode.hit_logs.Add(createHitLog(codes, answers));

            if (bNext)
            {
                for (int j = 0; j < inputData.attacker_action_recode.hit_logs.Count; ++j)
                {
                    int[] array = inputData.attacker_action_recode.hit_logs[j].numbers.ToArray();
                    // Guesses are printed numbered from 1 with their digits joined, such as "Log :
                    // 3 : 472".
                    Debug.Log("Log : " + (j + 1) + " : " + array[0] + String.Empty + array[1] + String.Empty + array[2]);
                }

                return;
            }
        }
    }
}
