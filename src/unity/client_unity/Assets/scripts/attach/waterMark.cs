/*
 * Sets a GUIText label to one of two texts, chosen by the system language, and offsets it to 95%
 * of the screen width and 2% of its height.
 */
using UnityEngine;

public class waterMark : MonoBehaviour {
	private const bool IS_FREE_VERSION = true;
	public Camera tgtCamera;
	
	void Start () {
		GUIText waterMarkText = gameObject.GetComponent<GUIText>();
		if( Application.systemLanguage == SystemLanguage.Japanese ) {
			waterMarkText.text = "#くじらカメラ";
		}
		else {
			waterMarkText.text = "#WhaleCamera";
		}
		waterMarkText.pixelOffset = new Vector2( Screen.width*0.95f, Screen.height*0.02f );
		waterMarkText.enabled = true;
	}
	
	void Update () {
	}
}
