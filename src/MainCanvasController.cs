using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main canvas: the counts, the win and fail views and the login reward popup.
/// </summary>
public class MainCanvasController : MonoBehaviour
{
    [SerializeField] Text enemiesCountText = null;
    [SerializeField] Text killCountText = null;
    [SerializeField] Text coinCountText = null;
    [SerializeField] GameObject winView = null;
    [SerializeField] Text winKillText = null;
    [SerializeField] GameObject failView = null;
    [SerializeField] Text failKillText = null;
    [SerializeField] Text failRankText = null;
    [SerializeField] GameObject loginRewardPopup = null;

    IEnumerator Start()
    {
        if (LoginRewardScript.IsNewDay())
        {
            loginRewardPopup.SetActive(true);
        }
        // Waits a frame so that the login reward is in the total shown.
        yield return null;
        coinCountText.text = PlayerPrefs.GetInt(LoginRewardScript.PREF_ALL_MONEY_COUNT, 0).ToString();
    }

    public void ShowPlayEnemiesCount(int count)
    {
        enemiesCountText.text = count.ToString();
    }

    public void ShowPlayKillCount(int count)
    {
        killCountText.text = count.ToString();
    }

    /// <summary>
    /// Adds one coin to the stored total that the login reward also pays into.
    /// </summary>
    public void ShowCoinCount()
    {
        int allMoney = PlayerPrefs.GetInt(LoginRewardScript.PREF_ALL_MONEY_COUNT, 0) + 1;
        PlayerPrefs.SetInt(LoginRewardScript.PREF_ALL_MONEY_COUNT, allMoney);
        coinCountText.text = allMoney.ToString();
    }

    public void ShowWinView(int killCount)
    {
        MyGameManager.isGamePlaying = false;
        PlayerPrefs.SetInt(Constants.PREF_RANK_LEVEL, Constants.GetRankLevel()[0] + 1);
        winKillText.text = killCount.ToString();
        winView.SetActive(true);
    }

    public void ShowFailCanvas(int killCount, int rank)
    {
        MyGameManager.isGamePlaying = false;
        failKillText.text = killCount.ToString();
        failRankText.text = rank.ToString();
        failView.SetActive(true);
    }
}
