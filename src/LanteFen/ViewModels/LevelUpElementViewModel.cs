/*
 * Describes one entry of the level-up panel. Init loads a structure, an item or a character, each
 * only when its id in the parameters is above zero, and leaves the others null. An element can
 * hold more than one of them if several ids are set.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Models.DB;
using LanteFen.Services;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
    public class LevelUpElementViewModel : BaseViewModel
    {
        public LevelUpElementViewModel()
        {
        }
        public Structure Structure { get; set; }
        public StructureRating StructureRating { get; set; }
        public Item Item { get; set; }
        public bool StructureCountIncrement { get; set; }
        public Character Character { get; set; }


        public void Init(Parameters parameters)
        {
            if (parameters.StructureId > 0)
            {
                Structure = UserModel.GetStructure(parameters.StructureId);
                StructureRating = UserModel.GetStructureRating(parameters.StructureId, 1);
                // StructureCountIncrement is only copied when a structure is loaded; the panel
                // sets it for entries that show a raised build limit rather than a new structure.
                StructureCountIncrement = parameters.StructureCountIncrement;
            }

            if (parameters.ItemId > 0)
            {
                Item = UserModel.GetItem(parameters.ItemId);

            }

            if (parameters.CharacterId > 0)
            {
                Character = UserModel.GetCharacter(parameters.CharacterId);

            }

        }

        public class Parameters
        {
            public Parameters()
            {
            }
            public int StructureId { get; set; }
            public bool StructureCountIncrement { get; set; }
            public int ItemId { get; set; }
            public int CharacterId { get; set; }
        }
    }
}
