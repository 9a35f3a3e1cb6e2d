using UnityEngine;

public class BloodEffect : ParticleSelfDestruct 
{
	/// <summary>
	/// The object that receives all the blood splattered by the enemy.
	/// </summary>
	public Transform groundPlane;
	
	/// <summary>
	/// Shared by all instances. Unity's == treats a destroyed transform as null, so it is looked up
	/// again after a scene reload.
	/// </summary>
	static Transform groundTransform = null;
	
	private Color _color;

	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// cache the ground transform since it's the same everywhere
		if(groundTransform == null)
		{
			// If no object is tagged Ground, reading .transform throws.
			groundTransform = GameObject.FindGameObjectWithTag("Ground").transform;
		}
		
		// copy floor position
		groundPlane.transform.position = groundTransform.position;
	}
	
	/// <summary>
	/// Sets only the particles' start colour; the color property is left unchanged.
	/// </summary>
	public void SetColor(Color c)
	{
		for(int i = 0; i < particleSystemRefs.Length;++i)
		{
			particleSystemRefs[i].startColor = c;
		}
	}
}
