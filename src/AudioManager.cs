/*
 * Plays one-shot audio clips by creating a temporary GameObject with an AudioSource, either
 * parented to an emitter so the sound follows it, or fixed at a world point. Each object destroys
 * itself after the clip's length. Shorter overloads pass volume and pitch of 1. A static instance
 * set in Awake and cleared in OnDestroy gives other code access to the manager.
 */
using UnityEngine;
public class AudioManager : MonoBehaviour
{
	public static AudioManager _instance;

	void Awake () {
		// With several managers in a scene, the one awakened last is the one GetInstance returns.
		_instance = this;
	}

	public static AudioManager GetInstance () {
		return _instance;
	}

	void OnDestroy () {
		_instance = null;
	}

	public AudioSource Play (AudioClip clip,Transform emitter) { return Play(clip,emitter,1,1); }
	public AudioSource Play (AudioClip clip,Transform emitter,float volume) { return Play(clip,emitter,volume,1); }
	public AudioSource Play (AudioClip clip,Transform emitter,float volume,float pitch) {
		//Create an empty game object
		GameObject go = new GameObject ("Audio: "+clip.name);
		go.transform.position = emitter.position;
		// As a child of the emitter, the sound object is also destroyed if the emitter is
		// destroyed first.
		go.transform.parent = emitter;
		//Create the source
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play ();
		// Schedules removal after clip.length seconds, so callers never need to clean up.
		Destroy (go,clip.length);
		// The returned source goes away with its object, so callers should not hold it past the
		// clip's length.
		return source;
	}

	public AudioSource Play (AudioClip clip,Vector3 point) { return Play(clip,point,1,1); }
	public AudioSource Play (AudioClip clip,Vector3 point,float volume) { return Play(clip,point,volume,1); }
	public AudioSource Play (AudioClip clip,Vector3 point,float volume,float pitch) {
		GameObject go = new GameObject ("Audio: "+clip.name);
		go.transform.position = point;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play ();
		Destroy (go,clip.length);
		return source;
	}
}
