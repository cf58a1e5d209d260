/*
 * Sizes this object so its material's base texture fills or fits the screen, and crops the overlay
 * texture to the base texture's aspect ratio. The SM_ message handlers set textures, colours and
 * shader values. Texture and aspect changes start adjustSizeCo, and Update also starts it when
 * isInner is changed directly. mIsBusy makes a later resize wait while an earlier one is running.
 * The facing flag set by SM_setIsFacing only reaches the material on the next resize.
 */
using UnityEngine;
using System.Collections;

public class syntheticImg : MonoBehaviour {
	private const string BASE_STR = "_MainTex";
	private const string OBJ_STR = "_ObjTex";
	private const string FLIP_STR = "_Flip";

	public bool isInner;
	public Shader[] shaders;
	public Sprite[] shaderStateSpr;
	public GameObject shaderIconObj;
	private Camera mCam;
	private float mDefDist;
	private bool mIsInnerOld;
	private bool mIsBusy;
	private bool mIsFacing;
	private Color mObjDefColor;
	private int mSelectedShader;

	private void Start() {
		mCam = Camera.main;
		mDefDist = TmUtils.GetDistanceFromCameratoPlane( mCam, gameObject.transform.position );
		// Holds the last seen isInner so Update can spot changes made from outside and resize once
		// for each change.
		mIsInnerOld = isInner;
		mSelectedShader = 0;
	}
	
	private void Update() {
		if( isInner != mIsInnerOld ) {
			adjustSize( isInner );
		}
		mIsInnerOld = isInner;
		if( !mIsBusy ) {

		}
		
	}
	
	private void OnRenderObject() {
	}

	private void adjustSize( bool _isInner ) {
		// Started by name, so the work runs as a coroutine over frames, not at once.
		StartCoroutine( "adjustSizeCo", _isInner );
	}
	private System.Collections.IEnumerator adjustSizeCo( bool _isInner ) {
		while( mIsBusy ) {
			yield return null;
		}
		Material mat = renderer.material;
		Texture baseTex = mat.GetTexture( BASE_STR );
		Texture objTex = mat.GetTexture( OBJ_STR );
		// With either texture missing the resize is skipped and mIsBusy stays false.
		if( baseTex == null || objTex == null ) {
			yield break;
		}
		mIsBusy = true;
		yield return new WaitForEndOfFrame();
		float aspM = (float)baseTex.width/baseTex.height;
		float aspMUV = aspM;
		Vector2 mainPO2 = new Vector2( baseTex.width, baseTex.height );
		// Rounds each side up to a power of two: a width of 640 gives log2(639)≈9.32, floor 9,
		// plus 1, so 1024. A width of 1024 stays 1024.
		mainPO2.x = (int)Mathf.Pow( 2f, Mathf.Floor( Mathf.Log( mainPO2.x-1f, 2f ) )+1f );
		mainPO2.y = (int)Mathf.Pow( 2f, Mathf.Floor( Mathf.Log( mainPO2.y-1f, 2f ) )+1f );
		// The crop uses this rounded aspect, not the true one. For example, a 640x480 base becomes
		// 1024x512, giving 2.
		aspMUV = mainPO2.x/mainPO2.y;
		float aspO = (float)objTex.width/objTex.height;
		if( aspMUV > aspO ) {
			// The overlay is wider than it is tall relative to the target, so it is cropped top
			// and bottom and centred. For example, a 640x480 overlay with aspMUV 2 gives cutOh =
			// (480-320)/480 ≈ 0.333, a scale of 0.667 and a y offset of 0.167.
			float cutOh = ( objTex.height - objTex.width/aspMUV )/objTex.height;
			mat.SetTextureScale( OBJ_STR, new Vector2( 1f, 1f - cutOh ) );
			mat.SetTextureOffset( OBJ_STR, new Vector2( 0f, cutOh*0.5f ) );
		}
		else {
			// Otherwise the overlay is cropped equally on the left and right.
			float cutOw = ( objTex.width - objTex.height*aspMUV )/objTex.width;
			mat.SetTextureScale( OBJ_STR, new Vector2( 1f - cutOw, 1f ) );
			mat.SetTextureOffset( OBJ_STR, new Vector2( cutOw*0.5f, 0f ) );
		}
		Vector4 flipFlags = Vector4.zero;
		if( mIsFacing ) {
			flipFlags.x = 1f;
		}
		mat.SetVector( FLIP_STR, flipFlags );

		Vector2 scrSize = new Vector2( Screen.width, Screen.height );
		float aspS = scrSize.x/scrSize.y;
		// Grows the screen rectangle by retVec on each axis and keeps it centred. It is then
		// turned into world units at the distance measured in Start, and its size becomes the
		// object's scale.
		Vector2 retVec = Vector2.Scale( TmUtils.toFixRectOfs( aspM, aspS, _isInner ), scrSize);
		Rect rect = TmUtils.ScreenToWorldRect( mCam, new Rect( -retVec.x*0.5f, -retVec.y*0.5f, scrSize.x+retVec.x, scrSize.y+retVec.y ), mDefDist );
		gameObject.transform.localScale = new Vector3( rect.width, rect.height, 1f );
		mIsBusy = false;
		Debug.Log( "size=("+baseTex.width+","+baseTex.height+"),("+objTex.width+","+objTex.height+")"+aspM+":"+aspO );
		yield break;
	}
	
	private void SM_setAspect( bool _isInner ) {
		// Setting both values stops Update from starting a second resize for the same change.
		isInner = mIsInnerOld = _isInner;
		adjustSize( _isInner );
	}
	private void SM_setBaseTex( Texture _baseTex ) {
		renderer.material.SetTexture( BASE_STR, _baseTex );
		adjustSize( isInner );
	}
	private void SM_setObjTex( Texture _objTex ) {
		renderer.material.SetTexture( OBJ_STR, _objTex );
		adjustSize( isInner );
	}
	private void SM_setColor( Color _col ) {
		renderer.material.color = _col;
	}
	private void SM_setObjColor( Color _col ) {
		mObjDefColor = _col;
	}
	private void SM_setTransparency( float _rate ) {
		// Maps rate 0..1 linearly to 0.1..1.0 for _Contrast.
		float val = 0.1f + (1f-0.1f)*_rate;
		renderer.material.SetFloat( "_Contrast", val );
	}
	private void SM_setContrast( float _rate ) {
		// Inverse mapping: rate 1 gives 1 and rate 0 gives 128 for _Pow.
		float val = 1f + (128f-1f)*(1f-_rate);
		renderer.material.SetFloat( "_Pow", val );
	}
	private void SM_setIsFacing( bool _isFacing ) {
		mIsFacing = _isFacing;
	}
	private void SM_toggleShader() {
		if( shaders.Length > 1 ) {
			// Cycles through the shaders, for example 0→1→2→0 with three of them. shaderStateSpr
			// is indexed the same way, so it needs at least as many entries.
			mSelectedShader = (mSelectedShader+1)%shaders.Length;
			renderer.material.shader = shaders[mSelectedShader];

			SpriteRenderer sprRend = shaderIconObj.GetComponent<SpriteRenderer>();
			sprRend.sprite = shaderStateSpr[mSelectedShader];
		}
	}
}
