/*
 * Draws a square board preview as one quad per tile on this object's CanvasRenderer, with tile UVs
 * from BoardPreview.instance and a texture supplied through SetTexture. Awake must run before the
 * other members, since it fetches the renderer and copies the material so texture and alpha
 * changes stay per instance. The initialized flag turns true once a mesh has been built.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelPreview : MonoBehaviour {

	public UnityEngine.Object	tilePreview;

	[HideInInspector]
	public bool								initialized = false;

	private CanvasRenderer 		canvasMesh;
	public Material						material;
	private Material					materialInstance;

	private void Awake()
	{
		canvasMesh = GetComponent<CanvasRenderer>();
		materialInstance = new Material(material);
		initialized = false;
	}

	public void ClearMesh()
	{
		canvasMesh.Clear();
	}

	public void SetTexture(RenderTexture texture)
	{
		materialInstance.mainTexture = texture;
	}

	public float alpha
	{
		get
		{
			// Both accessors assign the shader before touching _Color, and setting alpha also
			// resets the color to white.
			materialInstance.shader = Shader.Find("Custom/UnlitTransparent");
			return materialInstance.GetColor("_Color").a;
		}
		set
		{
			materialInstance.shader = Shader.Find("Custom/UnlitTransparent");
			materialInstance.SetColor("_Color", new Color(1f, 1f, 1f, value));
		}
	}

	public void InitializeLevelPreview(string board)
	{
		// The side is the truncated square root of the board length, so 16 characters give 4;
		// characters beyond side squared are not drawn.
		int tilesPerSide 	= (int)Mathf.Sqrt(board.Length);
		float shortSide	= ((RectTransform)transform).sizeDelta.x;
		float tileRatio	= 1f/tilesPerSide;
		float tileSize	= shortSide * tileRatio;
		// Shifts the grid by half its width left and down so it is centered on the pivot; row 0
		// then starts at y = width/2.
		Vector3 offset = new Vector3 (tileSize * -0.5f * tilesPerSide, tileSize * -0.5f * tilesPerSide, 0f);

		BoardPreview boardTilesPreview = BoardPreview.instance;
		
		var verts = new UIVertex[tilesPerSide * tilesPerSide * 4];
		var count = 0;
		for (int y = 0; y < tilesPerSide; y++ )
		{
			for (int x = 0; x < tilesPerSide; x++)
			{
				Vector3 position = offset + new Vector3(x * shortSide * tileRatio, shortSide - (y * shortSide * tileRatio), 0.1f);
				Vector3 right = position + new Vector3 (tileSize, 0f, 0.1f);
				Vector3 down = position + new Vector3 (0f, -tileSize, 0.1f);
				Vector3 rightdown = position + new Vector3 (tileSize, -tileSize, 0.1f);
				
				// Tiles read the board row by row, one character per tile.
				Vector2[] uvs = boardTilesPreview.GetUVsOfTile(board.Substring((y*tilesPerSide + x),1));
				
				var vert = UIVertex.simpleVert;
				vert.position = position;
				vert.uv0 = uvs[0];
				verts[count++] = vert;

				vert = UIVertex.simpleVert;
				vert.position = right;
				vert.uv0 = uvs[1];
				verts[count++] = vert;

				vert = UIVertex.simpleVert;
				vert.position = rightdown;
				// Vertices run top-left, top-right, bottom-right, bottom-left, which is why uvs[3]
				// comes before uvs[2].
				vert.uv0 = uvs[3];
				verts[count++] = vert;

				vert = UIVertex.simpleVert;
				vert.position = down;
				vert.uv0 = uvs[2];
				verts[count++] = vert;
			}
		}
		canvasMesh.Clear();
		canvasMesh.SetVertices(verts, count);
		canvasMesh.SetMaterial(materialInstance, null);

		this.initialized = true;
	}
}
