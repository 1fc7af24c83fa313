/*
 * Adds a diamond sound to the audio manager, played at the world origin.
 */
using UnityEngine;

public class MyAudioController : AudioManager {
    [Header("MainGame")]
    [SerializeField] AudioClip diamondAudio;

    public void PlayDiamondAudio() {
        Play(diamondAudio, Vector3.zero);
    }
}
