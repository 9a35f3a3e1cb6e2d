/*
 * Launches a sprite along a ballistic arc measured in screen pixels. On Awake it picks a landing
 * point, offset left or right at a fixed fraction of screen height. It then asks for a launch
 * angle that reaches that point at the given speed and gravity. A coroutine moves the
 * exScreenPosition each frame and stops once the sprite, past its peak, falls to the landing
 * height.
 */
using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour
{
	private exScreenPosition screenPosition;
	private Vector3 spawnPosition;
	private Vector2 landingTarget;
	private bool isDescending = false;
	private Vector3 velocity;
	private Vector3 lastPosition;
	
	public float gravity;
	
	/// <summary>
	/// The horizontal launch offset is the distance from the launch point the
	/// sprite should fly to. No matter if this value is negative or positive,
	/// because it will be applied randomly as negative and positive
	/// </summary>
	public float horizontalLaunchOffset;
	
	/// <summary>
	/// The speed for this projectile
	/// </summary>
	public float speed;
	
	public float screenHeightPctForLandingTarget;

	// Use this for initialization
	void Awake ()
	{
		screenPosition = GetComponent<exScreenPosition>();
		
		isDescending = false;
		
		screenHeightPctForLandingTarget = Mathf.Clamp01(screenHeightPctForLandingTarget);
		speed = Mathf.Max(float.Epsilon, speed);
		
		Launch();
	}
	
	private void Launch()
	{
		spawnPosition = Camera.main.WorldToScreenPoint(transform.position);
        screenPosition.x = spawnPosition.x;
		screenPosition.y = spawnPosition.y;
		
		float localHorizontalLaunchOffset = horizontalLaunchOffset * Utilities.randomValueIncludeNegation;
		
		// Flipping the offset's sign keeps the landing point at least 20 pixels inside the screen.
		// Example: width 800, offset 100, spawn x 700: 700 > 680, so the offset becomes -100 and
		// target x is 600.
		if (spawnPosition.x > Screen.width - localHorizontalLaunchOffset - 20.0f)
		{
			localHorizontalLaunchOffset = -Mathf.Abs(localHorizontalLaunchOffset);	
		}
		else if (spawnPosition.x < 20.0f - localHorizontalLaunchOffset)
		{
			localHorizontalLaunchOffset = Mathf.Abs(localHorizontalLaunchOffset);	
		}
		
		float endLandingTargetX = spawnPosition.x + localHorizontalLaunchOffset;
		float endLandingTargetY = screenHeightPctForLandingTarget * Screen.height;
		landingTarget = new Vector3(endLandingTargetX, endLandingTargetY, transform.position.z);
		
        float distanceX = localHorizontalLaunchOffset;
        float distanceY = ((screenHeightPctForLandingTarget * Screen.height) - spawnPosition.y);
		
		float angle1, angle2;
		MathUtilities.CalculateAngleToAchieveTarget(distanceX, distanceY, gravity, speed, out angle1, out angle2);
		
		float angle = angle1;
		// Angle1 is used unless it points below the horizontal while angle2 points above it.
		if (angle1 < 0 && angle2 > 0)
		{
			angle = angle2;
		}
		
		Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward); 
		// Scaling Vector3.one gives (speed, 1, 1), which the z-axis rotation then turns by angle
		// degrees.
		Vector3 initialVelocity = Vector3.one;
		initialVelocity.Scale(new Vector3(speed, 1.0f, 1.0f));
		velocity = rotation * initialVelocity;
		
		StartCoroutine(Integrate());
	}
	
	private IEnumerator Integrate()
	{
		while(true)
		{
			yield return null;
			
			velocity.y += gravity * Time.deltaTime;
			
			screenPosition.x += velocity.x * Time.deltaTime;
			screenPosition.y += velocity.y * Time.deltaTime;

			// The landing check starts only after y has dropped once, so a target above the spawn
			// point does not stop the rise; the sprite stops where it is, without snapping to the
			// target.
			if (isDescending == true)
			{
				if (screenPosition.y <= landingTarget.y)
				{
					isDescending = false;
					StopAllCoroutines();
					break;
				}
			}
			else
			{
				if (screenPosition.y < lastPosition.y)
				{
					isDescending = true;
				}
			}
			
			lastPosition.x = screenPosition.x;
			lastPosition.y = screenPosition.y;
		}
	}
	
	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			Vector3 gizmoPosition = Camera.main.ScreenToWorldPoint(landingTarget);
			
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(gizmoPosition, 50.0f);
		}
		
		
	}
}
