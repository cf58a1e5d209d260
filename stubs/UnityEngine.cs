// Stand-in for the Unity engine: what the scripts call, and the player loop that the host drives; no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine;

public enum SystemLanguage {English, Japanese}
public enum UserAuthorization {WebCam}
public enum TextureFormat {RGBA32}

public class Object {
	public string name = "";

	public static Object Instantiate( Object _orig, Vector3 _pos, Quaternion _rot ) {
		GameObject orig = (GameObject)_orig;
		GameObject obj = new GameObject( orig.name+"(Clone)" );
		obj.layer = orig.layer;
		obj.transform.position = _pos;
		obj.transform.rotation = _rot;
		obj.transform.localScale = orig.transform.localScale;
		// Copies only the object's own components after its Transform, not its children, unlike
		// Unity, which clones the whole hierarchy.
		foreach( Component comp in orig.components.Skip( 1 ) ) {
			obj.addComponent( comp.copy() );
		}
		return obj;
	}
	/// <summary>
	/// Removes a GameObject at once and calls OnDestroy. Unity defers destruction to the end of the
	/// frame, also destroys children, and can destroy a Component, which this stub ignores.
	/// </summary>
	public static void Destroy( Object _obj ) {
		if( _obj is GameObject obj && GameObject.scene.Remove( obj ) ) {
			foreach( MonoBehaviour mb in obj.GetComponents<MonoBehaviour>() ) {
				mb.call( "OnDestroy" );
			}
		}
	}
}

public class GameObject : Object {
	public static List<GameObject> scene = new();
	public int layer;
	public Transform transform;
	internal List<Component> components = new();
	private bool mActive = true;

	public GameObject( string _name ) {
		name = _name;
		transform = new Transform();
		addComponent( transform );
		scene.Add( this );
	}
	public Renderer renderer => GetComponent<Renderer>();
	public bool activeInHierarchy => mActive && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy );
	public T AddComponent<T>() where T : Component, new() => (T)addComponent( new T() );
	internal Component addComponent( Component _comp ) {
		_comp.gameObject = this;
		components.Add( _comp );
		awake();
		return _comp;
	}
	public T GetComponent<T>() where T : class => GetComponents<T>().FirstOrDefault();
	public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();
	public void SetActive( bool _active ) {
		mActive = _active;
		scene.ToList().ForEach( o => o.awake() );
	}
	private void awake() {
		if( activeInHierarchy ) {
			foreach( MonoBehaviour mb in components.OfType<MonoBehaviour>().Where( m => !m.awoken ).ToList() ) {
				mb.awoken = true;
				mb.call( "Awake" );
			}
		}
	}
	public void SendMessage( string _name, object _value = null ) {
		List<Component> receivers = components.Where( c => MonoBehaviour.method( c, _name ) != null ).ToList();
		foreach( Component comp in receivers ) {
			MonoBehaviour.invoke( comp, _name, _value );
		}
		// With no receiver this only logs, where Unity's default RequireReceiver option reports an
		// error.
		if( receivers.Count == 0 ) {
			Debug.Log( "SendMessage "+_name+" has no receiver!" );
		}
	}
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public Renderer renderer => gameObject.renderer;
	internal virtual Component copy() => (Component)MemberwiseClone();
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	private static List<(IEnumerator body, bool atEndOfFrame, int frame)> sRoutines = new();
	internal bool awoken;
	private bool mStarted;
	private bool isLive => gameObject.activeInHierarchy && GameObject.scene.Contains( gameObject );

	internal static MethodInfo method( object _obj, string _name ) => _obj.GetType().GetMethod( _name, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic );
	internal static object invoke( object _obj, string _name, object _value ) {
		MethodInfo m = method( _obj, _name );
		return m?.Invoke( _obj, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { _value }, null );
	}
	internal void call( string _name ) {
		try {
			invoke( this, _name, null );
		}
		catch( Exception e ) {
			Console.WriteLine( e );
		}
	}
	public void StartCoroutine( string _name, object _value = null ) {
		step( (IEnumerator)invoke( this, _name, _value ) );
	}
	private static void step( IEnumerator _body ) {
		try {
			if( _body.MoveNext() ) {
				sRoutines.Add( ( _body, _body.Current is WaitForEndOfFrame, Time.frameCount ) );
			}
		}
		catch( Exception e ) {
			Console.WriteLine( e );
		}
	}
	public static void RunFrame() {
		Time.frameCount++;
		List<MonoBehaviour> all = GameObject.scene.SelectMany( o => o.GetComponents<MonoBehaviour>() ).ToList();
		// Start and Update run even when enabled is false, whereas Unity skips disabled
		// behaviours.
		foreach( MonoBehaviour mb in all.Where( m => m.isLive && !m.mStarted ) ) {
			mb.mStarted = true;
			mb.call( "Start" );
		}
		foreach( MonoBehaviour mb in all.Where( m => m.isLive ) ) {
			mb.call( "Update" );
		}
		foreach( bool atEndOfFrame in new bool[] { false, true } ) {
			foreach( var r in sRoutines.Where( r => r.atEndOfFrame == atEndOfFrame && ( atEndOfFrame || r.frame < Time.frameCount ) ).ToList() ) {
				sRoutines.Remove( r );
				step( r.body );
			}
		}
	}
	public static void Quit() {
		foreach( GameObject obj in GameObject.scene.ToList() ) {
			Destroy( obj );
		}
		sRoutines.Clear();
	}
}

