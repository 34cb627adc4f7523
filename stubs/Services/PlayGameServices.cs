/*
 * Stand-in for the Google Play Games leaderboard and sign-in plug-in (a sign-in service, not
 * rebuilt): each call prints what it was asked.
 */
using System;

namespace Prime31
{
    public static class PlayGameServices
    {
        public static void authenticate() { Console.WriteLine("Leaderboard service: sign-in"); }
        public static void showLeaderboard(string leaderboardId) { Console.WriteLine("Leaderboard service: show " + leaderboardId); }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            Console.WriteLine("Leaderboard service: submit " + score + " to " + leaderboardId);
        }
    }
}
