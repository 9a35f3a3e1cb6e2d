/*
 * Fills a widget by repeating its atlas sprite's inner rectangle instead of stretching it. OnFill
 * lays quads tile by tile across the unit square, with x running from 0 to 1 and y from 0 down to
 * -1. It trims the UVs of the last row and column. border returns zero, so no sliced edges are
 * kept, and MakePixelPerfect only rounds position and scale.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Sprite (Tiled)")]
[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	public override Vector4 border
	{
		get
		{
			return Vector4.zero;
		}
	}

	public override void MakePixelPerfect()
	{
		var localPosition = cachedTransform.localPosition;
		localPosition.x = Mathf.RoundToInt(localPosition.x);
		localPosition.y = Mathf.RoundToInt(localPosition.y);
		localPosition.z = Mathf.RoundToInt(localPosition.z);
		cachedTransform.localPosition = localPosition;

		var localScale = cachedTransform.localScale;
		localScale.x = Mathf.RoundToInt(localScale.x);
		localScale.y = Mathf.RoundToInt(localScale.y);
		localScale.z = 1f;
		cachedTransform.localScale = localScale;
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		var texture = material.mainTexture;
		
		if (texture == null)
		{
			return;
		}
		
		var rect = mInner;
		
		// TexCoords rects are turned into pixels so the tile math below works in pixels.
		if (atlas.coordinates == UIAtlas.Coordinates.TexCoords)
		{
			rect = NGUIMath.ConvertToPixels(rect, texture.width, texture.height, true);
		}
		
		var scale = (Vector2)cachedTransform.localScale;
		var pixelSize = atlas.pixelSize;
		// A tile's size as a fraction of the widget: a 32 px sprite on a 128-wide widget with
		// pixelSize 1 gives 0.25, so four columns.
		var tileWidth = Mathf.Abs(rect.width / scale.x) * pixelSize;
		var tileHeight = Mathf.Abs(rect.height / scale.y) * pixelSize;
		
		// The floor caps the grid at 100 by 100 tiles.
		if (tileWidth < 0.01f || tileHeight < 0.01f)
		{
			tileWidth = 0.01f;
			tileHeight = 0.01f;
		}
		
		var uvMin = new Vector2(rect.xMin / texture.width, rect.yMin / texture.height);
		var uvMax = new Vector2(rect.xMax / texture.width, rect.yMax / texture.height);
		var stretchedClampedMax = uvMax;
		var yPos = 0f;
		
		while (yPos < 1f)
		{
			var xPos = 0f;
			// Each row starts with the full tile width; only its last tile is narrowed.
			stretchedClampedMax.x = uvMax.x;
			var yEnd = yPos + tileHeight;
			
			if (yEnd > 1f)
			{
				// A tile cut by the edge shows only the matching part of the texture. For example,
				// tileHeight 0.3 at yPos 0.9 keeps a third of the UV height, so the tile is
				// cropped, not squashed.
				stretchedClampedMax.y = uvMin.y + (uvMax.y - uvMin.y) * (1f - yPos) / (yEnd - yPos);
				yEnd = 1f;
			}
			
			while (xPos < 1f)
			{
				var xEnd = xPos + tileWidth;
				
				if (xEnd > 1f)
				{
					stretchedClampedMax.x = uvMin.x + (uvMax.x - uvMin.x) * (1f - xPos) / (xEnd - xPos);
					xEnd = 1f;
				}
				
				verts.Add(new Vector3(xEnd, -yPos, 0f));
				verts.Add(new Vector3(xEnd, -yEnd, 0f));
				verts.Add(new Vector3(xPos, -yEnd, 0f));
				verts.Add(new Vector3(xPos, -yPos, 0f));
				uvs.Add(new Vector2(stretchedClampedMax.x, 1f - uvMin.y));
				uvs.Add(new Vector2(stretchedClampedMax.x, 1f - stretchedClampedMax.y));
				uvs.Add(new Vector2(uvMin.x, 1f - stretchedClampedMax.y));
				uvs.Add(new Vector2(uvMin.x, 1f - uvMin.y));
				cols.Add(color);
				cols.Add(color);
				cols.Add(color);
				cols.Add(color);
				xPos += tileWidth;
			}
			
			yPos += tileHeight;
		}
	}
}
