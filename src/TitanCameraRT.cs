/*
 * Renders the camera once into a new 512x512 texture and saves it as a PNG named after the titan's
 * uid. Capture starts the render; Unity then calls OnPostRender, which reads the pixels back.
 */
using UnityEngine;

public class TitanCameraRT : MonoBehaviour {
	public Titan titan;
	public RenderTexture virtualPhoto;
	private RenderTexture tempRT;

	public void Capture() {
		int resWidth = 512;

		tempRT = new RenderTexture(resWidth, resWidth, 24);
		GetComponent<Camera>().targetTexture = tempRT;
		RenderTexture.active = tempRT;
		GetComponent<Camera>().Render();
	}

	void OnPostRender() {
		int resWidth = 512;
		Texture2D screenShot = new Texture2D(resWidth, resWidth, TextureFormat.RGB24, false);
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resWidth), 0, 0);
		RenderTexture.active = null; // added to avoid errors 
		GetComponent<Camera>().targetTexture = null; // added to avoid errors 
		if (tempRT != null) {
			Destroy(tempRT);
			tempRT = null;
		}

		byte[] bytes = screenShot.EncodeToPNG ();
		Destroy(screenShot);
		Debug.Log(Application.persistentDataPath);
		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/t" + titan.uid + ".png", bytes);
		// Disabling the camera stops its per-frame renders from rewriting the file.
		GetComponent<Camera>().enabled = false;
	}
}
