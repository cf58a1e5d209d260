// The start: lays out the scene as a Unity scene file would, feeds touches from standard input and runs frames.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the scripts without the Unity player: builds the scene, turns each standard-input line into
/// input or messages, and advances frames.
/// </summary>
public static class Scene {
	private const int FPS = 30;

	/// <summary>
	/// Reads commands until standard input ends, then Quit destroys every object so each script's
	/// OnDestroy runs.
	/// </summary>
	public static void Main( string[] _args ) {
		build( _args );
		string line;
		while( ( line = Console.ReadLine() ) != null ) {
			run( line );
		}
		MonoBehaviour.Quit();
	}

	public static void build( string[] _cameras ) {
		// The invariant culture makes float.Parse in run and the numbers printed by show use a
		// dot, so "0.5" means the same on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		GameObject.scene.Clear();
		// Each argument is an image path that acts as a camera device; a file name starting with
		// "front" marks it front facing, e.g. "img/front1.png".
		WebCamTexture.devices = _cameras.Select( c => new WebCamDevice( c, Path.GetFileName( c ).StartsWith( "front" ) ) ).ToArray();
		// TmSystem is built first because AddComponent runs Awake at once, so TmSystem.instance is
		// already set when the scripts added below awake.
		new GameObject( "TmSystem" ).AddComponent<TmSystem>().seClips = new AudioClip[] { new AudioClip { name = "se0" }, new AudioClip { name = "se1" } };
		new GameObject( "Main Camera" ).AddComponent<Camera>();

		GameObject mainTex = quad( "mainTex", null, 0f, 0f, 10f, 1f, "layerUI" );
		syntheticImg img = mainTex.AddComponent<syntheticImg>();
		img.shaders = new Shader[] { new Shader { name = "shader0" }, new Shader { name = "shader1" } };
		img.shaderStateSpr = sprites( "shader" );
		mainTex.renderer.material.shader = img.shaders[0];
		mainTex.renderer.material.SetTexture( "_ObjTex", new Texture2D( 4, 4, TextureFormat.RGBA32, false ) { name = "objTex" } );
		GameObject srcTexObj = new GameObject( "srcTexCtrl" );
		srcTexObj.AddComponent<srcTexCtrl>();
		srcTexObj.AddComponent<webCamS>();

		GameObject mainUIBase = quad( "mainUIBase", null, 0f, 0f, 5f, 1f, null );
		string[] icons = { "iconShutter", "iconSettings", "iconPause", "iconCamFlip", "iconRay" };
		for( int i=0 ; i<icons.Length ; i++ ) {
			quad( icons[i], mainUIBase, 0f, 2f-i, 5f, 0.5f, "UI" );
		}
		quad( "shaderIcon", quad( "bottomUIBase", null, 0f, 0f, 5f, 1f, null ), 0f, 0.3f, 5f, 0.5f, "UI" );
		new GameObject( "waterMark" ).AddComponent<GUIText>().gameObject.AddComponent<waterMark>();
		GameObject preview = quad( "tmpPng", null, 0f, 0f, 3f, 1f, null );
		preview.AddComponent<tmpPng>();
		quad( "pic", preview, 0f, 0f, 3f, 1f, "UI" );
		quad( "camRollIcon", preview, -0.8f, -0.8f, 2f, 0.3f, "UI" );
		quad( "trashCanIcon", preview, 0f, -0.8f, 2f, 0.3f, "UI" );
		quad( "shareIcon", preview, 0.8f, -0.8f, 2f, 0.3f, "UI" );
		// The preview is hidden only after its children exist; while it is inactive, it and its
		// children are skipped by frames, raycasts and show until captureCtrl activates tmpPngObj.
		preview.SetActive( false );
		new GameObject( "captureCtrl" ).AddComponent<captureCtrl>();
		quad( "cursor", null, -2f, 0f, 9.9f, 0.3f, "Default" );
		uiControl ui = new GameObject( "uiControl" ).AddComponent<uiControl>();
		ui.pointWavePrefab = quad( "pointWave", null, 0f, 0f, 0f, 0.5f, "Default" );
		ui.pointWavePrefab.AddComponent<pointWave>();
		// The prefab leaves the scene list, so it is never updated, hit or shown, and the field
		// wiring below does not scan it.
		GameObject.scene.Remove( ui.pointWavePrefab );
		ui.pauseStateSpr = sprites( "pause" );
		ui.lightStateSpr = sprites( "light" );
		// Every public field ending in "Obj" gets the scene object named by the rest of the field
		// name, e.g. captureCtrl.uiControlObj gets "uiControl"; find throws if no object has that
		// name.
		foreach( MonoBehaviour mb in GameObject.scene.SelectMany( o => o.GetComponents<MonoBehaviour>() ) ) {
			foreach( FieldInfo field in mb.GetType().GetFields().Where( f => f.Name.EndsWith( "Obj" ) ) ) {
				field.SetValue( mb, find( field.Name[..^3] ) );
			}
		}
		// One second of frames lets Start and the first Updates run before any command.
		frames( FPS );
	}

