/*
 * Breaks a crate when a collider tagged FistBall hits it or when Crash is called directly.
 * Breaking hides the crate, spawns each non-null death object at its position and rotation, and
 * with even odds drops a diamond.
 */
using UnityEngine;

public class MyCrateScript : MonoBehaviour {

    public GameObject[] DeathSpawnObjects;
    bool canCrash = true;
    public GameObject diamondGo = null;
    
    public void Crash() {
        // A hidden or disabled crate ignores further calls, so each crate breaks at most once.
        if (!this.enabled || !gameObject.activeSelf) { return; }
        gameObject.SetActive(false);
        foreach (GameObject G in DeathSpawnObjects) {
            if (G != null) {
                Instantiate(G, transform.position, transform.rotation);
            }
        }
        ShowThings();
    }

    void OnCollisionEnter(Collision collision) {
        if (!canCrash) { return; }
        if (collision.collider.CompareTag("FistBall")) {
            Crash();
            canCrash = false;
        }
    }

    public void ShowThings() {
        // Range(0, 2) returns 0 or 1, giving a 50% chance.
        if (Random.Range(0, 2) == 0) {
            Instantiate(diamondGo, transform.position, Quaternion.identity);
        }
    }
}
