/*
 * Shows frames per second on the UILabel of the same GameObject, optionally prefixed by the loaded
 * level name. The label is tinted red below 20, yellow below 30, green below 40 and white
 * otherwise.
 */
using UnityEngine;

#pragma warning disable 109	// remove keyword new warning

public class FPSCounter : MonoBehaviour
{
	#region Member Variables
	
	public float updateInterval = 0.5f;
	
	#endregion //Member Variables

	#region Private Memeber Variables
	
	private UILabel label;
	private float lastInterval;
	private int frames;
	
	private float fps;

	public bool showLevelName = false;
	
	#endregion //Private Member Variables

	#region MonoBehaviour

	void Start()
	{
		label = GetComponent<UILabel>();

		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	void Update()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		
		// Counts frames over at least updateInterval of real time, so time scale has no effect: 30
		// frames in 0.5 s gives 60. The text is rewritten every frame, but fps changes only here.
		if (timeNow > lastInterval + updateInterval)
		{
			fps = frames / (timeNow - lastInterval);
			frames = 0;
			lastInterval = timeNow;

			// Change color based on fps
			if (fps < 20)
			{
				label.color = Color.red;
			}
			else if (fps < 30)
			{
				label.color = Color.yellow;
			}
			else if (fps < 40)
			{
				label.color = Color.green;
			}
			else
			{
				label.color = Color.white;
			}
		}
		

		label.text = (showLevelName ? Application.loadedLevelName : string.Empty) + " " + fps.ToString("f2");
	}
	
	#endregion //MonoBehaviour
}
