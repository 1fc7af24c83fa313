/*
 * Shows, on an even chance at start, a promotion card for one of the configured apps the player
 * has not already opened. Items whose IDs appear in a comma-separated PlayerPrefs list are
 * filtered out. A saved index rotates through the remaining items on each start. Clicking the card
 * opens the App Store page, records the ID and destroys the card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyCrossShare : MonoBehaviour
{
    public static readonly string PREF_ALREADY_CLICK_IDS = "cross_share_already_click";
    public static readonly string PREF_LAST_CLICK_INDEX = "cross_share_last_index";

    [SerializeField] public CrossShareItem[] shareItems;

    [Space(20)]
    [SerializeField] public Button shareBtn;
    [SerializeField] public Image screenshotImg;
    [SerializeField] private Text shareNameText;

    private List<CrossShareItem> mList;
    private CrossShareItem currentShareItem;
    private int currentIndex;
    // Use this for initialization
    void Start()
    {
 
        // Integer Random.Range excludes the upper bound, so this yields 0 or 1.
        if (Random.Range(0, 2) == 0)
        {
            InitShareItems();
            shareBtn.onClick.AddListener(() =>
            {
                ClickShare();
            });
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void InitShareItems()
    {
        // Works on a copy so that removals leave the inspector array untouched.
        mList = new List<CrossShareItem>();

        for (int i = 0; i < shareItems.Length; i++)
        {
            mList.Add(shareItems[i]);
        }

        var ids = GetAlreadyClickAppIDs();

        for (int i = 0; i < ids.Length; i++)
        {
            // Walking backward keeps indices valid while removing, and every item with a matching
            // ID goes.
            for (int j = mList.Count - 1; j >= 0; j--)
            {
                if (ids[i] == mList[j].appID)
                {
                    mList.RemoveAt(j);
                }
            }
        }


        if (mList.Count > 0)
        {
            // The saved index may exceed a list that has since shrunk, so out-of-range values
            // reset to 0.
            int lastClickIndex = PlayerPrefs.GetInt(PREF_LAST_CLICK_INDEX, 0);
            if (lastClickIndex < 0 || lastClickIndex >= mList.Count)
            {
                lastClickIndex = 0;
            }
            currentIndex = lastClickIndex;
            currentShareItem = mList[lastClickIndex];
            ShowShareItemView();

            // Saves the next index, wrapping around: with 3 items, showing index 2 saves 0.
            lastClickIndex++;

            if (lastClickIndex >= mList.Count)
            {
                lastClickIndex = 0;
            }

            PlayerPrefs.SetInt(PREF_LAST_CLICK_INDEX, lastClickIndex);
        }
        else
        {
            // Nothing is left to promote, so the card removes itself.
            Destroy(gameObject);
        }
    }

    public string[] GetAlreadyClickAppIDs()
    {
        var ids = PlayerPrefs.GetString(PREF_ALREADY_CLICK_IDS, string.Empty);
        // Stored lists begin with a comma, so the split's first entry is empty and matches only an
        // item with an empty appID.
        string[] idArr = ids.Split(',');
        return idArr;
    }

    public void ClickShare()
    {
 
        // The clicked item is filtered out on the next start, so whichever item slides into this
        // slot is shown then.
        PlayerPrefs.SetInt(PREF_LAST_CLICK_INDEX, currentIndex);

        string appid = mList[currentIndex].appID;

        string ids = PlayerPrefs.GetString(PREF_ALREADY_CLICK_IDS, string.Empty);
        // Each ID is appended after a comma, with no check for repeats.
        ids = ids + "," + appid;

        PlayerPrefs.SetString(PREF_ALREADY_CLICK_IDS, ids);
        // appID becomes the id in the store link.
        string url = string.Format("https://itunes.apple.com/app/id{0}", appid);

        Application.OpenURL(url);

        GameObject.Destroy(gameObject);

    }

    public void ShowShareItemView()
    {
        // Reads currentIndex, so it must run after InitShareItems sets it.
        shareNameText.text = mList[currentIndex].name;
        screenshotImg.sprite = mList[currentIndex].screenshot;
    }

    [System.Serializable]
    public class CrossShareItem
    {
        /// <summary>
        /// An inspector-configured entry; appID both marks it as clicked and builds its store link.
        /// </summary>
        public string name;
        public string url;
        public string appID;
        public Sprite screenshot;
    }
}
