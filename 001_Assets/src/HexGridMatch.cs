/*
 * Fits the water material and a border mesh to the map size held by a MapManager. RebuildOcean
 * shifts the _HexTex offset to line up with cell (0,0), sets the _BottomTex tiling and offset,
 * then calls MakeBorders. Both texture edits go through sharedMaterial, so they change the
 * material asset shared by every renderer that uses it.
 */
using UnityEngine;
using melritec.unity.pirates;

public class HexGridMatch : MonoBehaviour {

	public Material bordersMaterial;
	public Renderer waterRendererObj;
	public Vector2 maskRatio=new Vector2(0.35f,0.35f);
	public float fogFalloffZone=2.5f;
	public bool alignHexes=true,alignMask=true;
	
	public void RebuildOcean (MapManager mapManager) 
	{
		if(alignHexes)
		{
			// Align hexes
			Vector3 gi=mapManager.GetPositionByCellIndex(new melritec.unity.Point(0,0));
			gi.y=0;
			gi=new Vector3(-64f,0,64f)-gi;
			float xs=0.23148f*gi.x;
			float ys=0.2f*gi.z-0.14f;
			if(mapManager.MapSizeX%2!=0)xs+=0.5f;
			// Only the fractional part is kept, which wraps the offset into [0,1). For example, xs
			// = -0.3 becomes -0.3 - (-1) = 0.7, and 2.7 also becomes 0.7.
			xs-=Mathf.FloorToInt(xs);
			ys-=Mathf.FloorToInt(ys);
			waterRendererObj.sharedMaterial.SetTextureOffset("_HexTex",new Vector2(xs,ys));
		}
		if(alignMask)
		{
			// Align opaque mask
			// Determine ideal items count to fit a mask
			Vector2 gridSize=new Vector2(mapManager.MapSizeX*2.16f,mapManager.MapSizeY*2.49415f);
			gridSize.x=128f/gridSize.x*maskRatio.x;
			gridSize.y=128f/gridSize.y*maskRatio.y;
			int icx=Mathf.CeilToInt(gridSize.x);
			// An even ceiling is stepped down so the count is always odd. For example, MapSizeX 20
			// gives 43.2, a tiling of 128/43.2*0.35 ≈ 1.037, a ceiling of 2, and then 1.
			if(icx%2==0)icx--;
			int icy=Mathf.CeilToInt(gridSize.y);
			if(icy%2==0)icy--;
			Vector2 offset2=new Vector2((icx-gridSize.x)/2f,(icy-gridSize.y)/2f);
			waterRendererObj.sharedMaterial.SetTextureScale("_BottomTex",gridSize);
			waterRendererObj.sharedMaterial.SetTextureOffset("_BottomTex",offset2);
		}
		MakeBorders(mapManager);
	}

	/// <summary>
	/// Each call adds a new child named borders with a fresh mesh. Calling RebuildOcean twice
	/// therefore leaves two border objects.
	/// </summary>
	void MakeBorders(MapManager mapManager)
	{
		GameObject sge=new GameObject("borders");
		sge.transform.parent=transform;
		MeshFilter msh=sge.AddComponent<MeshFilter>();
		Mesh bmesh=new Mesh();
		msh.sharedMesh=bmesh;
		MeshRenderer mshx=sge.AddComponent<MeshRenderer>();
		mshx.sharedMaterial=bordersMaterial;
		const float prX=64;
		const float prY=64;

		Vector2 gridSize=new Vector2(mapManager.MapSizeX*2.16f,mapManager.MapSizeY*2.49415f);

		float msx=gridSize.x/2;
		float msy=gridSize.y/2;

		float xp=msx+fogFalloffZone;
		float zp=msy+fogFalloffZone;
		Vector3[] verts=new Vector3[]{
			new Vector3(-prX,0f,prY),
			new Vector3(prX,0f,prY),
			new Vector3(prX,0f,-prY),
			new Vector3(-prX,0f,-prY),
			new Vector3(-xp,0f,zp),
			new Vector3(xp,0f,zp),
			new Vector3(xp,0f,-zp),
			new Vector3(-xp,0f,-zp),
			new Vector3(-msx,0f,msy),
			new Vector3(msx,0f,msy),
			new Vector3(msx,0f,-msy),
			new Vector3(-msx,0f,-msy)
		};
		Vector2[] uvs=new Vector2[]{
			new Vector2(-prX,prY),
			new Vector2(prX,prY),
			new Vector2(prX,-prY),
			new Vector2(-prX,-prY),
			new Vector2(-xp,zp),
			new Vector2(xp,zp),
			new Vector2(xp,-zp),
			new Vector2(-xp,-zp),
			new Vector2(-msx,msy),
			new Vector2(msx,msy),
			new Vector2(msx,-msy),
			new Vector2(-msx,-msy)
		};
		int[] tris=new int[]{
			0,1,5,
			0,5,4,
			1,2,6,
			1,6,5,
			2,3,7,
			2,7,6,
			3,0,4,
			3,4,7,
			4,5,9,
			4,9,8,
			5,6,10,
			5,10,9,
			6,7,11,
			6,11,10,
			7,4,8,
			7,8,11
		};
		// The outer square and the widened rectangle are white, and the grid-sized inner rectangle
		// is clear. The colour fades across the fogFalloffZone band, and the grid interior itself
		// has no triangles.
		Color[] cols=new Color[]{
			Color.white,
			Color.white,
			Color.white,
			Color.white,
			Color.white,
			Color.white,
			Color.white,
			Color.white,
			Color.clear,
			Color.clear,
			Color.clear,
			Color.clear
		};
		bmesh.vertices=verts;
		bmesh.uv=uvs;
		bmesh.triangles=tris;
		bmesh.colors=cols;
	}
}
