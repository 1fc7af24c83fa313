/*
 * On start, if the first rank level entry is at least 1, shows the obstacles object with even
 * odds; otherwise it always hides it.
 */
using UnityEngine;

public class OtherCreator : MonoBehaviour {

    [SerializeField] GameObject obstacles = null;

    void Start() {
        int[] rankLevel = Constants.GetRankLevel();
        int blastLevel = rankLevel[0];
        if (blastLevel >= 1) {
            if (Random.Range(0, 2) == 0) {
                obstacles.SetActive(true);
            }
            else {
                obstacles.SetActive(false);
            }
        }
        else {
            obstacles.SetActive(false);
        }
    }

}
