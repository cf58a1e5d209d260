// Stand-in for the phone's native plugin: the torch and the share sheet print, the camera roll is a folder.
using System.IO;
using UnityEngine;

public static class PluginSub {
	public static bool isCameraRollGranted = true;
	public static bool isTorchOn;

	public static void SetTorch( bool _isOn ) {
		isTorchOn = _isOn;
		Debug.Log( "torch "+( _isOn ? "on" : "off" ) );
	}
	public static bool CheckCameraRollAccess() {
		return isCameraRollGranted;
	}
	public static void SaveToCameraRoll( byte[] _png ) {
		string dir = Directory.CreateDirectory( Path.Combine( Application.persistentDataPath, "CameraRoll" ) ).FullName;
		string path = Path.Combine( dir, "IMG_"+Directory.GetFiles( dir ).Length+".png" );
		File.WriteAllBytes( path, _png );
		Debug.Log( "camera roll: saved "+path );
	}
	public static void ShareImage( byte[] _png ) {
		Debug.Log( "share sheet: PNG image, "+_png.Length+" bytes" );
	}
}
