/*
 * Offers a static tuning flag that always reads false, and two timing calls that do nothing.
 */
using UnityEngine;

public class Tuning
{
    public Tuning(){}

    public static bool IsTuning
    {
        get
        {
            return false;
        }
    }

    public static void Tuning_TimeBegin()
    {

    }

    public static void Tuning_TimeEnd(string name)
    {

    }
}
