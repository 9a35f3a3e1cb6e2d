/*
 * Holds a count, reset in Awake to defaultNumber (100 by default).
 */
using UnityEngine;

public class Health : MonoBehaviour
{
	private int _number;

	public int defaultNumber = 100;

	public int number
	{
		get
		{
			return this._number;
		}
		set
		{
			this._number = value;
		}
	}

	private void Awake()
	{
		this.number = this.defaultNumber;
	}
}
