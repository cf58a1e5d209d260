/*
 * Opens a device camera, preferring the first one that does not face the front, and hands it to
 * srcTexCtrlObj. Pausing copies the current frame into a Texture2D and switches the receiver to
 * that still image. Resuming switches it back to live video. Update picks up pause requests only
 * once the camera is ready, and mPauseBusy makes pause changes run one at a time. SM_camFlip moves
 * to the next device and reinitialises.
 */
using UnityEngine;
using System.Collections;

public class webCamS : MonoBehaviour {
	public GameObject srcTexCtrlObj;
	
	private bool mReady;
	private WebCamTexture mWebCamTex;
	private WebCamDevice[] mCamDevs;
	private int mCamDevId;
	private bool mIsPause;
	private bool mIsPauseOld;
	private bool mPauseBusy;
	private Texture2D mPauseBuf;

	public bool isFacing {
		get {
			// Reports false when there are no devices.
			return mCamDevs.Length>mCamDevId ? mCamDevs[mCamDevId].isFrontFacing : false;
		}
	}
	
	void Start () {
		mCamDevs = WebCamTexture.devices;
		if( mCamDevs.Length > 0 ) {
			mCamDevId = 0;
			// When every device faces the front, index 0 stays selected.
			for( int i=0 ; i<mCamDevs.Length ; i++ ) {
				if( !mCamDevs[i].isFrontFacing ) {
					mCamDevId = i;
					break;
				}
			}
		}
		mIsPause = mIsPauseOld = false;
		StartCoroutine( "initializeCo", false );
	}

	void Update () {
		if( mReady && mIsPause != mIsPauseOld ) {
			if( mIsPause ) {
				StartCoroutine( "pauseCo", true );
			}
			else {
				StartCoroutine( "pauseCo", false );
			}
		}
		// A pause change that arrives before the camera is ready is dropped, because this is
		// updated anyway.
		mIsPauseOld = mIsPause;
	}

	private System.Collections.IEnumerator initializeCo( bool _toChange ) {
		mReady = false;
		if( mCamDevs.Length > 0 ) {
			// Waits for a usable screen size, because the capture is requested at screen
			// resolution.
			while( Screen.width <= 16 ) {
				yield return null;
			}
			yield return Application.RequestUserAuthorization( UserAuthorization.WebCam );
			if( mWebCamTex != null ) {
				mWebCamTex.Stop();
				Destroy( mWebCamTex );
			}
			int fps = 20;
			mWebCamTex = new WebCamTexture( mCamDevs[mCamDevId].name, Screen.width, Screen.height, fps );
			mWebCamTex.Play();
			// Waits for the first real frame so the buffer below gets the camera's actual size.
			while( !mWebCamTex.didUpdateThisFrame ) {
				yield return null;
			}
			if( mPauseBuf != null ) {
				Destroy( mPauseBuf );
			}
			mPauseBuf = new Texture2D( mWebCamTex.width, mWebCamTex.height, TextureFormat.RGBA32, false );
			srcTexCtrlObj.SendMessage( "SM_setIsFacing", isFacing );
			srcTexCtrlObj.SendMessage( "SM_setSrcWebCamTex", mWebCamTex );
			
			if( _toChange ) {
				// Only a camera switch asks the receiver to change mode. At first start only the
				// texture is handed over.
				srcTexCtrlObj.SendMessage( "SM_changeMode", srcTexCtrl.MODE.WEBCAM );
			}
			mReady = true;
		}
	}
	
	private System.Collections.IEnumerator pauseCo( bool _isPause ) {
		while( mPauseBusy ) {
			yield return null;
		}
		mPauseBusy = true;
		if( _isPause ) {
			// Reads pixels at the end of the frame, then hands the frozen copy over before
			// stopping the camera.
			yield return new WaitForEndOfFrame();
			mPauseBuf.SetPixels32( mWebCamTex.GetPixels32() );
			mPauseBuf.Apply();
			yield return new WaitForEndOfFrame();
			srcTexCtrlObj.SendMessage( "SM_setSrcImgTex", mPauseBuf );
			srcTexCtrlObj.SendMessage( "SM_changeMode", srcTexCtrl.MODE.TEX2D );
			mWebCamTex.Pause();
		}
		else {
			mWebCamTex.Play();
			srcTexCtrlObj.SendMessage( "SM_setSrcWebCamTex", mWebCamTex );
			srcTexCtrlObj.SendMessage( "SM_changeMode", srcTexCtrl.MODE.WEBCAM );
		}
		mPauseBusy = false;
	}

	private void SM_camFlip() {
		// Ignored with a single camera or while initialisation is running.
		if( mCamDevs.Length > 1 && mReady ) {
			mCamDevId = (mCamDevId+1)%mCamDevs.Length;
			StartCoroutine( "initializeCo", true );
		}
	}
	private void SM_setPause( bool _isPause ) {
		mIsPause = _isPause;
	}
}
