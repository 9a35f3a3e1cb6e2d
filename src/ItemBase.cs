/*
 * Drives a tossed item. Initialize sets up the toss and starts MonitorDespawn, which flies the
 * item along an arc, can pulse it, fades it, and destroys it if it was not gathered. Gathering
 * hides the sprite and stops the trail. Activate makes the item the player's active item and
 * removes it from the inventory. Subclasses override the virtual hooks. The shared count label is
 * found by tag and cached once it is found.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemBase : MonoBehaviour
{
	private static UILabel _itemCountLabel;

	private bool _gathered;

	public ParticleSystem trailPrefab;

	public float tossFlips;

	public float tossDuration = 1f;

	public float minOpacity = 0.33f;

	protected Vector3 spawnPos;

	protected Vector3 landingPos;

	protected float heightDist;

	protected bool used;

	protected exSprite sprite;

	protected ParticleSystem trail;

	public ItemType itemType { get; protected set; }

	public bool fadesToAutodestroy { get; set; }

	public bool pulseOnLand { get; set; }

	public static UILabel itemCountLabel
	{
		get
		{
			if (_itemCountLabel == null)
			{
				GameObject labelObject = GameObject.FindGameObjectWithTag("InventoryCount");
				if (labelObject != null)
				{
					_itemCountLabel = labelObject.GetComponent<UILabel>();
				}
			}
			return _itemCountLabel;
		}
	}

	public bool gathered
	{
		get
		{
			return this._gathered;
		}
		set
		{
			this._gathered = value;
			if (this.sprite != null)
			{
				this.sprite.enabled = !this._gathered;
			}
			if (this._gathered && this.trail != null)
			{
				this.trail.Stop();
			}
		}
	}

	public bool WasUsed
	{
		get
		{
			return this.used;
		}
	}

	public Color renderColor { get; protected set; }

	public Color inputColor { get; protected set; }

	protected virtual void Awake()
	{
		this.renderColor = this.inputColor = Color.white;
		this.gathered = false;
		this.pulseOnLand = false;
		this.fadesToAutodestroy = true;
	}

	public virtual bool CanUseItem()
	{
		// Use is allowed only while the player's health is above zero and no active item blocks
		// other items.
		return GameRoot.PlayerMain.health.number > 0 && (GameRoot.PlayerMain.activeItem == null || !GameRoot.PlayerMain.activeItem.PreventsUseOfOtherItems());
	}

	public virtual bool PreventsUseOfOtherItems()
	{
		return false;
	}

	public virtual void Initialize(Vector3 spawnPosition, Vector3 landingPosition, float maxWorldHeight)
	{
		this.sprite = base.GetComponentInChildren<exSprite>();
		this.sprite.enabled = true;
		// Both ends are put at depth 10 so the toss stays on one plane.
		spawnPosition.z = (landingPosition.z = 10f);
		this.spawnPos = spawnPosition;
		base.transform.position = this.spawnPos;
		// The arc's height is measured from this toss's landing point.
		this.heightDist = maxWorldHeight - landingPosition.y;
		this.landingPos = landingPosition;
		// Easy mode always turns pulsing on; a value already true is kept.
		if (!this.pulseOnLand && GameStateManager.IsActive(eGameStateType.Easy))
		{
			this.pulseOnLand = true;
		}
		base.StartCoroutine(this.MonitorDespawn());
	}

	private IEnumerator MonitorDespawn()
	{
		ParticleSystem trailParticles = null;
		if (this.trailPrefab != null)
		{
			this.trail = (UnityEngine.Object.Instantiate(this.trailPrefab, base.transform.position + new Vector3(0f, 0f, -1f), Quaternion.identity) as ParticleSystem);
			this.trail.transform.parent = base.transform;
			trailParticles = this.trail.particleSystem;
		}
		// Starting one frame below zero places the item exactly at spawnPos on the first pass.
		float t = -Time.deltaTime;
		float duration = this.tossDuration;
		while (t < duration)
		{
			t += Time.deltaTime;
			float pct = Mathf.Clamp01(t / duration);
			// The term 1-4(pct-0.5)^2 is 0 at both ends and 1 halfway, so the item peaks
			// heightDist above the straight path; for example, pct 0.25 gives 0.75 of it.
			base.transform.position = new Vector3(Mathf.Lerp(this.spawnPos.x, this.landingPos.x, pct), Mathf.Lerp(this.spawnPos.y, this.landingPos.y, pct) + (1f - 4f * (pct - 0.5f) * (pct - 0.5f)) * this.heightDist, this.spawnPos.z);
			// Spins through tossFlips full turns; 1.5 flips ends at 540 degrees.
			Utilities.SetZRotation(base.transform, Mathf.Lerp(0f, this.tossFlips * 360f, pct));
			yield return null;
		}
		if (this.pulseOnLand)
		{
			base.StartCoroutine(this.PulseItem_Coroutine());
		}
		if (this.fadesToAutodestroy)
		{
			if (GameStateManager.IsActive(eGameStateType.Easy))
			{
				// Easy mode keeps the item fully visible for three extra seconds before fading.
				yield return new WaitForSeconds(3f);
			}
			float fadeTime = 2f;
			t = -Time.deltaTime;
			while (t < fadeTime)
			{
				t += Time.deltaTime;
				float pct = Mathf.Clamp01(t / fadeTime);
				// Squaring pct keeps opacity high early and speeds the fade late. Opacity ends at
				// minOpacity, not zero.
				float opacity = Mathf.SmoothStep(1f, this.minOpacity, pct * pct);
				Color newColor = this.sprite.color;
				newColor.a = opacity;
				this.sprite.color = newColor;
				// Emission stops once the remaining fade time is shorter than a particle's
				// lifetime, so the last particles expire near the fade's end.
				if (trailParticles != null && trailParticles.enableEmission && fadeTime - t < trailParticles.startLifetime)
				{
					trailParticles.enableEmission = false;
				}
				yield return null;
			}
		}
		if (this.trail != null)
		{
			this.trail.Stop();
		}
		if (!this.gathered && this.fadesToAutodestroy)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		yield break;
	}

	private IEnumerator PulseItem_Coroutine()
	{
		TweenScale scale = TweenScale.Begin(base.gameObject, 0.15f, Utilities.scaled(new Vector3(1.1f, 1.1f, 1.1f), base.gameObject.transform.localScale));
		scale.style = UITweener.Style.PingPong;
		scale.method = UITweener.Method.EaseInOut;
		// This loop never ends, so the coroutine lasts until the object is destroyed or its
		// coroutines are stopped.
		while (true)
		{
			yield return null;
		}
	}

	public virtual void Activate()
	{
		this.used = true;
		GameRoot.PlayerMain.activeItem = this;
		GameRoot.PlayerMain.RemoveItemFromInventory(this.itemType);
		Achievements.SetItemTypeUsed(this.itemType);
	}

	protected virtual void OnDestroy()
	{
		// Clears the player's active item only when this gathered item still holds that slot and
		// the HUD exists.
		if (this.gathered && GameRoot.PlayerMain.activeItem == this && GameRoot.HUD != null)
		{
			GameRoot.PlayerMain.activeItem = null;
		}
	}

	public virtual void OnButtonEnabled(InventoryButtonController button)
	{
		if (ItemBase.itemCountLabel != null)
		{
			ItemBase.itemCountLabel.enabled = false;
		}
	}
}
