using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GiftManager : MonoBehaviour
{
	// Delay in minutes between free gift spans
	public int[] freeGiftSpans;
	// Free gift value for each time span
	public int[] freeGiftValues;
	// Random gift value if no free gift value was specified
	public int minGiftValue = 50;
	public int maxGiftValue = 100;

	// Check if a new free gift value is available
	public bool IsFreeGiftAvailable()
	{
		// Grab the last free gift added date (we use UnbiasedTime instance
		// to make sure that the user can't cheat the free gift delay time
		// by changing his/her device time)
		DateTime lastReceivedFreeGiftDate = LastReceivedFreeGiftDate();
		DateTime now = UnbiasedTime.Instance.Now();
		// How many seconds since last received free gift value
		double deltaTimeSinceLastReceivedFreeGift = now.Subtract(lastReceivedFreeGiftDate).TotalSeconds;
		// Get next free gift delay time for next free gift
		int minutesRequiredForNextFreeGift = MinutesRequiredForNextFreeGift();
		// Convert the delay time into seconds
		int secondsRequiredForNextFreeGift = minutesRequiredForNextFreeGift * 60;
		// Return true if the delay time has elapsed. Else return false.
		if (deltaTimeSinceLastReceivedFreeGift >= secondsRequiredForNextFreeGift)
		{
			Debug.Log("New Free Gift Available!");
			return true;
		}
		Debug.Log("New Free Gift Not Available!");
		return false;

	}

	// Time span left for next free gift
	public string FreeGiftTimeSpanLeft()
	{
		string timeString = string.Empty;
		if (false == IsFreeGiftAvailable())
		{
			// Get current date
			DateTime now = UnbiasedTime.Instance.Now();
			// Get last free gift date
			DateTime lastReceivedFreeGiftDate = LastReceivedFreeGiftDate();
			// Get the next free gift date (last free gift date + gap time required
			// for next free gift)
			DateTime nextFreeGiftDate = lastReceivedFreeGiftDate.AddMinutes(MinutesRequiredForNextFreeGift());
			// Difference between next free gift date and current date (time span left)
			TimeSpan timeSpanLeft = nextFreeGiftDate.Subtract(now);
			// Build the string from time span object
			if (timeSpanLeft.Hours > 0)
				timeString = string.Format("{0}h {1}m", timeSpanLeft.Hours, timeSpanLeft.Minutes);
			else
				timeString = string.Format("{0}m", timeSpanLeft.Minutes);
		}
		return timeString;
	}
	
	public void RequestFreeGift()
	{
		// Check if a free gift is available for the player
		if (IsFreeGiftAvailable())
		{
			int lastFreeGiftSpanIndex = PlayerPrefs.GetInt(Constants.PrefKeyLastFreeGiftSpanIndex, 0);
			int giftValue = GetGiftValue(lastFreeGiftSpanIndex);
			
			EventManager.TriggerEvent("RequestFreeGift", giftValue);
		}
	}

	// Call this when a free gift is consumed
	public void ConsumeFreeGift()
	{
		if (IsFreeGiftAvailable())
		{
			int lastFreeGiftSpanIndex = PlayerPrefs.GetInt(Constants.PrefKeyLastFreeGiftSpanIndex, 0);
			PlayerPrefs.SetInt(Constants.PrefKeyLastFreeGiftSpanIndex, lastFreeGiftSpanIndex + 1);

			// Grab current date from UnbiasedTime instance
			DateTime now = UnbiasedTime.Instance.Now();
			// Set last received free gift date to player prefs (so that we can
			// keep track on next free gift)
			PlayerPrefs.SetString(Constants.PrefKeyLastReceivedFreeGiftDate, Convert.ToString(now, CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}
	}

	// Get gift coins based on the given span index
	int GetGiftValue(int spanIndex)
	{
		int giftValue = 0;
		if (spanIndex < freeGiftValues.Length)
			giftValue = freeGiftValues[spanIndex];
		else
		{
			// If spanIndex is not smaller than the length of freeGiftValues, that mean the spanIndex is out of bound,
			// then we use some random value instead.
			giftValue = UnityEngine.Random.Range(minGiftValue, maxGiftValue);
			// Round the gift value to the nearest 5
			giftValue = Mathf.RoundToInt(giftValue / 5f) * 5;
		}

		return giftValue;
	}

	// Return the number of minutes required to get a free gift
	int MinutesRequiredForNextFreeGift()
	{
		int minutesRequiredForNextFreeGift = -1;
		int lastFreeGiftSpanIndex = PlayerPrefs.GetInt(Constants.PrefKeyLastFreeGiftSpanIndex, 0);
		if (lastFreeGiftSpanIndex < freeGiftSpans.Length)
			minutesRequiredForNextFreeGift = freeGiftSpans[lastFreeGiftSpanIndex];
		else
		{
			// If free gift is beyond the maximum free gift span, then we use some default value
			// in this case 6 hours (360 mins)
			minutesRequiredForNextFreeGift = 360;
		}
		return minutesRequiredForNextFreeGift;
	}

	// Get last received free gift date
	DateTime LastReceivedFreeGiftDate()
	{
		// Try to receive last received free gift date
		if (false == PlayerPrefs.HasKey (Constants.PrefKeyLastReceivedFreeGiftDate)) {
			// Grab current date from UnbiasedTime instance
			DateTime now = UnbiasedTime.Instance.Now ();
			// In case there is no last received free gift date, we store current date as
			// last received free gift date
			PlayerPrefs.SetString (Constants.PrefKeyLastReceivedFreeGiftDate, Convert.ToString (now, CultureInfo.InvariantCulture));
			PlayerPrefs.Save ();
			// Return the current date
			return now;
		} else {
			// Return the last received free gift date
			return Convert.ToDateTime(PlayerPrefs.GetString (Constants.PrefKeyLastReceivedFreeGiftDate), CultureInfo.InvariantCulture);
		}
	}
}
