/*
 * Counts frames over each DeltaTime window and shows frames per second in a box drawn in an
 * 853×476 virtual layout scaled by GUISizer.
 */
using UnityEngine;

public class FpsMeter : MonoBehaviour {

    private float FPSTimmer;

    private float Fps;
    public float DeltaTime = 1;
    private float FpsDelta = 1;

    private int FpsToView;

    private float sW;
    private float sH;

    // Use this for initialization
    void Start()
    {
        sW = 853f;
        sH = 476f;

        FpsDelta = 1 / DeltaTime;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Each frame adds 1 / DeltaTime, so the total is always per second. With DeltaTime 0.5, 30
        // frames sum to 60.
        Fps += FpsDelta;
        FPSTimmer += Time.deltaTime;

        if (FPSTimmer >= DeltaTime)
        {
            FpsToView = (int)Fps;
            Fps = 0;
            FPSTimmer = 0;
        }
	}

    void OnGUI()
    {
		GUISizer.BeginGUI(sW, sH);
		
        GUI.Box(new Rect(0.45f * sW, 0.01f * sH, 0.1f * sW, 0.07f * sH), "Fps: " + FpsToView.ToString());
		
		GUISizer.EndGUI();
    }
}
