/*
 * Leaderboard periods stored in one byte, running from daily through season to all time.
 */
using System;

[Serializable]
public enum LeaderboardType : byte
{
    Daily, Weakly, Seasonly, AllTime
}
