/*
 * Each frame, turns off the listed colliders while any monitored tween is active and turns them
 * back on once none are. Null tweens are skipped.
 */
using UnityEngine;

public class DisableCollidersForTween : MonoBehaviour
{
	public PennerTween[] tweensToMonitor;

	public Collider[] collidersToDisable;

	private void Update()
	{
		bool anyActive = false;
		foreach (PennerTween pennerTween in this.tweensToMonitor)
		{
			if (pennerTween != null && pennerTween.isActive)
			{
				anyActive = true;
				break;
			}
		}
		foreach (Collider collider in this.collidersToDisable)
		{
			if (collider.enabled != !anyActive)
			{
				collider.enabled = !anyActive;
			}
		}
	}
}
