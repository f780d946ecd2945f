/*
 * Draws frame time and frames per second in the top right corner while ShowFPSCounter is set, with
 * the font sized to 3% of the screen height.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	float deltaTime = 0.0f;
    public bool ShowFPSCounter = false;

	void Update ()
	{
        if(!ShowFPSCounter)
            return;

		// Moves the average a tenth of the way toward each frame's time: from 0.016 s, a 0.026 s
		// frame gives 0.017 s.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI ()
	{
        if(!ShowFPSCounter)
            return;

        int w = Screen.width, h = Screen.height;
		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(-10, 10, w, h * 3 / 100);

		style.alignment = TextAnchor.UpperRight;
		style.fontSize = h * 3 / 100;
		style.normal.textColor = new Color (0.0f, 1.0f, 0.5f, 1.0f);

		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

		GUI.Label(rect, text, style);
	}
}
