/*
 * Turns a fixed set of layer names into layer indices (NameToLayer, 0 to 31, for a GameObject's
 * layer) or bit masks (GetMask, for physics queries), plus one combined terrain-and-structure
 * mask. The two forms differ: layer index 8 corresponds to mask 256.
 */
using UnityEngine;

public class LayerConst
{
	public static int GetMapLayer()
	{
		return LayerMask.NameToLayer(MAP_LAYER);
	}

	public static int GetInteractableLayer()
	{
		return LayerMask.NameToLayer(INTERACTABLE_LAYER);
	}

	public static int GetInteractableLayerMask()
	{
		return LayerMask.GetMask(new string[] { INTERACTABLE_LAYER });
	}

	public static int GetPreviewLayer()
	{
		return LayerMask.NameToLayer(PREVIEW_LAYER);
	}

	public static int GetPreviewLayerMask()
	{
		return LayerMask.GetMask(new string[] { PREVIEW_LAYER });
	}

	public static int GetTerrainLayer()
	{
		return LayerMask.NameToLayer(TERRAIN_LAYER);
	}

	public static int GetTerrainLayerMask()
	{
		return LayerMask.GetMask(new string[] { TERRAIN_LAYER });
	}

	public static int GetStructureLayer()
	{
		return LayerMask.NameToLayer(STRUCTURE_LAYER);
	}

	public static int GetStructureLayerMask()
	{
		return LayerMask.GetMask(new string[] { STRUCTURE_LAYER });
	}

	public static int GetFurnitureMask()
	{
		int terrainLayer = GetTerrainLayer();
		int structureLayer = GetStructureLayer();
		// The mask is built by hand: with Terrain on layer 8 and Structure on 9, this gives 256 |
		// 512 = 768. If a name is undefined, NameToLayer returns -1, and C# uses only the low five
		// bits of the shift count, so that term becomes bit 31.
		int terrainMask = 1 << terrainLayer;
		int structureMask = 1 << structureLayer;
		return terrainMask | structureMask;
	}

	public static int GetWaterLayer()
	{
		return LayerMask.NameToLayer(WATER_LAYER);
	}

	public static int GetWaterLayerMask()
	{
		return LayerMask.GetMask(new string[] { WATER_LAYER });
	}

	public const string INTERACTABLE_LAYER = "Interactable";

	public const string TERRAIN_LAYER = "Terrain";

	public const string WATER_LAYER = "Water";

	public const string STRUCTURE_LAYER = "Structure";

	public const string PREVIEW_LAYER = "ModelPreview";

	
	public const string MAP_LAYER = "Map";
}
