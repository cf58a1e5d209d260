/*
 * Turns the left button into per-frame states and hit objects; update must run once a frame after
 * setCamera.
 */
using UnityEngine;

public class TmMouseWrapper {
	public enum STATE {NONE, DOWN, ON, UP}

	public GameObject hitTarget;
	public GameObject dragTarget;
	public GameObject hitTargetOld;
	public GameObject dragTargetOld;
	public RaycastHit mouseHit;
	private STATE mState;
	private Camera mCam;
	private int mHitLayerMask = ~0;

	public bool isButtonState( STATE _state ) {
		return mState == _state;
	}
	public void setCamera( Camera _cam ) {
		mCam = _cam;
	}
	public void setHitLayerMask( int _layerMask ) {
		mHitLayerMask = _layerMask;
	}

	public void update() {
		bool isOn = Input.GetMouseButton( 0 );
		bool wasOn = mState == STATE.DOWN || mState == STATE.ON;
		// Held input goes DOWN then ON, and released input goes UP then NONE.
		mState = isOn ? ( wasOn ? STATE.ON : STATE.DOWN ) : ( wasOn ? STATE.UP : STATE.NONE );
		hitTargetOld = hitTarget;
		dragTargetOld = dragTarget;
		hitTarget = null;
		RaycastHit hit;
		// hitTarget is only set while the button is pressed and the ray hits; mouseHit keeps the
		// last hit.
		if( isOn && Physics.Raycast( mCam.ScreenPointToRay( Input.mousePosition ), out hit, float.MaxValue, mHitLayerMask ) ) {
			hitTarget = hit.transform.gameObject;
			mouseHit = hit;
		}
		// dragTarget locks to the object hit on the press frame and becomes null once the button
		// is up.
		if( mState == STATE.DOWN || !isOn ) {
			dragTarget = hitTarget;
		}
	}
}
