/*
 * A structure view whose ViewModel returns the base view model as DecorationViewModel, or null if
 * it is another type.
 */
using LanteFen.ViewModels;
using UnityEngine;

public class DecorationView : StructureView
{
	public new DecorationViewModel ViewModel 
	{ 
		get 
		{ 
			return base.ViewModel as DecorationViewModel; 
		}
		set 
		{ 
			base.ViewModel = value; 
		}
	}

	
	protected override void Awake()
	{
		base.Awake();
	}

}
