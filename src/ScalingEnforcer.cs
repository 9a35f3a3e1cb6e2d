/*
 * Fits the game camera and the UI to the screen, in edit mode and in play, by checking the
 * camera's height-to-width ratio on start, every frame and on focus. When the ratio changes, the
 * orthographic size becomes ratio × 760, keeping the visible width at 1520 units. At 1920×1080 the
 * size is 427.5, the UI height is max(500, 427) = 500, and the camera sits 760 right of and 427.5
 * above the game view.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/ScalingEnforcer")]
[ExecuteInEditMode]
public class ScalingEnforcer : MonoBehaviour 
{
	public exSpriteMng exCamera;
	public GameObject exGameView;
	public UIRoot uiRoot;
	public UICamera uiCamera;
	public Transform relativeToUITransform;
	public int minimumUIHeight = 500;
	
	private float lastAspectRatio;
	
	void Start()
	{
		Enforce();
	}
	
	void Update()
	{
		Enforce();
	}
	
	void OnApplicationFocus()
	{
		Enforce();
	}
	
	void Enforce()
	{
		float currentAspectRatio = exCamera.camera.pixelHeight / (float)exCamera.camera.pixelWidth;
		if(lastAspectRatio != currentAspectRatio && Screen.width > 1 && Screen.height > 1)
		{
			if(exGameView != null && relativeToUITransform != null && uiCamera != null && uiRoot != null)
			{
				exCamera.camera.orthographicSize = currentAspectRatio * 760f;
				uiRoot.manualHeight = Mathf.Max(minimumUIHeight, (int)exCamera.camera.orthographicSize);
				
				exCamera.camera.transform.SetX(exGameView.transform.position.x + (exCamera.camera.orthographicSize / currentAspectRatio));
				exCamera.camera.transform.SetY(exGameView.transform.position.y + exCamera.camera.orthographicSize);
				
				// Stored only after a full update, so with references missing the check runs again
				// every frame.
				lastAspectRatio = currentAspectRatio;
			}
		}
	}
}
