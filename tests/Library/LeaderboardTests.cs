/*
 * Exercises FancyPlayFab score submission and leaderboard fetching against the PlayFab client API
 * seen by the headless host. Success and failure callbacks are counted in ok and bad, and error
 * dialogues are read through Scene.Dialogue. Submit stores the score as FancyQualitySettings'
 * LastScore and passes 0 to SubmitScore. Press taps a key for one frame each way, so dialogue
 * buttons see a complete press.
 */
using System.Linq;
using Headless;
using InControl;
using PlayFab.ClientModels;
using TMPro;
using Xunit;

public class LeaderboardTests : SceneTest
{
    int ok, bad;

    void Submit(string name, int score)
    {
        FancyQualitySettings.SetVariable(FancyQualitySettings.Setting.LastScore, score);
        FancyPlayFab.SubmitScore(name, 0, () => ok++, () => bad++);
    }

    static void Press(Key key)
    {
        SimInput.Press(key);
        Host.Step();
        SimInput.Release(key);
        Host.Step();
    }

    [Fact]
    public void SubmitScoreSendsLastScoreUnderDisplayName()
    {
        Submit("Alice", 1234);
        Assert.Equal((1, 0), (ok, bad));
        // The single board entry carries the display name and the LastScore value, not the 0
        // passed to SubmitScore.
        PlayFab.PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = "Score", MaxResultsCount = 10 },
            r => Assert.Equal(("Alice", 1234), (r.Leaderboard.Single().DisplayName, r.Leaderboard.Single().StatValue)), e => Assert.Fail(e.GenerateErrorReport()));
    }

    [Fact]
    public void UpdateLeaderboardsFillsTopTenAndOwnEntry()
    {
        for (int i = 0; i < 11; i++) Submit("Player" + i, 100 * (i + 1));
        Submit("Zed", 5);
        FancyPlayFab.UpdateLeaderboards(() => ok++, () => bad++);
        // Twelve submits and one update give 13 successes.
        Assert.Equal((13, 0), (ok, bad));
        // TopList holds the best ten, 1100 down to 200. LocalList holds only Zed, whose 5 is
        // twelfth of twelve and gives position 11, so positions count from 0.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => 1100 - 100 * i), FancyPlayFab.TopList.Select(e => e.StatValue));
        Assert.Equal("Player10", FancyPlayFab.TopList[0].DisplayName);
        var own = Assert.Single(FancyPlayFab.LocalList);
        Assert.Equal(("Zed", 11, 5), (own.DisplayName, own.Position, own.StatValue));
    }

    [Fact]
    public void RefusedNameShowsChoiceAndContinueOfflineCallsFailure()
    {
        // The name Al is refused. After 0.4 s the dialogue shows InvalidParams with Retry and
        // Continue Offline, and Escape picks the latter, calling only the failure callback.
        Submit("Al", 5);
        Host.Run(0.4f);
        var d = Scene.Dialogue;
        Assert.True(d.IsShowing);
        Assert.Equal(("InvalidParams", "Retry", "Continue Offline"), (d.HeaderText.text, d.ConfirmText.text, d.CancelText.text));
        Assert.StartsWith("InvalidParams: Display name", d.ContentsParent.GetComponentInChildren<TMP_Text>().text);
        Press(Key.Escape);
        Assert.Equal((0, 1), (ok, bad));
    }

    [Fact]
    public void UpdateBeforeLoginKeepsTopListOfflineCallsItsFailureRetrySubmitsCached()
    {
        Submit("Alice", 700);
        FancyPlayFab.UpdateLeaderboards(() => { }, () => bad++);
        var d = ArenaScene.Build().Dialogue;
        int offline = 0;
        FancyPlayFab.UpdateLeaderboards(() => { }, () => offline++);
        Host.Run(0.4f);
        // After ArenaScene.Build the update fails as NotAuthenticated, yet TopList keeps Alice
        // from the earlier update.
        Assert.Equal("NotAuthenticated", d.HeaderText.text);
        Assert.Equal("Alice", Assert.Single(FancyPlayFab.TopList).DisplayName);
        // Escape continues offline and calls only this update's failure callback.
        Press(Key.Escape);
        Assert.Equal((1, 0), (offline, bad));

        FancyPlayFab.UpdateLeaderboards(() => { }, () => offline++);
        Host.Run(0.8f);
        Assert.True(d.IsShowing);
        Press(Key.Return);
        // Return retries, and the cached score is submitted again. ok counts the first submit plus
        // the retry, and the final update succeeds with Alice's 700.
        Assert.Equal((2, 1, 0), (ok, offline, bad));
        FancyPlayFab.UpdateLeaderboards(() => { }, () => bad++);
        Assert.Equal(700, Assert.Single(FancyPlayFab.TopList).StatValue);
    }
}
