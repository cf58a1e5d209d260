/*
 * Holds a webcam texture and an image texture and sends the one chosen by the mode to mainTexObj
 * as SM_setBaseTex. A new webcam texture is sent at once, while a new image waits for the next
 * SM_changeMode.
 */
using UnityEngine;

public class srcTexCtrl : MonoBehaviour {
	public enum MODE {WEBCAM, TEX2D}

	public GameObject mainTexObj;
	private MODE mMode = MODE.WEBCAM;
	private Texture mWebCamTex;
	private Texture mImgTex;

	private void SM_setIsFacing( bool _isFacing ) {
		mainTexObj.SendMessage( "SM_setIsFacing", _isFacing );
	}
	private void SM_setSrcWebCamTex( WebCamTexture _tex ) {
		mWebCamTex = _tex;
		SM_changeMode( mMode );
	}
	private void SM_setSrcImgTex( Texture2D _tex ) {
		mImgTex = _tex;
	}
	private void SM_changeMode( MODE _mode ) {
		mMode = _mode;
		mainTexObj.SendMessage( "SM_setBaseTex", mMode == MODE.WEBCAM ? mWebCamTex : mImgTex );
	}
}
