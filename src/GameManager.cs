/*
 * Runs one round of the game. Start builds four off-screen walls around the camera view and a grid
 * of spawn points, and StartGame activates the players and the first wave. Update keeps the round
 * stopwatch, cursor and physics in step with the static pause registry, and deactivates players
 * with no HP. EndGame stores the scores and plays a slow-motion ending before pushing the end
 * screens. SetWave animates the wave banner, and Screenshot writes four captures of the current
 * frame.
 */
using DG.Tweening;
using IxviRen;
using IxviRen.UI;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Filled in Start with the four border walls.
    /// </summary>
    public List<GameObject> Walls { get; private set; } = new List<GameObject>();

    public int SpawnGridSize = 4;
    /// <summary>
    /// Holds SpawnGridSize squared points inside the screen, also built in Start.
    /// </summary>
    public List<Vector3> ValidSpawnPositions { get; private set; } = new List<Vector3>();

    public List<TwinstickPlayer> Players = new List<TwinstickPlayer>();
    /// <summary>
    /// Pausing works as a registry: the game stays paused while any pauser is still listed.
    /// </summary>
    public static bool IsPaused => Pausers.Count > 0;
    static List<object> Pausers = new List<object>();

    public int WaveNumber { get; private set; } = 1;

    public WeaponBase DefaultWeapon;
    public GameObject BorderPrefab;
    public TMP_Text WaveLabel;
    public TransitionImageEffect Fader;

    System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

    private void Start()
    {
        Fader.FadeFromBlack();
        SceneManager.SetActiveScene(gameObject.scene);

        Players.ForEach(player => player.gameObject.SetActive(false));

        WaveLabel.gameObject.SetActive(false);

        Players.ForEach(player => player.SetWeapon(DefaultWeapon));

        // Set up the border
        BorderPrefab.SetActive(false);

        // Screen corners are projected at the camera's distance from the z=0 plane, so the walls
        // and spawn points line up with the visible edges on that plane.
        Vector3 screenBL = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, Mathf.Abs(Camera.main.transform.position.z)));
        Vector3 screenTR = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Mathf.Abs(Camera.main.transform.position.z)));
        float height = screenTR.y - screenBL.y;
        float width = screenTR.x - screenBL.x;

        Vector3 center = screenBL + (screenTR - screenBL) / 2f;

        Vector3 leftEdge = new Vector3(screenBL.x, center.y);
        GameObject leftBorder = Instantiate(BorderPrefab, transform);
        // Each wall is 20 units thick and centred 10 units past its edge, so its inner face lies
        // exactly on the screen edge. For a left edge at x=-8, the centre is -18 and the wall
        // spans -28 to -8.
        leftBorder.transform.position = leftEdge + Vector3.left * 10f;
        leftBorder.transform.localScale = new Vector3(20f, height);
        leftBorder.SetActive(true);

        Vector3 rightEdge = new Vector3(screenTR.x, center.y);
        GameObject rightBorder = Instantiate(BorderPrefab, transform);
        rightBorder.transform.position = rightEdge + Vector3.right * 10f;
        rightBorder.transform.localScale = new Vector3(20f, height);
        rightBorder.SetActive(true);

        Vector3 topEdge = new Vector3(center.x, screenTR.y);
        GameObject topBorder = Instantiate(BorderPrefab, transform);
        topBorder.transform.position = topEdge + Vector3.up * 10f;
        topBorder.transform.localScale = new Vector3(width, 20f);
        topBorder.SetActive(true);

        Vector3 bottomEdge = new Vector3(center.x, screenBL.y);
        GameObject bottomBorder = Instantiate(BorderPrefab, transform);
        bottomBorder.transform.position = bottomEdge + Vector3.down * 10f;
        bottomBorder.transform.localScale = new Vector3(width, 20f);
        bottomBorder.SetActive(true);

        Walls.Add(leftBorder);
        Walls.Add(rightBorder);
        Walls.Add(topBorder);
        Walls.Add(bottomBorder);

        for (int x = 0; x < SpawnGridSize; x++)
        {
            for (int y = 0; y < SpawnGridSize; y++)
            {
                Vector3 offset = screenTR - screenBL;
                // Fractions run from 1/(n+1) to n/(n+1), so no point sits on an edge. With
                // SpawnGridSize 4, points fall at 20%, 40%, 60% and 80% of each axis, giving 16
                // points.
                offset.x *= (x + 1f) / (SpawnGridSize + 1f);
                offset.y *= (y + 1f) / (SpawnGridSize + 1f);

                ValidSpawnPositions.Add(screenBL + offset);
            }
        }
    }

    public void StartGame()
    {
        // The in-game track is restarted before it is played, so each round's music begins from
        // the start.
        Singleton<AudioPlayer>.Instance.RestartTrack(AudioPlayer.MusicTrack.InGame);
        Singleton<AudioPlayer>.Instance.PlayMusicTrack(AudioPlayer.MusicTrack.InGame);

        Singleton<MonsterManager>.Instance.SpawnWave();
        stopwatch.Start();
        // Players return to full HP here, because Update deactivates any player at 0 HP.
        Players.ForEach(player => { player.CurrentHP = player.MaxHP; player.gameObject.SetActive(true); });
    }

    public static void Pause(object pauser)
    {
        Pausers.Add(pauser);
    }

    public static void Unpause(object pauser)
    {
        // Remove drops only one occurrence, so a pauser added twice must unpause twice.
        Pausers.Remove(pauser);
    }

    public void EndGame()
    {
        Debug.Log("Round time: " + stopwatch.Elapsed);
        // Elapsed time counts only unpaused time, because Update stops the stopwatch during
        // pauses.
        Debug.Log("Points per minute: " + Singleton<MonsterManager>.Instance.Score / stopwatch.Elapsed.TotalMinutes);
        stopwatch.Reset();
        StartCoroutine(EndGameCoroutine());
    }

    IEnumerator EndGameCoroutine()
    {
        // The round score is added to the running total and also stored as LastScore, the value
        // that FancyPlayFab later uploads.
        int totalScore = FancyQualitySettings.GetVariable<int>(FancyQualitySettings.Setting.TotalScore);
        totalScore += Singleton<MonsterManager>.Instance.Score;
        FancyQualitySettings.SetVariable(FancyQualitySettings.Setting.TotalScore, totalScore);
        FancyQualitySettings.SetVariable(FancyQualitySettings.Setting.LastScore, Singleton<MonsterManager>.Instance.Score);

        Singleton<AudioPlayer>.Instance.PlayMusicTrack(AudioPlayer.MusicTrack.None);

        // Screen transitions stay locked during the ending animation and are unlocked just before
        // the end screens are pushed.
        Singleton<UIManager>.Instance.LockTransitions = true;

        // The camera must target a player before the next line deactivates all of them, because
        // First needs one player that is still active. The z target is half the camera's current
        // z, which moves the camera halfway toward the play plane.
        Camera.main.transform.DOMove(Players.First(player => player.gameObject.activeSelf).transform.position + new Vector3(0, 0, Camera.main.transform.position.z / 2f), 0.5f);

        Players.ForEach(player => player.gameObject.SetActive(false));
        Time.timeScale = 0.5f;
        DOTween.To(() => Time.timeScale, v => Time.timeScale = v, 0.1f, 0.5f).SetEase(Ease.OutQuad);
        // WaitForSeconds counts scaled time, so with time slowed to between 0.5 and 0.1 this wait
        // lasts well over half a real second.
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 1f;

        ClearableProjectile.ClearAll();

        Singleton<UIManager>.Instance.LockTransitions = false;
        Singleton<UIManager>.Instance.PushTransition(UIManager.Screen.Reload, UIManager.Screen.Leaderboard, UIManager.Screen.EndGame);
    }

    private void Update()
    {
        // The two checks keep the stopwatch running only while nothing is paused.
        if (IsPaused && stopwatch.IsRunning)
        {
            stopwatch.Stop();
        }
        if (!IsPaused && !stopwatch.IsRunning)
        {
            stopwatch.Start();
        }

        // The cursor is hidden only during unpaused play when the last input came from a keyboard.
        // It is confined to the window while unpaused.
        Cursor.visible = IsPaused || Singleton<UIManager>.Instance.Controls.LastDeviceClass != InputDeviceClass.Keyboard;
        Cursor.lockState = IsPaused ? CursorLockMode.None : CursorLockMode.Confined;
        // Physics stops while paused, so rigidbodies hold still under the pause menu.
        Physics2D.autoSimulation = !IsPaused;

        // A player at 0 HP is deactivated every frame; only StartGame activates players.
        Players.ForEach(player => player.gameObject.SetActive(player.gameObject.activeSelf && player.CurrentHP > 0));

        // The pause menu opens only when the game is not already paused.
        if (!IsPaused && Singleton<UIManager>.Instance.Controls.Menu.WasPressed)
        {
            Singleton<UIManager>.Instance.PushTransition(UIManager.Screen.InGameUI, UIManager.Screen.MenuMain);
        }
    }

    IEnumerator Screenshot()
    {
        // Time is frozen so that all four captures show the same game state.
        Time.timeScale = 0f;

        int i = 0;
        string filename = "screenshot_" + i + ".png";
        // The first index with no existing screenshot file is used, and that index names all four
        // files.
        while (System.IO.File.Exists(Application.dataPath + "/Screenshots/" + filename))
        {
            i++;
            filename = "screenshot_" + i + ".png";
        }
        string filenameLarge = "screenshot_" + i + "_large.png";
        string filenameNoUI = "screenshot_" + i + "_clean.png";
        string filenameNoUILarge = "screenshot_" + i + "_clean_large.png";

        ScreenCapture.CaptureScreenshot(Application.dataPath + "/Screenshots/" + filename);
        // Each capture is taken at the end of a frame, so the frame waits let it finish before the
        // next capture or the UI change.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // The factor 2 writes the image at twice the screen resolution.
        ScreenCapture.CaptureScreenshot(Application.dataPath + "/Screenshots/" + filenameLarge, 2);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // The UI is hidden so the last two captures show only the game.
        Singleton<UIManager>.Instance.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ScreenCapture.CaptureScreenshot(Application.dataPath + "/Screenshots/" + filenameNoUI);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ScreenCapture.CaptureScreenshot(Application.dataPath + "/Screenshots/" + filenameNoUILarge, 2);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Singleton<UIManager>.Instance.gameObject.SetActive(true);

        Time.timeScale = 1f;
    }

    public void SetWave(int waveNumber)
    {
        WaveNumber = waveNumber;

        ClearableProjectile.ClearAll();

        // Tweens still running on the label and its transform are killed first, so a new wave
        // restarts the banner animation instead of fighting the old one.
        DOTween.Kill(WaveLabel.transform);
        DOTween.Kill(WaveLabel);
        WaveLabel.gameObject.SetActive(true);
        WaveLabel.text = "Wave " + waveNumber;
        WaveLabel.transform.localScale = Vector3.one;
        // Over two seconds the label grows from scale 1 to 6 while its alpha fades from 1 to 0,
        // and then it is hidden.
        WaveLabel.transform.DOScale(6f, 2f).SetEase(Ease.OutQuad);
        WaveLabel.color = WaveLabel.color.SetAlpha(1);
        WaveLabel.DOFade(0f, 2.0f).SetEase(Ease.OutQuad).OnComplete(() => WaveLabel.gameObject.SetActive(false));
    }

    private void OnApplicationFocus(bool focus)
    {
        // Losing window focus during unpaused play opens the pause menu.
        if (!IsPaused && !focus)
        {
            Singleton<UIManager>.Instance.PushTransition(UIManager.Screen.InGameUI, UIManager.Screen.MenuMain);
        }
    }
}
