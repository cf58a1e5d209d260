/*
 * Runs the main screen UI. At start it lays out the panels. Presses on icons are handled on button
 * down. Holding or tapping the main texture picks a colour from it and recolours that object. A
 * tap shorter than HOLD_TIME moves the cursor to the tapped point. In cursor mode the colour is
 * sampled under the cursor by raycast. In touch mode, which is on while paused, it is sampled
 * under the pointer. Each frame the bottom panel eases toward one of two stored positions.
 */
using UnityEngine;

public class uiControl : MonoBehaviour {
	private enum TapMode {Touch, Cursor}

	/// <summary>
	/// Seconds. A release on the texture sooner than this counts as a tap.
	/// </summary>
	private const float HOLD_TIME = 0.4f;
	public GameObject pointWavePrefab;

	public GameObject mainTexObj;
	public GameObject srcTexCtrlObj;
	public GameObject captureCtrlObj;
	public GameObject mainUIBaseObj;
	public GameObject bottomUIBaseObj;
	public GameObject cursorObj;

	public GameObject iconShutterObj;
	public GameObject iconSettingsObj;
	public GameObject iconPauseObj;
	public GameObject iconCamFlipObj;
	public GameObject iconRayObj;
	public GameObject waterMarkObj;

	public Sprite[] pauseStateSpr;
	public Sprite[] lightStateSpr;
	
	private TmSystem mSys;
	private Camera mUICamera;
	private float mDefDist;
	private Vector3[] mDefUIPos;
	private Vector3 mToUIPos;
	private Color mPickedColor;
	private Vector3 mPickedPos;
	private int mDefUIPosId;
	private bool mIsPause;
	private bool mIsTorchOn;
	private TapMode mTapMode = TapMode.Cursor;
	private float mDragTimer;
	/// <summary>
	/// Alpha of the main material's colour at start. Every picked colour is given this alpha, so
	/// picking never changes transparency.
	/// </summary>
	private float mDefAlpha;

	//**************************************************
	//private method
	//**************************************************
	private void Start() {
		mSys = TmSystem.instance;
		// Restricts the shared wrapper's hits to the two UI layers. setPickedInfo raycasts against
		// the same pair.
		mSys.mw.setHitLayerMask( 1<<LayerMask.NameToLayer("UI" ) |
		                         1<<LayerMask.NameToLayer("layerUI" ) );
		
        mUICamera = Camera.main;
		mDefDist = TmUtils.GetDistanceFromCameratoPlane( mUICamera, mainUIBaseObj.transform.position );

		// Screen fractions: 30 pixels in from the right edge, centred vertically. For example, a
		// width of 1080 gives about 0.972.
		Vector2 uiBasePos = new Vector2( (Screen.width-30f)/Screen.width, 0.5f );
		mainUIBaseObj.transform.position = TmUtils.GetPosOnGUI( mUICamera, mDefDist, uiBasePos );

		mDefUIPos = new Vector3[2];
		uiBasePos = new Vector2( 0.85f, -0.30f );
		mDefUIPos[0] = TmUtils.GetPosOnGUI( mUICamera, mDefDist, uiBasePos );
		// Index 0 uses y -0.30 and index 1 uses 15 pixels from the edge. The panel starts at index
		// 1, and the settings icon toggles between the two.
		uiBasePos = new Vector2( 0.85f, 15f/Screen.height );
		mDefUIPos[1] = TmUtils.GetPosOnGUI( mUICamera, mDefDist, uiBasePos );
		mDefUIPosId = 1;

		bottomUIBaseObj.transform.position = mToUIPos = mDefUIPos[mDefUIPosId];

		mPickedColor = mainTexObj.renderer.material.color;
		mDefAlpha = mPickedColor.a;
		SM_UIPanelDisp( true );
		
		mIsTorchOn = false;
		mIsPause = false;
	}
	
	private void Update() {
		updateBottomUIPos();
		if( mSys.mw.isButtonState( TmMouseWrapper.STATE.ON ) ) {
			// Counts how long the current press has lasted. It is reset on button down.
			mDragTimer += Time.deltaTime;
			if( isHitOn( mainTexObj ) && setPickedInfo() ) {
				// Recolours only when sampling succeeded, so a missed raycast keeps the previous
				// colour.
				setMainColor( mainTexObj, mPickedColor );
			}
		}
		else if( mSys.mw.isButtonState( TmMouseWrapper.STATE.UP ) ) {
			if( isHitOnOld( mainTexObj ) ) {
				if( mDragTimer < HOLD_TIME ) {
					Vector3 tmpPos = mSys.mw.mouseHit.point;
					// Keeps the cursor's own depth so only its screen placement follows the tap.
					tmpPos.z = cursorObj.transform.position.z;
					cursorObj.transform.position = tmpPos;
					setPickedInfo();
					setMainColor( mainTexObj, mPickedColor );
				}
				// A wave effect in the picked colour appears at the picked point on every release
				// over the texture, whether it was a tap or a hold.
				GameObject pointWaveObj = Instantiate( pointWavePrefab, mPickedPos, Quaternion.identity ) as GameObject;
				pointWaveObj.SendMessage( "SM_setColor", mPickedColor );
			}
		}
		else if( mSys.mw.isButtonState( TmMouseWrapper.STATE.DOWN ) ) {
			mDragTimer = 0f;
			if( isHitOn( iconShutterObj ) ) {
				Debug.Log( "iconShutterObj" );
				captureCtrlObj.SendMessage( "SM_captureScreenShot" );
			}
			else if( isHitOn( iconSettingsObj ) ) {
				Debug.Log( "iconSettingsObj" );
				toggleBottomUIPos();
			}
			else if( isHitOn( iconPauseObj ) ) {
				Debug.Log( "iconPauseObj" );
				togglePause();
			}
			else if( isHitOn( iconCamFlipObj ) ) {
				Debug.Log( "iconCamFlipObj" );
				mainTexObj.SendMessage( "SM_toggleShader" );
			}
			else if( isHitOn( iconRayObj ) ) {
				Debug.Log( "iconRayObj" );
				toggleTorch();
			}
		}
	}

