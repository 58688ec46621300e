// Stand-in for the PlayFab client SDK and its server: a plain in-memory server for the headless build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        NameNotAvailable = 1009,
        NotAuthenticated = 1074,
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        /// <summary>A readable report: the error code and its message.</summary>
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    /// <summary>
    /// Answers every call at once from an in-memory title: accounts keyed by CustomId, their display
    /// names and statistics, and the one logged-in account.
    /// </summary>
    public static class PlayFabClientAPI
    {
        class Account
        {
            public string PlayFabId;
            public string DisplayName;
            // Statistic name -> (value, order it was set in: earlier wins a tie).
            public Dictionary<string, (int Value, long Order)> Stats = new Dictionary<string, (int, long)>();
        }

        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static Account current;
        static long order;

        /// <summary>Forgets every account, statistic and the login.</summary>
        internal static void Reset()
        {
            accounts.Clear();
            current = null;
            order = 0;
        }

        static bool Fail(Action<PlayFabError> error, PlayFabErrorCode code, string message)
        {
            error(new PlayFabError { Error = code, ErrorMessage = message });
            return false;
        }

        static bool Authenticated(Action<PlayFabError> error) =>
            current != null || Fail(error, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");

        /// <summary>
        /// Every method here runs synchronously, so the result or error callback fires before the
        /// call returns; the real SDK calls back later, once the server replies. CreateAccount is
        /// ignored, and an unknown CustomId always gets a new account, while the real service
        /// reports that no account exists unless CreateAccount is true.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!accounts.TryGetValue(request.CustomId, out Account account))
            {
                account = new Account { PlayFabId = (0x1000 + accounts.Count).ToString("X8") };
                accounts[request.CustomId] = account;
            }
            current = account;
            resultCallback(new LoginResult { PlayFabId = account.PlayFabId });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!Authenticated(errorCallback))
                return;
            string name = request.DisplayName;
            if (name == null || name.Length < 3 || name.Length > 25)
            {
                Fail(errorCallback, PlayFabErrorCode.InvalidParams, "Display name must be between 3 and 25 characters");
                return;
            }
            if (accounts.Values.Any(a => a != current && a.DisplayName == name))
            {
                Fail(errorCallback, PlayFabErrorCode.NameNotAvailable, "Name not available");
                return;
            }
            current.DisplayName = name;
            resultCallback(new UpdateUserTitleDisplayNameResult { DisplayName = name });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!Authenticated(errorCallback))
                return;
            foreach (StatisticUpdate s in request.Statistics)
                current.Stats[s.StatisticName] = (s.Value, ++order);
            resultCallback(new UpdatePlayerStatisticsResult());
        }

        /// <summary>The full board for a statistic: highest first, ties by who set the value first.</summary>
        static List<PlayerLeaderboardEntry> Board(string statistic, Account extra = null)
        {
            var list = accounts.Values.Where(a => a.Stats.ContainsKey(statistic))
                .OrderByDescending(a => a.Stats[statistic].Value).ThenBy(a => a.Stats[statistic].Order)
                .Select(a => Entry(a, a.Stats[statistic].Value)).ToList();
            if (extra != null && !extra.Stats.ContainsKey(statistic))
                list.Add(Entry(extra, 0));
            for (int i = 0; i < list.Count; i++)
                list[i].Position = i;
            return list;
        }

        static PlayerLeaderboardEntry Entry(Account a, int value) =>
            new PlayerLeaderboardEntry { DisplayName = a.DisplayName, PlayFabId = a.PlayFabId, StatValue = value };

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!Authenticated(errorCallback))
                return;
            var board = Board(request.StatisticName).Take(request.MaxResultsCount.Value).ToList();
            resultCallback(new GetLeaderboardResult { Leaderboard = board });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!Authenticated(errorCallback))
                return;
            int count = request.MaxResultsCount.Value;
            var board = Board(request.StatisticName, current);
            int index = board.FindIndex(e => e.PlayFabId == current.PlayFabId);
            int start = Math.Max(0, Math.Min(index - (count - 1) / 2, board.Count - count));
            resultCallback(new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(count).ToList() });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class PlayFabResultCommon
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public string ToJson() => JsonSerializer.Serialize(this, GetType(), options);
    }

    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult : PlayFabResultCommon { public string PlayFabId; }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }
    public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string DisplayName; public string PlayFabId; public int Position; public int StatValue; }
}
