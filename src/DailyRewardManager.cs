using System;
using System.Globalization;
using UnityEngine;

/*
 * DailyRewardManager
 * 
 * Methods:
 * 
 *  bool IsDailyRewardAvailable()       Check if the daily reward available by the day/time
 *  string DailyRewardTimeSpanLeft()    Calculate the remaining time left before the daily reward available
 *  void ConsumeDailyReward()           Call when daily reward is reward to the player
 *  int CurrentDaysInARow()             Calculate the current consecutive days count
 *  int GetDailyRewardValue(int)        Get the calculated value base on the days in a row
 *  
 *  
 * Privates
 *  
 *  DateTime LastReceivedDailyRewardDate()      Last Daily Reward date and populate the PlayerPrefs if it's not existing
 *  
 * 
 *      
 */

public class DailyRewardManager : MonoBehaviour
{
    public int[] daysInARowRewards;
    public int defaultReward = 100;

    public bool IsDailyRewardAvailable()
    {
        DateTime currentDate = UnbiasedTime.Instance.Now();
        DateTime lastDailyRewardDate = this.LastReceivedDailyRewardDate();

        Debug.Log("Last Daily Reward Day: " + lastDailyRewardDate);
        Debug.Log("Currrent Daily Reward Day: " + currentDate);

        TimeSpan diff = currentDate.Subtract(lastDailyRewardDate);

        int oneDayInSeconds = 86400;
        if (Math.Abs(diff.TotalSeconds) >= oneDayInSeconds)
        {
            Debug.Log("New Daily Reward Available!");
            return true;
        }
        else
        {
            Debug.Log("Daily Reward Not Available!");
        }

        return false;
    }

    #region GET REMAINING TIMESPAN UNTIL DAILY REWARD AVAILABLE
    public string DailyRewardTimeSpanLeft()
    {
        string timeLeft = string.Empty;

        if (!this.IsDailyRewardAvailable())
        {
            int remainingTimeInMins = 24 * 60;

            DateTime lastDailyRewardDate = this.LastReceivedDailyRewardDate();
            DateTime currentDate = UnbiasedTime.Instance.Now();

            DateTime target = lastDailyRewardDate.AddMinutes(remainingTimeInMins);

            TimeSpan diff = target.Subtract(currentDate);

            if (diff.Hours > 0)
            {
                timeLeft = string.Format("{0}h:{1}m", diff.Hours, diff.Minutes);
            }
            else
            {
                timeLeft = string.Format("{0}m", diff.Minutes);
            }
        }

        return timeLeft;
    }
    #endregion

    #region CONSUME DAILY REWARD ON CONDITIONS MET
    public void ConsumeDailyReward()
    {
        if (this.IsDailyRewardAvailable())
        {
            DateTime currentDate = UnbiasedTime.Instance.Now();

            //days in a row count
            int count = this.CurrentDaysInARow();
            PlayerPrefs.SetInt(Constants.PrefKeyLastDailyRewardDaysInARow, count);

            //daily reward date
            PlayerPrefs.SetString(Constants.PrefKeyLastReceivedDailyRewardDate, Convert.ToString(currentDate, CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region Consecutive Days Counter
    public int CurrentDaysInARow()
    {
        //last cached consecutive days count
        int count =
             PlayerPrefs.GetInt(Constants.PrefKeyLastDailyRewardDaysInARow, 1);

        DateTime lastDailyRewardDate = this.LastReceivedDailyRewardDate();
        DateTime currentDate = UnbiasedTime.Instance.Now();

        TimeSpan diff = currentDate.Subtract(lastDailyRewardDate);

        int oneDayInSeconds = 86400;
        int twoDaysInSeconds = oneDayInSeconds * 2;

        //is Consecutive day ??
        if (diff.TotalSeconds >= oneDayInSeconds && diff.TotalSeconds <= twoDaysInSeconds)
        {
            count += 1;
        }
        else
        {
            count = 2;
        }

        return count;
    }

    public int GetDailyRewardValue(int daysInARow)
    {
        int index = daysInARow - 2;
        int reward = defaultReward;

        if (index < 0)
        {
            reward = 0;
        }
        else if (index >= 0 && index < daysInARowRewards.Length)
        {
            reward = daysInARowRewards[index];
        }
        else  //Bonus for exceeding the listed days
        {
            if (daysInARow % 6 == 0)
            {
                reward = -1;
            }
        }

        return reward;
    }
    #endregion

    private DateTime LastReceivedDailyRewardDate()
    {
        //current date or last daily consume
        DateTime date;

        if (PlayerPrefs.HasKey(Constants.PrefKeyLastReceivedDailyRewardDate))
        {
            date = Convert.ToDateTime(PlayerPrefs.GetString(Constants.PrefKeyLastReceivedDailyRewardDate), CultureInfo.InvariantCulture);
        }
        else
        {
            date = UnbiasedTime.Instance.Now();
            PlayerPrefs.SetString(Constants.PrefKeyLastReceivedDailyRewardDate, Convert.ToString(date, CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        return date;
    }
}
