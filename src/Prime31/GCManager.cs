/*
 * Starts Google Play Games Services sign-in when Start runs, then lets callers open the score
 * leaderboard or submit a score, and both calls must use the same leaderboard id.
 */
namespace Prime31
{
	public class GCEventListener : UnityEngine.MonoBehaviour
	{
	}
	
    public class GCManager : Singleton<GCManager>
    {
        protected GCManager()
		{
				// guarantee this will be always a singleton only - can't use the constructor!
		}

		/// <summary>
		/// Unity calls Start once, before the first frame update, so sign-in begins when the
		/// manager first becomes active.
		/// </summary>
		private void Start()
		{
			PlayGameServices.authenticate();
			UnityEngine.Debug.Log("Android: Start authenticating Game Service");
		}

		private void OnDisable()
		{
        }

		// call to show the leaderboard screen
        public void ShowLeaderBoard()
        {
            //Google lib
            PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID");
        }
		
		// Report socre to GC leaderboard
		public void ReportScore(long newScore)
		{
			// Google lib
			PlayGameServices.submitScore("YOUR_LEADERBOARD_ID", newScore, string.Empty);
		}
		
    }
}
