/*
 * Pairs each default material with one "selected" material, with the pairs keyed by Unity instance
 * ID in both directions, so tiles can switch looks and back. GetOrCreateSelectedMaterial calls the
 * caller's factory only on the first request for a default material. The pool owns the materials
 * it creates and destroys them in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileGroupMaterialPool : MonoSingleton<TileGroupMaterialPool>
{
	/// <summary>
	/// Maps a default material's instance ID to its selected material; the key set is what
	/// IsDefaultMaterial checks.
	/// </summary>
	private Dictionary<int,Material> defaultToSelectedMaterials = new Dictionary<int, Material>();
	/// <summary>
	/// Maps the reverse direction, letting GetDefaultMaterial recover the original from a selected
	/// one.
	/// </summary>
	private Dictionary<int,Material> selectedToDefaultMaterials = new Dictionary<int, Material>();
	private List<Material> selectedMaterials = new List<Material>();
		
	void OnDestroy()
	{
		foreach( var material in selectedMaterials )
		{
			// Only materials created here are destroyed; default materials are never touched.
			Material.DestroyImmediate(material);
		}
			
		selectedMaterials.Clear();
		defaultToSelectedMaterials.Clear();
		selectedToDefaultMaterials.Clear();
	}
		
	public bool IsSelectedMaterial( Material currentMaterial )
	{
		return selectedToDefaultMaterials.ContainsKey( currentMaterial.GetInstanceID() );
	}
		
	public Material GetOrCreateSelectedMaterial( Material currentMaterial , System.Func<Material,Material> createFunc )
	{
		Material selectedMaterial;
		// A repeat request for the same default material returns the cached copy without calling
		// createFunc.
		if( !defaultToSelectedMaterials.TryGetValue( currentMaterial.GetInstanceID() , out selectedMaterial ) )
		{
			selectedMaterial = createFunc(currentMaterial);
			selectedMaterials.Add( selectedMaterial );
			defaultToSelectedMaterials[currentMaterial.GetInstanceID()] = selectedMaterial;
			selectedToDefaultMaterials[selectedMaterial.GetInstanceID()] = currentMaterial;
		}
			
		return selectedMaterial;
	}
		
	public bool IsDefaultMaterial( Material currentMaterial )
	{
		return defaultToSelectedMaterials.ContainsKey( currentMaterial.GetInstanceID() );
	}
		
	public Material GetDefaultMaterial( Material currentMaterial )
	{
		Material defaultMaterial;
		if( !selectedToDefaultMaterials.TryGetValue( currentMaterial.GetInstanceID() , out defaultMaterial ) )
		{
			// Materials this pool did not create, including defaults, come back unchanged.
			defaultMaterial = currentMaterial;
		}
		return defaultMaterial;
	}
}
