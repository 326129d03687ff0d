using UnityEngine;

/// <summary>
/// Use GUISizer to see GUI elements in the same size and position across screen resolutions.
/// </summary>
public static class GUISizer
{
	static float w; //width of the GUI last time the scale was updated
    static float h; //height
    static float aspect; //and aspect ratio
    static float scale; //and scale

    static Matrix4x4 curMat; //GUI matrix when we entered the Begin/End block
    static Matrix4x4 m = new Matrix4x4(); //temporary matrix for the scale we're using

    //Call at the start of your OnGUI function
    public static void BeginGUI(float wid, float heig)
    {
        curMat = GUI.matrix;

		// The matrix is rebuilt only when the screen size changes, so a later call with another
		// wid or heig reuses the old scale.
		if(w!=Screen.width || h!=Screen.height)
		{
			w = Screen.width;
			h = Screen.height;

			// Axes scale independently, so the aspect ratio is not kept. For example, 1920/853 is
			// about 2.25 on x while 1080/476 is about 2.27 on y.
			Vector2 sc = new Vector2(Screen.width/wid, Screen.height/heig);
	        m.SetTRS(Vector3.zero, Quaternion.identity, new Vector3(sc.x, sc.y, 1f));
		}

        // Calls must be paired with EndGUI in the same OnGUI, since it restores the matrix saved
        // here; nesting overwrites curMat.
        GUI.matrix = m;
    }

    //Call at the end of your OnGUI function
    public static void EndGUI()
    {
        GUI.matrix = curMat;
    }
}
