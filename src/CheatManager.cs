/*
 * Debug keys change TimeManager.GlobalTimeScale: comma, period and slash slow it to 0.3, 0.1 and
 * 0, and M and N speed it up to 3 and 10. Start disables the component, so none of this runs until
 * something enables it.
 */
using UnityEngine;

#pragma warning disable 109	// remove keyword new warning


public class CheatManager : MonoBehaviour {

    #region MonoBehaviour

    void Start() {
        // Start disabled so the scene manager can exist just for hosting the CheatManager
        enabled = false;
    }

	void Update () {
        //   __________________________________________
        //  /\		    |                 |             \
        // |  |       slowmo          real time         |
        //  \/___________|_________________|_____________/
		if (Input.GetKeyDown(KeyCode.Comma)) {
			ToggleTimeScale(0.3f);
		}

		if (Input.GetKeyDown(KeyCode.Period)) {
			ToggleTimeScale(0.1f);
		}

		if (Input.GetKeyDown(KeyCode.Slash)) {
			ToggleTimeScale(0.0f);
		}

		if (Input.GetKeyDown(KeyCode.M)) {
			ToggleTimeScale(3.0f);
		}

		if (Input.GetKeyDown(KeyCode.N)) {
			ToggleTimeScale(10.0f);
		}
    }

    #endregion //MonoBehaviour

    #region Member Functions

    private void ToggleTimeScale(float timeScale) {
		// Pressing the key of the active scale again restores 1, while any other key switches
		// straight to its own scale.
		if (TimeManager.GlobalTimeScale == timeScale)
		{
			TimeManager.GlobalTimeScale = 1.0f;
		}
		else
		{
			TimeManager.GlobalTimeScale = timeScale;
		}
	}

    #endregion //Member Functions
}
