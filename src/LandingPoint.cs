/*
 * Marks a spot where flying creatures can land. The editor sphere's color shows its kind: magenta
 * for both flags, blue for cheering-only, red for starting, green for neither.
 */
using System;
using UnityEngine;

public class LandingPoint : MonoBehaviour
{
	public bool cheeringOnly;

	public bool startingPoint;

	[NonSerialized]
	public bool occupied;

	private void OnDrawGizmos()
	{
		if (this.cheeringOnly && this.startingPoint)
		{
			Gizmos.color = Color.magenta;
		}
		else if (this.cheeringOnly)
		{
			Gizmos.color = Color.blue;
		}
		else if (this.startingPoint)
		{
			Gizmos.color = Color.red;
		}
		else
		{
			Gizmos.color = Color.green;
		}
		Gizmos.DrawSphere(base.transform.position, 10f);
	}
}
