/*
 * Shows how a target colour is built from its red, green and blue inputs. Each nonzero channel
 * becomes a named swatch looked up in the colour map, prefixed with Dark for values of 0.5 or
 * less. The two-input or three-input layout is then switched on to match the count.
 */
using UnityEngine;

public class ColorSumController : MonoBehaviour
{
	public UISprite[] inputColors;
	public UISprite colorSum;
	public GameObject threeColorRoot;
	public GameObject twoColorRoot;
	public GameObject commonRoot;

	public void SetTargetColor(ColorMap.ColorPair colorPair)
	{
		int numInputColors = 0;
		for(int i = 0; i < 3; i++)
		{
			if(colorPair.input[i] > 0.0f)
				++numInputColors;
		}

		// Slots fill from the top index down: three inputs write slots 2, 1, 0 in red, green, blue
		// order, and two inputs write slots 1 and 0.
		int inputColorIndex = (numInputColors > 2) ? 2 : 1;

		for(int i = 0; i < 3; i++)
		{
			if(colorPair.input[i] > 0.0f)
			{
			    string colorName = string.Empty;

			    switch(i)
				{
				default:
						colorName = "Red";
				    break;

				case 1:
						colorName = "Green";
				    break;

				case 2:
						colorName = "Blue";
				    break;
				}

			    if(colorPair.input[i] <= 0.5f)
					colorName = "Dark " + colorName;
			
			    ColorMap.ColorPair newColorPair = GameRoot.ColorMapping.FindColorPairByName(colorName);
			    if(newColorPair != null)
				{
				    inputColors[inputColorIndex--].color = newColorPair.RenderColor;
				}
			}
			colorSum.color = colorPair.RenderColor;
		}

		switch(numInputColors)
		{
		case 2:
		{
			commonRoot.SetActive(true);
			twoColorRoot.SetActive(true);
			threeColorRoot.SetActive(false);
		    }
			break;

		case 3:
		{
			commonRoot.SetActive(true);
			twoColorRoot.SetActive(false);
			threeColorRoot.SetActive(true);
		    }
			break;

		// With one input or none, every root is hidden.
		default:
			commonRoot.SetActive(false);
			twoColorRoot.SetActive(false);
			threeColorRoot.SetActive(false);
			break;
		}
	}
}
