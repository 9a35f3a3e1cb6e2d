using UnityEngine;

//This script hides the object it is attached to on Awake, unless the current GameState is in desiredGameStates

[AddComponentMenu("GameUI/HideOnAwake")]
public class UIHideOnAwake : MonoBehaviour 
{
	public eGameStateType[] desiredGameStates;

	void Awake () 
	{
		bool isDesiredState = false;
		// The state is checked once, at Awake. An empty desiredGameStates always deactivates the
		// object.
		for(int i = 0; i < desiredGameStates.Length; i++)
		{
			if(desiredGameStates[i] == GameStateManager.GetFocusedGameStateType())
			{	
				isDesiredState = true;
				break;
			}
		}
		NGUITools.SetActive(gameObject, isDesiredState);
	}
}
