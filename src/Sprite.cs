using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage map's plain sprites: a quad showing one material at a given size, with a box collider
/// of that size for touches. Also keeps the shared, numbered materials that the map's path dots
/// draw with, so one colour change reaches every dot using it.
/// </summary>
public class Sprite
{
	private static Dictionary<int, Material> materials = new Dictionary<int, Material>();

	/// <summary>
	/// Makes a sprite at the position, drawn with the material at the given size.
	/// </summary>
	public static GameObject Create(Material material, Vector3 position, Vector2 size)
	{
		GameObject go = new GameObject("Sprite");
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		go.transform.localPosition = position;
		Modify(go, material, size);
		return go;
	}

	/// <summary>
	/// Reuses a sprite made by Create with another material and size.
	/// </summary>
	public static void Modify(GameObject go, Material material, Vector2 size)
	{
		go.GetComponent<MeshRenderer>().material = material;
		BoxCollider bc = go.GetComponent<BoxCollider>();
		if (bc != null) {
			bc.size = new Vector3(size.x, size.y, 1f);
		}
	}

	/// <summary>
	/// Tints the shared material with the given number, making it on first use.
	/// </summary>
	public static void SetMaterialColor(int index, Color color)
	{
		Material material;
		if (!materials.TryGetValue(index, out material)) {
			material = new Material(Shader.Find("Unlit/Transparent Colored"));
			materials[index] = material;
		}
		material.color = color;
	}
}
