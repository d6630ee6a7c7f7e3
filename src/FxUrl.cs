/*
 * Opens url in a new browser window, through page script in a WebGL build and through
 * Application.OpenURL on every other platform.
 */
using UnityEngine;

public class FxUrl : MonoBehaviour 
{
	public string url = "http://www.shooter.example";

	public void Hit(){
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			// A null url becomes empty, and backslashes and single quotes are escaped so the
			// address stays inside the single-quoted script string.
			string escapedUrl = (url ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
			Application.ExternalEval("window.open('"+escapedUrl+"','_blank')");
		} 
		else {
			Application.OpenURL(url);
		}
	}
}
