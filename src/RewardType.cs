/*
 * Reward kinds stored in one byte: the first three places on the daily, weekly and seasonal
 * leaderboards, and three daily quests.
 */
using System;

[Serializable]
public enum RewardType : byte
{
    Leaderboard_Daily_1,
    Leaderboard_Daily_2,
    Leaderboard_Daily_3,

    Leaderboard_Weekly_1,
    Leaderboard_Weekly_2,
    Leaderboard_Weekly_3,

    Leaderboard_Seasonly_1,
    Leaderboard_Seasonly_2,
    Leaderboard_Seasonly_3,

    DailyQuest_1,
    DailyQuest_2,
    DailyQuest_3,
}
