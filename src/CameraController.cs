/*
 * Moves the camera between its scene position and a menu framing. Start records the scene position
 * and orthographic size as defaults and can jump straight to the menu framing. MoveCamera then
 * loops forever, and every 0.1 seconds it picks a target from the focused game state; menu-like
 * states get the corrected menu position and size. Moves are eased along the curves, hold still
 * while a CameraShake is shaking, and stop when the focused state changes.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour 
{
	public bool startInMenu = true;
	public float moveSpeed = 2;
	public Vector3 menuPos;
	public AnimationCurve positionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	/// <summary>
	/// Maps camera aspect to the menu orthographic size: an aspect of 1 gives 350 and 1.8 gives
	/// 170. Before Start it assumes an aspect of 1.3.
	/// </summary>
	public AnimationCurve menuOrthographicSizeForAspect = new AnimationCurve(new Keyframe(1f, 350), new Keyframe(1.8f, 170));
	public AnimationCurve sizeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

	Vector3 defaultPos;
	float defaultOrthographicSize;
	float menuOrthographicSize
	{
		get { return menuOrthographicSizeForAspect.Evaluate(cameraCached == null ? 1.3f : cameraCached.aspect); }
	}
	Camera cameraCached;
	Transform transformCached;
	CameraShake cameraShakeCached;

	// Use this for initialization
	void Start ()
	{
		cameraCached = camera;
		transformCached = transform;
		cameraShakeCached = GetComponent<CameraShake>();

		defaultPos = transformCached.position;
		defaultOrthographicSize = cameraCached.orthographicSize;

		if(startInMenu)
		{
			transformCached.position = correctedMenuPos;
			cameraCached.orthographicSize = menuOrthographicSize;
		}

		StartCoroutine(MoveCamera());
	}

	/// <summary>
	/// Keeps the camera in the correct position, based on game states.
	/// </summary>
	IEnumerator MoveCamera()
	{
		while(true)
		{
			Vector3 targetPos = defaultPos;
			float targetSize = defaultOrthographicSize;
			eGameStateType currentGST = GameStateManager.GetFocusedGameStateType();

			if(currentGST == eGameStateType.MainMenu || currentGST == eGameStateType.Title || currentGST == eGameStateType.HighScore || currentGST == eGameStateType.ChallengeOptions)
			{
				targetPos = correctedMenuPos;
				targetSize = menuOrthographicSize;
			}

			// don't allow the size to be bigger
			targetSize = Mathf.Min(defaultOrthographicSize, targetSize);

			// move if not already at target
			if (transformCached.position != targetPos || cameraCached.orthographicSize != targetSize)
			{
				float t = 0;
				eGameStateType initiatingGST = GameStateManager.GetFocusedGameStateType();
				Vector3 startPos = transformCached.position;
				float startSize = cameraCached.orthographicSize;

				// The move ends when the camera lands exactly on target or when the focused state
				// changes. The outer loop then picks a new target.
				while ((transformCached.position != targetPos || cameraCached.orthographicSize != targetSize) && GameStateManager.GetFocusedGameStateType() == initiatingGST)
				{
					if (cameraShakeCached == null || !cameraShakeCached.IsShaking)
					{
						transformCached.position = Vector3.Lerp(startPos, targetPos, positionCurve.Evaluate(t));
						cameraCached.orthographicSize = Mathf.Lerp(startSize, targetSize, sizeCurve.Evaluate(t));
						// With moveSpeed 2 and the default curves, the move takes about half a
						// second. t does not advance while shaking, so the shake is not
						// overwritten.
						t += Time.deltaTime * moveSpeed;
					}

					yield return null;
				}
			}

			yield return new WaitForSeconds(.1f);
		}
	}

	Vector3 correctedMenuPos
	{
		// Scales the menu x by default size over menu size. With a default size of 300 and a menu
		// size of 170, x becomes about 1.76 times menuPos.x.
		get { return new Vector3(menuPos.x * defaultOrthographicSize / menuOrthographicSize, menuPos.y, menuPos.z); }
	}
}
