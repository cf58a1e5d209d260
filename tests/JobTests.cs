/*
 * Drives the app headlessly and checks what it prints. The run helper redirects console output,
 * points persistent data at a fresh temp folder, builds a scene from camera image files, feeds it
 * semicolon-separated commands, quits, and returns the log. Any run whose log mentions an
 * exception or "no receiver" fails. Tests set global state first, namely the PluginSub access flag
 * and the UI culture, and run reads it.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class JobTests {
	private static string run( string _commands, params string[] _cameras ) {
		StringWriter output = new StringWriter();
		// Output is redirected before the scene is built, so logging from setup is captured along
		// with logging from commands.
		Console.SetOut( output );
		// Each run gets a new empty folder, so saved image counts start at zero.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Scene.build( _cameras );
		foreach( string line in _commands.Split( ';' ) ) {
			Scene.run( line );
		}
		// Quitting before the log is read puts shutdown logging, such as the torch switching off,
		// into the checked text.
		MonoBehaviour.Quit();
		Assert.DoesNotMatch( "Exception|no receiver", output.ToString() );
		return output.ToString();
	}

	[Theory]
	[InlineData( "show", "size=1136x852", "_MainTex=WebCamTexture data/back.png 640x480" )]
	[InlineData( "hold 900 300;show", "852 color=RGBA(1.000, 0.000, 0.000, 1", "pointWave(Clone) pos=(-2.02, 0.00, 10.00) size=120x120 color=RGBA(1.000, 0.000, 0.000, 0.3" )]
	[InlineData( "tap 900 300;tap iconSettings;show", "cursor pos=(5.99, -0.36, 9.90)", "852 color=RGBA(0.000, 0.000, 1", "!pointWave" )]
	[InlineData( "tap iconPause;show;hold 900 300;tap iconPause;show", "_MainTex=Texture2D  640x480", "sprite=pause1", "17x17 hidden", "852 color=RGBA(0.000, 0.000, 1", "sprite=pause0" )]
	[InlineData( "tap iconRay;show;tap iconRay", "iconRayObj\ntorch on", "sprite=light1", "iconRayObj\ntorch off", "OnDestroy\ntorch off" )]
	[InlineData( "tap iconCamFlip;show", "shader=shader1", "sprite=shader1" )]
	[InlineData( "tap iconSettings;show;tap iconSettings;show", "bottomUIBase pos=(3.59, -4.5", "bottomUIBase pos=(3.59, -2.8" )]
	[InlineData( "tap iconShutter;show", "size=1136x640", "_MainTex=Texture2D  1136x640", "!iconShutter pos" )]
	[InlineData( "tap iconShutter;tap trashCanIcon;show", "sound se1", "!camera roll", "iconShutter pos", "!pic pos" )]
	[InlineData( "tap iconShutter;tap shareIcon", "share sheet: PNG image" )]
	[InlineData( "send mainTex SM_setAspect true;send mainTex SM_setContrast 0.5;send mainTex SM_setTransparency 0.5;send mainTex SM_setObjTex data/front.png;show", "size=853x640", "_Pow=64.5", "_Contrast=0.55", "_ObjTex=Texture2D data/front.png 480x640" )]
	[InlineData( "send srcTexCtrl SM_camFlip;show", "_MainTex=WebCamTexture data/front.png 480x640", "_Flip=(1.0, 0.0, 0.0, 0.0)" )]
	public void jobPrintsItsResult( string _commands, params string[] _expected ) {
		string output = run( _commands, "data/back.png", "data/front.png" );
		foreach( string text in _expected ) {
			// A leading "!" means the text must be absent: "!pointWave" passes only when the
			// output lacks "pointWave", since true != false.
			Assert.True( text.StartsWith( "!" ) != output.Contains( text.TrimStart( '!' ) ), text );
		}
	}

	[Fact]
	public void cameraRollSavesOnlyWithAccess() {
		foreach( bool granted in new bool[] { false, true } ) {
			PluginSub.isCameraRollGranted = granted;
			Assert.Equal( granted, run( "tap iconShutter;tap camRollIcon;show", "data/back.png" ).Contains( "sound se0" ) );
			// The folder is recreated per run, so exactly one PNG exists only when access was
			// granted.
			Assert.Equal( granted ? 1 : 0, Directory.GetFiles( Application.persistentDataPath, "*.png", SearchOption.AllDirectories ).Length );
		}
	}

	[Fact]
	public void waterMarkFollowsSystemLanguage() {
		CultureInfo.CurrentUICulture = new CultureInfo( "en-US" );
		Assert.Contains( "text=#WhaleCamera at", run( "show" ) );
		CultureInfo.CurrentUICulture = new CultureInfo( "ja-JP" );
		Assert.Contains( "text=#くじらカメラ at (1079.20, 12.80)", run( "show" ) );
	}

	[Fact]
	public void noCameraStartsNothing() {
		// With no camera files passed, no main texture is ever printed, even after a tap and a
		// pause.
		Assert.DoesNotContain( "_MainTex", run( "tap 568 320;tap iconPause;show" ) );
	}
}