public class Transform : Component {
	public Vector3 localScale = new Vector3( 1f, 1f, 1f );
	public Quaternion rotation;
	public Transform parent;
	private Vector3 mLocalPos;

	/// <summary>
	/// Adds only the parent's position, ignoring parent rotation and scale, which Unity applies.
	/// </summary>
	public Vector3 position { get => parent == null ? mLocalPos : parent.position+mLocalPos; set => mLocalPos = parent == null ? value : value-parent.position; }
}

public class Camera : Behaviour {
	/// <summary>
	/// The first Camera in the scene, whereas Unity returns the first enabled camera tagged
	/// MainCamera.
	/// </summary>
	public static Camera main => GameObject.scene.SelectMany( o => o.GetComponents<Camera>() ).FirstOrDefault();
	private float pixelSize( float _z ) => 2f*_z*(float)Math.Tan( Math.PI/6 )/Screen.height;
	public Vector3 WorldToScreenPoint( Vector3 _pos ) {
		Vector3 d = _pos-transform.position;
		return new Vector3( d.x/pixelSize( d.z )+Screen.width/2f, d.y/pixelSize( d.z )+Screen.height/2f, d.z );
	}
	public Vector3 ScreenToWorldPoint( Vector3 _pos ) => transform.position+new Vector3( ( _pos.x-Screen.width/2f )*pixelSize( _pos.z ), ( _pos.y-Screen.height/2f )*pixelSize( _pos.z ), _pos.z );
	public Vector3 ViewportToWorldPoint( Vector3 _pos ) => ScreenToWorldPoint( new Vector3( _pos.x*Screen.width, _pos.y*Screen.height, _pos.z ) );
	public Ray ScreenPointToRay( Vector3 _pos ) => new Ray( transform.position, ScreenToWorldPoint( new Vector3( _pos.x, _pos.y, 1f ) )-transform.position );
}

public record struct Ray( Vector3 origin, Vector3 direction );

public record struct RaycastHit( Vector3 point, Vector2 textureCoord, Transform transform );

public static class Physics {
	/// <summary>
	/// Treats each active object with a renderer on a masked layer as an unrotated quad of its
	/// scale, instead of using Unity's colliders.
	/// </summary>
	public static bool Raycast( Ray _ray, out RaycastHit _hit, float _maxDistance, int _layerMask ) {
		_hit = new RaycastHit();
		float nearest = float.MaxValue;
		foreach( GameObject obj in GameObject.scene.Where( o => o.activeInHierarchy && o.renderer != null && ( 1<<o.layer & _layerMask ) != 0 ) ) {
			Vector3 pos = obj.transform.position;
			Vector3 scale = obj.transform.localScale;
			float t = ( pos.z-_ray.origin.z )/_ray.direction.z;
			Vector3 p = _ray.origin+_ray.direction*t;
			Vector2 uv = new Vector2( ( p.x-pos.x )/scale.x+0.5f, ( p.y-pos.y )/scale.y+0.5f );
			if( t > 0f && t <= _maxDistance && t < nearest && uv.x >= 0f && uv.x <= 1f && uv.y >= 0f && uv.y <= 1f ) {
				nearest = t;
				_hit = new RaycastHit( p, uv, obj.transform );
			}
		}
		return _hit.transform != null;
	}
}

