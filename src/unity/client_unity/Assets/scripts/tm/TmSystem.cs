/*
 * Keeps a static instance set in Awake and owns a mouse wrapper, which is updated each frame using
 * the main camera from Start. It also owns one audio source that plays seClips[_id] at the given
 * volume and delay.
 */
using UnityEngine;

public class TmSystem : MonoBehaviour {
	public enum SOUND_CH {SE}

	public static TmSystem instance;
	public TmMouseWrapper mw;
	public AudioClip[] seClips;
	private AudioSource mSeSource;

	private void Awake() {
		instance = this;
		mw = new TmMouseWrapper();
		mSeSource = gameObject.AddComponent<AudioSource>();
	}

	private void Start() {
		mw.setCamera( Camera.main );
	}

	private void Update() {
		mw.update();
	}

	public void soundCall( SOUND_CH _ch, int _id, float _volume, float _delay ) {
		mSeSource.clip = seClips[_id];
		mSeSource.volume = _volume;
		mSeSource.PlayDelayed( _delay );
	}
}
