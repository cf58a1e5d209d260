/*
 * Converts points, sizes and rectangles between screen, viewport and world space through a camera
 * at a given depth.
 */
using UnityEngine;

public class TmUtils {
	public static float GetDistanceFromCameratoPlane( Camera _cam, Vector3 _pos ) {
		return _cam.WorldToScreenPoint( _pos ).z;
	}
	public static Vector3 GetPosOnGUI( Camera _cam, float _dist, Vector2 _pos ) {
		return _cam.ViewportToWorldPoint( new Vector3( _pos.x, _pos.y, _dist ) );
	}
	/// <summary>
	/// Returns the world size of a viewport extent as the difference of its corner from the
	/// viewport origin.
	/// </summary>
	public static Vector2 GetScaleOnGUI( Camera _cam, float _dist, Vector2 _size ) {
		Vector3 size = GetPosOnGUI( _cam, _dist, _size )-GetPosOnGUI( _cam, _dist, new Vector2( 0f, 0f ) );
		return new Vector2( size.x, size.y );
	}
	public static Rect ScreenToWorldRect( Camera _cam, Rect _rect, float _dist ) {
		Vector3 min = _cam.ScreenToWorldPoint( new Vector3( _rect.x, _rect.y, _dist ) );
		Vector3 max = _cam.ScreenToWorldPoint( new Vector3( _rect.x+_rect.width, _rect.y+_rect.height, _dist ) );
		return new Rect( min.x, min.y, max.x-min.x, max.y-min.y );
	}
	/// <summary>
	/// When (_aspM &gt; _aspS) differs from _isInner, the offset goes on x as _aspM/_aspS-1;
	/// otherwise it goes on y as _aspS/_aspM-1. E.g. 2 and 1.5 give (0.33, 0) with false and (0,
	/// -0.25) with true.
	/// </summary>
	public static Vector2 toFixRectOfs( float _aspM, float _aspS, bool _isInner ) {
		if( ( _aspM > _aspS ) != _isInner ) {
			return new Vector2( _aspM/_aspS-1f, 0f );
		}
		return new Vector2( 0f, _aspS/_aspM-1f );
	}
}