	private void OnDestroy() {
		Debug.Log( "uiControl.OnDestroy" );
		PluginSub.SetTorch( false );
	}
	
	private bool isHitOn( GameObject _obj ) {
		// True only when the pointer is over the object and the drag began on that same object.
		return ( mSys.mw.hitTarget == _obj && mSys.mw.dragTarget == _obj );
	}
	private bool isHitOnOld( GameObject _obj ) {
		return ( mSys.mw.hitTargetOld == _obj && mSys.mw.dragTargetOld == _obj );
	}

	private Color getPickedCol( Vector2 _coord ) {
		Color retCol = Color.clear;
		if( mainTexObj != null && mainTexObj.renderer != null && mainTexObj.renderer.material != null ) {
			Texture tex = mainTexObj.renderer.material.mainTexture;
			if( tex != null ) {
				// Texture coordinates are scaled to pixels. For example, (0.5, 0.25) on 640x480
				// gives pixel (320, 120).
				int x = (int)(_coord.x*tex.width);
				int y = (int)(_coord.y*tex.height);
				// A live camera texture and a still Texture2D are read through their own GetPixel.
				WebCamTexture webCamTex = mainTexObj.renderer.material.mainTexture as WebCamTexture;
				if( webCamTex != null ) {
					retCol = webCamTex.GetPixel( x, y );
				}
				else {
					Texture2D tex2D = mainTexObj.renderer.material.mainTexture as Texture2D;
					retCol = tex2D.GetPixel( x, y );
				}
			}
		}
		// Even when nothing was sampled, the clear colour is returned with the default alpha.
		retCol.a = mDefAlpha;
		return retCol;
	}

	private bool setPickedInfo() {
		bool isOK = false;
		if( mTapMode == TapMode.Cursor ) {
			// Casts from the camera through the cursor's screen point, up to 100 units, on the UI
			// layers.
			Vector3 cursorPos = mUICamera.WorldToScreenPoint( cursorObj.transform.position );
			Ray ray = mUICamera.ScreenPointToRay( cursorPos );
			int layer = 1<<LayerMask.NameToLayer("UI" ) | 1<<LayerMask.NameToLayer("layerUI" );
			RaycastHit hit;
			// A miss makes this return false and leaves the colour and position as they were.
			bool isHit = Physics.Raycast( ray, out hit, 100, layer );
			if( isHit ) {
				mPickedColor = getPickedCol( hit.textureCoord );
				mPickedPos = hit.point;
				isOK = true;
			}
		}
		else {
			// Touch mode always succeeds and uses the wrapper's latest pointer hit.
			mPickedColor = getPickedCol( mSys.mw.mouseHit.textureCoord );
			mPickedPos = mSys.mw.mouseHit.point;
			isOK = true;
		}
		return isOK;
	}

	private void setMainColor( GameObject _obj, Color _col ) {
		_obj.SendMessage( "SM_setColor", _col );
		_obj.SendMessage( "SM_setObjColor", _col );
	}
	
	private void toggleBottomUIPos() {
		mDefUIPosId = (mDefUIPosId+1)%mDefUIPos.Length;
		mToUIPos = mDefUIPos[mDefUIPosId];
	}
	private void updateBottomUIPos() {
		// Covers 10% of the remaining distance each frame, so the speed depends on frame rate.
		// After 10 frames about 65% (1-0.9^10) of the way is covered.
		bottomUIBaseObj.transform.position = Vector3.Lerp( bottomUIBaseObj.transform.position, mToUIPos, 0.1f );
	}

	private void togglePause() {
		mIsPause = !mIsPause;
		SpriteRenderer sprRend = iconPauseObj.GetComponent<SpriteRenderer>();
		sprRend.sprite = pauseStateSpr[mIsPause?1:0];
		// While paused the cursor is hidden and taps sample directly, in touch mode.
		cursorObj.renderer.enabled = !mIsPause;
		mTapMode = mIsPause ? TapMode.Touch : TapMode.Cursor;
		srcTexCtrlObj.SendMessage( "SM_setPause", mIsPause );
	}

	private void toggleTorch() {
		mIsTorchOn = !mIsTorchOn;
		// The torch is switched through the plugin. OnDestroy turns it off again so it is not left
		// on.
		PluginSub.SetTorch( mIsTorchOn );

		SpriteRenderer sprRend = iconRayObj.GetComponent<SpriteRenderer>();
		sprRend.sprite = lightStateSpr[mIsTorchOn?1:0];
	}

	private void SM_UIPanelDisp( bool _isDisp ) {
		mainUIBaseObj.SetActive( _isDisp );
		bottomUIBaseObj.SetActive( _isDisp );
		cursorObj.SetActive( _isDisp );
	}
}
