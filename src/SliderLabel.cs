using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

public class SliderLabel : MonoBehaviour 
{
	private UILabel myLabel;
	public string labelFormat = "Color %c";
	
	private void Awake()
	{
		myLabel = GetComponent<UILabel>();
	}

	// called by UI slider EventDelegate when we change the slider value
	public void OnSliderChange(float newValue)
	{
		// A value of 0.456 shows as "Color 46" with the default format.
		string newLabelText = labelFormat.Replace("%c", (Mathf.RoundToInt(newValue * 100)).ToString());
		
		if(myLabel != null)
		{
			myLabel.text = newLabelText;
		}
	}
}
