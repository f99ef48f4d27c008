/*
 * Only logs a debug line when constructed; every other behaviour comes from the base class.
 */
using UnityEngine;

namespace LanteFen.ViewModels
{
    public class ItemRequirementViewModel:BaseItemRequirementViewModel
    {
        public ItemRequirementViewModel()
        {
            Debug.Log("ItemRequirement VM");
        }
    }
}