public static class LayerMask {
	private static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "layerUI" };
	public static int NameToLayer( string _name ) => Array.IndexOf( sNames, _name );
}

public class Texture : Object {
	public int width, height;
	protected Color32[] mPixels;

	public Color GetPixel( int _x, int _y ) => mPixels[Math.Clamp( _y, 0, height-1 )*width+Math.Clamp( _x, 0, width-1 )];
	public Color32[] GetPixels32() => mPixels;
	static Texture() {
		StbImage.stbi_set_flip_vertically_on_load( 1 );
		StbImageWrite.stbi_flip_vertically_on_write( 1 );
	}
	protected void load( byte[] _data ) {
		ImageResult img = ImageResult.FromMemory( _data, StbImageSharp.ColorComponents.RedGreenBlueAlpha );
		width = img.Width;
		height = img.Height;
		mPixels = MemoryMarshal.Cast<byte, Color32>( img.Data ).ToArray();
	}
	public override string ToString() => GetType().Name+" "+name+" "+width+"x"+height;
}

public class Texture2D : Texture {
	public Texture2D( int _width, int _height, TextureFormat _format, bool _mipChain ) {
		width = _width;
		height = _height;
		mPixels = new Color32[width*height];
	}
	public void SetPixels32( Color32[] _pixels ) => mPixels = _pixels;
	public void Apply() {}
	/// <summary>
	/// Copies nothing, so the texture keeps blank pixels, whereas Unity reads the screen here.
	/// </summary>
	public void ReadPixels( Rect _source, int _destX, int _destY ) {}
	/// <summary>
	/// Always returns true, whereas Unity returns false for data it cannot decode.
	/// </summary>
	public bool LoadImage( byte[] _data ) { load( _data ); return true; }
	public byte[] EncodeToPNG() {
		MemoryStream stream = new MemoryStream();
		new ImageWriter().WritePng( MemoryMarshal.AsBytes( mPixels.AsSpan() ).ToArray(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream );
		return stream.ToArray();
	}
}

public record struct WebCamDevice( string name, bool isFrontFacing );

public class WebCamTexture : Texture {
	public static WebCamDevice[] devices;
	public bool didUpdateThisFrame;

	public WebCamTexture( string _deviceName, int _requestedWidth, int _requestedHeight, int _requestedFPS ) => name = _deviceName;
	/// <summary>
	/// Loads one still image from the file named like the device, and didUpdateThisFrame stays true
	/// until Pause or Stop; Unity streams frames and sets that flag each frame.
	/// </summary>
	public void Play() {
		load( File.ReadAllBytes( name ) );
		didUpdateThisFrame = true;
	}
	public void Pause() => didUpdateThisFrame = false;
	public void Stop() => didUpdateThisFrame = false;
}

public class Material {
	public Color color = new Color( 1f, 1f, 1f, 1f );
	public Shader shader;
	private Dictionary<string, object> mProps = new();

