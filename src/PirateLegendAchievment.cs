/*
 * On Start, compares the current time with the stored lastDate and either adds one, checks and
 * stores the current time, or fails. Failing assigns 0 to currentValue and stores the current time.
 */
using System;
using UnityEngine;

public class PirateLegendAchievment : Achievment
{

    private DateTime lastDate
    {
        get { return parent.fields["lastDate"].dateTime; }
        set { parent.fields["lastDate"].dateTime = value;} 
    }

    private void Start()
    {
        DateTime d1, d2;
        d1 = DateTime.Now;
        d2 = lastDate;

        // Fails when the year or month differ or the weekday is the same. For example, lastDate on
        // a Tuesday and now on a Wednesday of the same month goes on to the hour comparison.
        if(d2.Year != d1.Year || d2.Month != d1.Month ||  d2.DayOfWeek == d1.DayOfWeek)
        {
            Fail();
            return;
        }

        int delta = d2.Hour - d1.Hour;
        if(delta == 0)
        {
            if(d2.Minute - d1.Minute >= 0)
            {
                AddProgressAndCheck(1);
                lastDate = d1;
            }
            else
            {
                Fail();
                return;
            }
        }
        else if(delta > 0)
        {
            AddProgressAndCheck(1);
            lastDate = d1;
        }
        else if(delta < 0)
        {
            Fail();
        }

    }

    private void Fail()
    {
        parent.currentValue = 0;
        lastDate = DateTime.Now;
    }
}
