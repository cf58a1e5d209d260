/*
 * Takes a screenshot on SM_captureScreenShot. It hides the UI panel through uiControlObj, waits
 * for the end of the frame, reads the screen into mShotTex, and shows tmpPngObj with the camera,
 * this object as callback and the texture. The save callback ends the preview and restores the UI;
 * the share callback leaves the preview open.
 */
using UnityEngine;

public class captureCtrl : MonoBehaviour {
	public GameObject uiControlObj;
	public GameObject tmpPngObj;
	private Texture2D mShotTex;

	private void SM_captureScreenShot() {
		StartCoroutine( "captureScreenShotCo" );
	}
	private System.Collections.IEnumerator captureScreenShotCo() {
		uiControlObj.SendMessage( "SM_UIPanelDisp", false );
		yield return new WaitForEndOfFrame();
		mShotTex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGBA32, false );
		mShotTex.ReadPixels( new Rect( 0f, 0f, Screen.width, Screen.height ), 0, 0 );
		mShotTex.Apply();
		tmpPngObj.SetActive( true );
		tmpPngObj.SendMessage( "SM_setTargetCamera", Camera.main );
		tmpPngObj.SendMessage( "SM_setCallbackObj", gameObject );
		tmpPngObj.SendMessage( "SM_setTexture", mShotTex );
	}

	private void SM_saveStartCallback( bool _isSave ) {
		if( _isSave ) {
			PluginSub.SaveToCameraRoll( mShotTex.EncodeToPNG() );
		}
		tmpPngObj.SetActive( false );
		uiControlObj.SendMessage( "SM_UIPanelDisp", true );
	}
	private void SM_shareStartCallback( bool _isShare ) {
		if( _isShare ) {
			PluginSub.ShareImage( mShotTex.EncodeToPNG() );
		}
	}
}
