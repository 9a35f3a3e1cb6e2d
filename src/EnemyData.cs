/*
 * Holds one tunable attack range, 150 by default.
 */
using UnityEngine;

class EnemyData : MonoBehaviour 
{
	public float attackRange = 150f;
}
