/*
 * Places a picture quad so it covers the view of the camera it is given, and turns releases on
 * three icons into messages to a callback object. SM_setTargetCamera has to arrive before Start
 * for the placement to happen. SM_setCallbackObj has to arrive before any icon is released. A
 * release only counts when both the press and the release were on the same icon.
 */
using UnityEngine;

public class tmpPng : MonoBehaviour {
	public GameObject picObj;
	public GameObject camRollIconObj;
	public GameObject trashCanIconObj;
	public GameObject shareIconObj;
	private TmSystem mSys;
	private Camera mCam;
	private GameObject mCallbackObj;
	private float mDefDist;

	private void Awake() {
		mSys = TmSystem.instance;
	}
	
	private void Start() {
		// The picture is only positioned when a camera was set by message before Start ran.
		if( mCam != null ) {
			Debug.Log( "CAMSET" );
			mDefDist = TmUtils.GetDistanceFromCameratoPlane( mCam, this.transform.position );

			Vector2 picPos = new Vector2( 0f, 0f );
			Vector2 picSize = new Vector2( 1f, 1f );
			// Centre of the unit rectangle, (0.5, 0.5), which is where the full-size picture is
			// placed.
			Vector2 cPicPos = picPos + picSize*0.5f;
			Vector2 picWH = TmUtils.GetScaleOnGUI( mCam, mDefDist, picSize );
			Vector3 fPicPos = TmUtils.GetPosOnGUI( mCam, mDefDist, cPicPos );
			picObj.transform.position = fPicPos;
			picObj.transform.localScale = new Vector3( picWH.x, picWH.y, 1f );
			// Facing the camera keeps the quad flat to the view.
			picObj.transform.rotation = mCam.transform.rotation;
		}
	}
	
	private void Update() {
		if( mSys.mw.isButtonState( TmMouseWrapper.STATE.UP ) ) {
			Debug.Log( mSys.mw.hitTargetOld.name );
			if( mSys.mw.hitTargetOld == camRollIconObj ) {
				if( mSys.mw.dragTargetOld == camRollIconObj && 
				    PluginSub.CheckCameraRollAccess() ) {
					mSys.soundCall( TmSystem.SOUND_CH.SE, 0, 1f, 0f );
					mCallbackObj.SendMessage( "SM_saveStartCallback", true );
				}
			}
			else if( mSys.mw.hitTargetOld == trashCanIconObj ) {
				if( mSys.mw.dragTargetOld == trashCanIconObj ) {
					mSys.soundCall( TmSystem.SOUND_CH.SE, 1, 1f, 0f );
					// The trash icon uses the same callback with false, after playing sound 1
					// instead of 0.
					mCallbackObj.SendMessage( "SM_saveStartCallback", false );
				}
			}
			else if( mSys.mw.hitTargetOld == shareIconObj ) {
				if( mSys.mw.dragTargetOld == shareIconObj ) {
					mCallbackObj.SendMessage( "SM_shareStartCallback", true );
				}
			}

		}
		
	}

	private void OnGUI() {
	}
	
	private void SM_setTargetCamera( Camera _cam ) {
		mCam = _cam;
		// Also points the shared mouse wrapper's hit tests at this camera.
		mSys.mw.setCamera( _cam );
	}
	private void SM_setCallbackObj( GameObject _obj ) {
		mCallbackObj = _obj;
	}
	private void SM_setTexture( Texture2D _tex ) {
		picObj.renderer.material.mainTexture = _tex;
	}
}
