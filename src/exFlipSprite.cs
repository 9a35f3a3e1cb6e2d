using UnityEngine;

public class exFlipSprite : MonoBehaviour 
{
	private exSprite sprite;

	public bool flipRandomly = true;

	private void Awake()
	{
		sprite = GetComponent<exSprite>();
		if (sprite != null)
		{
			// Unless flipRandomly is off, each sprite has a 50% chance of being mirrored once, when it wakes.
			if (flipRandomly && Random.value >= 0.5f)
			{
				sprite.HFlip();
			}
		}
	}
}
