/*
 * Grants a daily login bonus when the reward panel starts. A day counter kept in PlayerPrefs
 * advances through a six-entry bonus table, and the matching amount is added to the saved money
 * total. The day marks are then recolored to show progress. Static helpers report whether a full
 * 24 hours have passed since the saved login timestamp.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginRewardScript : MonoBehaviour
{
    public static readonly string REF_LAST_LOGIN_TIME = "ref_last_login_time";
    public static readonly string REF_LAST_DAY_NUM = "ref_last_day_num";
    public static readonly string PREF_ALL_MONEY_COUNT = "pref_all_money_count";
    [SerializeField] private Button closeBtn;

    /// <summary>
    /// Day n of the cycle pays bonus[n-1], so the cycle is as long as this array.
    /// </summary>
    private int[] bonus = new int[] { 40, 60, 100, 150, 200, 400 };

    [SerializeField] private Image[] markImgs;

    [SerializeField] private Text lastDayText;

    // Use this for initialization
    void Start()
    {

        closeBtn.onClick.AddListener(() =>
        {
            // Closing destroys the parent object, taking the whole panel with it.
            Destroy(transform.parent.gameObject);
        });


        var currentDayNum = PlayerPrefs.GetInt(REF_LAST_DAY_NUM, 0);
        currentDayNum++;

        // Wraps back to day 1 after the last day: a saved 6 becomes 7, then 1, paying 40.
        if (currentDayNum > bonus.Length)
        {
            currentDayNum = 1;
        }

        // Only on the final day is the last-day label filled in, here with 400.
        if (currentDayNum == bonus.Length)
        {
            lastDayText.text = bonus[currentDayNum - 1].ToString();
        }

        PlayerPrefs.SetInt(REF_LAST_DAY_NUM, currentDayNum);

        var allMoney = PlayerPrefs.GetInt(PREF_ALL_MONEY_COUNT, 0);

        allMoney += bonus[currentDayNum - 1];

        PlayerPrefs.SetInt(PREF_ALL_MONEY_COUNT, allMoney);

        RefreshView(currentDayNum - 1);
    }

    public void RefreshView(int index)
    {
        // Earlier days turn white, the current day green, and later marks are hidden; index must
        // lie within markImgs.
        for (int i = 0; i < index; i++)
        {
            markImgs[i].color = Color.white;
        }
        markImgs[index].color = Color.green;

        for (int i = index + 1; i < markImgs.Length; i++)
        {
            markImgs[i].enabled = false;
        }
    }

    //是否是新的一天
    public static bool IsNewDay()
    {
        //上次登陆的时间戳
        string time = PlayerPrefs.GetString(REF_LAST_LOGIN_TIME, "0");
        long nLastTime = long.Parse(time);
        long nNowTime = (GetTimeStamp(true));

        // Timestamps are in seconds, so 86400 is one day. A missing key parses as 0, so the first
        // call returns true. The saved time moves forward only when this returns true.
        if (nNowTime - nLastTime >= 24 * 60 * 60)
        {
            //记录当天的时间戳
            PlayerPrefs.SetString(REF_LAST_LOGIN_TIME, nNowTime.ToString());
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// 获取时间戳
    /// </summary>
    public static long GetTimeStamp(bool isSeconds = false)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Returns whole seconds or milliseconds since the Unix epoch, rounded by Convert.ToInt64.
        if (isSeconds)
        {
            return Convert.ToInt64(ts.TotalSeconds);
        }

        return Convert.ToInt64(ts.TotalMilliseconds);
    }

}
