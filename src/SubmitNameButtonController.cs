/*
 * Passes its configured submitScoreResult to the name entry controller when clicked while its
 * UIButton is enabled; Escape acts as a click only when the result is PlayAgain.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/SubmitNameButtonController")]
public class SubmitNameButtonController : MonoBehaviour
{
	public SubmitScoreResult submitScoreResult;

	public NameEntryController nameEntryController = null;

	void Update()
	{
		if(submitScoreResult == SubmitScoreResult.PlayAgain && Input.GetKeyDown(KeyCode.Escape))
		{
			OnClick();
		}
	}

	void OnClick()
	{
		if(GetComponent<UIButton>().enabled)
		{
			nameEntryController.OnSubmit(submitScoreResult);
		}
	}
}
