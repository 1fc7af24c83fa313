/*
 * Drives a WeaponTrail on this object. LateUpdate advances and redraws it every frame, and a
 * coroutine restarts the trail every 1.5 seconds until the component is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallTrailScript : MonoBehaviour {

    WeaponTrail weaponTrail;

    void Start() {
        weaponTrail = this.GetComponent<WeaponTrail>();
        weaponTrail.SetTime(2.1f, 0, 1);
        StartCoroutine(ShowTrail());
    }

    /// <summary>
    /// Runs after Update, so the trail samples the object's final position for the frame.
    /// </summary>
    void LateUpdate() {
        weaponTrail.Itterate(Time.time);
        weaponTrail.UpdateTrail(Time.time, 1);
    }

    IEnumerator ShowTrail() {
        while (true) {
            weaponTrail.StartTrail(0.5f, 0.4f);
            yield return new WaitForSeconds(1.5f);
        }
    }

    void OnDestroy() {
        StopAllCoroutines();
        weaponTrail = null;
    }

}