	public Material( Shader _shader ) => shader = _shader;
	public Material( Material _source ) : this( _source.shader ) {
		color = _source.color;
		mProps = new Dictionary<string, object>( _source.mProps );
	}
	public Texture mainTexture { get => GetTexture( "_MainTex" ); set => SetTexture( "_MainTex", value ); }
	public Texture GetTexture( string _name ) => mProps.GetValueOrDefault( _name ) as Texture;
	public void SetTexture( string _name, Texture _tex ) => mProps[_name] = _tex;
	public void SetTextureScale( string _name, Vector2 _scale ) => mProps[_name+"_Scale"] = _scale;
	public void SetTextureOffset( string _name, Vector2 _offset ) => mProps[_name+"_Offset"] = _offset;
	public void SetVector( string _name, Vector4 _vec ) => mProps[_name] = _vec;
	public void SetFloat( string _name, float _val ) => mProps[_name] = _val;
	public override string ToString() => "color="+color+( shader == null ? "" : " shader="+shader.name )+string.Concat( mProps.Select( p => " "+p.Key+"="+p.Value ) );
}

public class Renderer : Behaviour {
	public Material material;
	internal override Component copy() {
		Renderer r = (Renderer)base.copy();
		r.material = new Material( material );
		return r;
	}
}

public class SpriteRenderer : Renderer {
	public Sprite sprite;
}

public class GUIText : Behaviour {
	public string text;
	public Vector2 pixelOffset;
}

public class Shader : Object {}

public class Sprite : Object {}

public class AudioClip : Object {}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1f;
	/// <summary>
	/// Only logs the clip, volume and delay; no sound plays.
	/// </summary>
	public void PlayDelayed( float _delay ) => Debug.Log( "sound "+clip.name+" volume "+volume+" delay "+_delay );
}

public class AsyncOperation {}

public class WaitForEndOfFrame {}

public record struct Vector2( float x, float y ) {
	public static Vector2 operator +( Vector2 _a, Vector2 _b ) => new Vector2( _a.x+_b.x, _a.y+_b.y );
	public static Vector2 operator *( Vector2 _a, float _f ) => new Vector2( _a.x*_f, _a.y*_f );
	public static Vector2 Scale( Vector2 _a, Vector2 _b ) => new Vector2( _a.x*_b.x, _a.y*_b.y );
	public override string ToString() => $"({x:F2}, {y:F2})";
}

public record struct Vector3( float x, float y, float z ) {
	public static Vector3 operator +( Vector3 _a, Vector3 _b ) => new Vector3( _a.x+_b.x, _a.y+_b.y, _a.z+_b.z );
	public static Vector3 operator -( Vector3 _a, Vector3 _b ) => new Vector3( _a.x-_b.x, _a.y-_b.y, _a.z-_b.z );
	public static Vector3 operator *( Vector3 _a, float _f ) => new Vector3( _a.x*_f, _a.y*_f, _a.z*_f );
	public static Vector3 Lerp( Vector3 _a, Vector3 _b, float _t ) => _a+( _b-_a )*_t;
	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public record struct Vector4( float x, float y, float z, float w ) {
	public static Vector4 zero => new Vector4();
	public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
}

public struct Quaternion {
	public static Quaternion identity => new Quaternion();
}

public record struct Rect( float x, float y, float width, float height );

public record struct Color( float r, float g, float b, float a ) {
	public static Color clear => new Color( 0f, 0f, 0f, 0f );
	public static implicit operator Color( Color32 _c ) => new Color( _c.r/255f, _c.g/255f, _c.b/255f, _c.a/255f );
	public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public record struct Color32( byte r, byte g, byte b, byte a );

public static class Mathf {
	public static float Pow( float _f, float _p ) => (float)Math.Pow( _f, _p );
	public static float Floor( float _f ) => (float)Math.Floor( _f );
	public static float Log( float _f, float _p ) => (float)Math.Log( _f, _p );
}

public static class Screen {
	public static int width = 1136;
	public static int height = 640;
}

public static class Time {
	public static float deltaTime = 1f/30f;
	public static int frameCount;
}

public static class Input {
	public static Vector3 mousePosition;
	public static bool isButtonDown;
	public static bool GetMouseButton( int _button ) => _button == 0 && isButtonDown;
}

public static class Debug {
	public static void Log( object _message ) => Console.WriteLine( _message );
}

public static class Application {
	public static string persistentDataPath = Path.Combine( Path.GetTempPath(), "WhaleCamera" );
	public static SystemLanguage systemLanguage => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;
	public static AsyncOperation RequestUserAuthorization( UserAuthorization _mode ) => new AsyncOperation();
}