	private static GameObject find( string _name ) {
		return GameObject.scene.First( o => o.name == _name );
	}

	/// <summary>
	/// The parent is set before the position, so the given world position is stored as an offset
	/// from the parent. Only quads with a layer get a SpriteRenderer, which makes them raycast
	/// targets with a size in show; the others only group children.
	/// </summary>
	private static GameObject quad( string _name, GameObject _parent, float _x, float _y, float _z, float _scale, string _layer ) {
		GameObject obj = new GameObject( _name );
		obj.transform.parent = _parent?.transform;
		obj.transform.position = new Vector3( _x, _y, _z );
		obj.transform.localScale = new Vector3( _scale, _scale, 1f );
		if( _layer != null ) {
			obj.layer = LayerMask.NameToLayer( _layer );
			SpriteRenderer rend = obj.AddComponent<SpriteRenderer>();
			rend.material = new Material( (Shader)null );
			rend.sprite = new Sprite { name = _name };
		}
		return obj;
	}

	private static Sprite[] sprites( string _name ) {
		return new Sprite[] { new Sprite { name = _name+"0" }, new Sprite { name = _name+"1" } };
	}

	private static void frames( int _count ) {
		for( int i=0 ; i<_count ; i++ ) {
			MonoBehaviour.RunFrame();
		}
	}

	/// <summary>
	/// A tap holds the button for 1 frame and a hold for 15, then 31 frames pass with it up so the
	/// release is seen. "tap iconShutter" presses at that object's screen point, and "tap 568 320"
	/// presses at those pixels. Empty or unknown lines do nothing.
	/// </summary>
	public static void run( string _line ) {
		string[] words = _line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		switch( words.FirstOrDefault() ) {
		case "tap":
		case "hold":
			Input.mousePosition = words.Length > 2 ? new Vector3( float.Parse( words[1] ), float.Parse( words[2] ), 0f ) : Camera.main.WorldToScreenPoint( find( words[1] ).transform.position );
			Input.isButtonDown = true;
			frames( words[0] == "tap" ? 1 : FPS/2 );
			Input.isButtonDown = false;
			frames( 1+FPS );
			break;
		case "send":
			// "send name method [value]" calls the method on that object, then runs 30 frames.
			find( words[1] ).SendMessage( words[2], words.Length > 3 ? value( words[3] ) : null );
			frames( FPS );
			break;
		case "show":
			show();
			break;
		}
	}

	/// <summary>
	/// Tries bool, then float, then treats the word as an image path, so "true" gives a bool, "2"
	/// gives a float, and anything else must be a readable image file.
	/// </summary>
	private static object value( string _word ) {
		if( bool.TryParse( _word, out bool flag ) ) {
			return flag;
		}
		if( float.TryParse( _word, out float number ) ) {
			return number;
		}
		Texture2D tex = new Texture2D( 2, 2, TextureFormat.RGBA32, false ) { name = _word };
		tex.LoadImage( File.ReadAllBytes( _word ) );
		return tex;
	}

	private static void show() {
		Camera cam = Camera.main;
		foreach( GameObject obj in GameObject.scene.Where( o => o.activeInHierarchy ) ) {
			string line = obj.name+" pos="+obj.transform.position;
			SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
			if( rend != null ) {
				// Size is the screen distance between the position and the position plus the
				// scale; e.g. scale 1 at z 10 gives about 55x55 pixels.
				Vector3 size = cam.WorldToScreenPoint( obj.transform.position+new Vector3( obj.transform.localScale.x, obj.transform.localScale.y, 0f ) )-cam.WorldToScreenPoint( obj.transform.position );
				line += $" size={size.x:F0}x{size.y:F0}"+( rend.enabled ? " " : " hidden " )+rend.material+" sprite="+rend.sprite.name;
			}
			GUIText text = obj.GetComponent<GUIText>();
			if( text?.enabled == true ) {
				line += " text="+text.text+" at "+text.pixelOffset;
			}
			Console.WriteLine( line );
		}
	}
}
