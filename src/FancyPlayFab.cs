/*
 * Submits a score and reads leaderboards through the PlayFab client API as chains of callbacks.
 * SubmitScore logs in, which leads to SetName, which leads to SendScore. UpdateLeaderboards
 * fetches the top list, which leads to GetLeaderboardAround, which leads to GetFriendsLeaderboard.
 * Each step starts the next one only from its success callback. Any failure goes through
 * ErrorCallback, which offers a retry using the arguments cached by the last SubmitScore. Results
 * are kept in static lists that the caller reads after success runs.
 */
using IxviRen;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static ModalDialogue;

public static class FancyPlayFab
{
    /// <summary>
    /// Filled from GetLeaderboard with at most ten entries.
    /// </summary>
    public static List<PlayerLeaderboardEntry> TopList = new List<PlayerLeaderboardEntry>();
    /// <summary>
    /// Filled from GetLeaderboardAroundPlayer, which asks for one entry.
    /// </summary>
    public static List<PlayerLeaderboardEntry> LocalList = new List<PlayerLeaderboardEntry>();
    public static List<PlayerLeaderboardEntry> FriendsList = new List<PlayerLeaderboardEntry>();

    /// <summary>
    /// When true, each successful response is written to the log as JSON.
    /// </summary>
    static bool Logging = false;

    /// <summary>
    /// These values are kept from the last SubmitScore call so that the Retry button can restart
    /// the whole submission chain.
    /// </summary>
    static string CachedName = null;
    static int CachedScore = 0;
    static Action CachedSuccessFn = null;
    static Action CachedFailureFn = null;
    public static void SubmitScore(string name, int score, System.Action success, System.Action failure)
    {
        CachedName = name;
        CachedScore = score;
        CachedSuccessFn = success;
        CachedFailureFn = failure;

        if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
        {
            // A title id is set here only when none is configured, before the first API call needs
            // one.
            PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        }

        // The custom id joins the name with the device identifier, so each name on each device
        // gets its own account. CreateAccount makes that account on first use.
        PlayFabClientAPI.LoginWithCustomID(
            new LoginWithCustomIDRequest()
            {
                CustomId = name + SystemInfo.deviceUniqueIdentifier,
                CreateAccount = true,
            },
            v =>
            {
                if (Logging)
                {
                    Debug.Log(v.ToJson());
                }
                // The display name is set only after login succeeds, because the update call acts
                // for the player who is logged in.
                SetName(name, success, failure);
            },
            v => ErrorCallback(v, failure)
        );
    }

    public static void SetName(string name, System.Action success, System.Action failure)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(
            new UpdateUserTitleDisplayNameRequest()
            {
                DisplayName = name,
            },
            v =>
            {
                if (Logging)
                {
                    Debug.Log(v.ToJson());
                }
                // The score is sent only after the display name is set.
                SendScore(success, failure);
            },
            v => ErrorCallback(v, failure)
        );
    }

    static void SendScore(System.Action success, System.Action failure)
    {
        PlayFabClientAPI.UpdatePlayerStatistics(
        new UpdatePlayerStatisticsRequest()
        {
            Statistics = new List<StatisticUpdate>()
            {
                new StatisticUpdate()
                {
                    // The value uploaded comes from the stored LastScore setting. The score
                    // argument of SubmitScore is only cached for Retry.
                    StatisticName = "Score",
                    Value = FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.LastScore)
                }
            }
        },
        v =>
        {
            if (Logging)
            {
                Debug.Log(v.ToJson());
            }
            success();
        },
        v => ErrorCallback(v, failure)
        );
    }

    public static void UpdateLeaderboards(Action success, Action failure)
    {
        PlayFabClientAPI.GetLeaderboard(
            new GetLeaderboardRequest()
            {
                MaxResultsCount = 10,
                StatisticName = "Score",
            },
            v =>
            {
                if (Logging)
                {
                    Debug.Log(v.ToJson());
                }
                // The leaderboard around the player is requested only after the top list arrives,
                // and the top list is passed on so it can be stored.
                GetLeaderboardAround(v, success, failure);
            },
            v => ErrorCallback(v, failure)
        );
    }

    static void GetLeaderboardAround(GetLeaderboardResult obj, Action success, Action failure)
    {
        // The list is cleared before refilling, so repeated calls replace the entries instead of
        // adding to them.
        TopList.Clear();
        TopList.AddRange(obj.Leaderboard);

        PlayFabClientAPI.GetLeaderboardAroundPlayer(
            new GetLeaderboardAroundPlayerRequest()
            {
                StatisticName = "Score",
                MaxResultsCount = 1,
            },
            v =>
            {
                if (Logging)
                {
                    Debug.Log(v.ToJson());
                }
                GetFriendsLeaderboard(v, success, failure);
            },
            v => ErrorCallback(v, failure)
        );
    }

    static void GetFriendsLeaderboard(GetLeaderboardAroundPlayerResult obj, Action success, Action failure)
    {
        LocalList.Clear();
        LocalList.AddRange(obj.Leaderboard);
        // success runs only after both TopList and LocalList have been refilled.
        success();
    }

    static void ErrorCallback(PlayFabError obj, Action failure)
    {
        // Retry always reruns SubmitScore with the cached arguments, whichever call failed.
        // Continue Offline runs the failure callback of the step that failed.
        Singleton<ModalDialogue>.Instance.ShowChoice(obj.Error.ToString(),
            "Retry", () => SubmitScore(CachedName, CachedScore, CachedSuccessFn, CachedFailureFn),
            "Continue Offline", failure.Invoke, obj.GenerateErrorReport());
    }
}

/// <summary>
/// Plain serializable holder for a rank, a name and a score.
/// </summary>
[Serializable]
public class LeaderboardEntry
{
    public int Rank;
    public string Name;
    public int Score;
}
