/*
 * A structure view that retypes the inherited ViewModel as a landmark view model and keeps
 * StructureView's setup unchanged.
 */
using LanteFen.ViewModels;
using UnityEngine;
public class LandmarkView : StructureView 
{
	public LandmarkView ()
	{
	}

	public new LanteFen.ViewModels.LandmarkViewModel ViewModel
	{ 
		get { return (LanteFen.ViewModels.LandmarkViewModel)base.ViewModel; }
		set
		{
			base.ViewModel = value; 
		}
	}
	
	#region common view setup functions
	protected override void Awake ()
	{
		base.Awake();		
	}
	#endregion
}
