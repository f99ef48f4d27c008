using UnityEngine;

namespace LanteFen.Views.SlotMachine
{
    public class SlotItems : MonoBehaviour
    {
        #region Editor components
        public UISprite Icon;
        public UILabel NameLabel;
        #endregion

        #region Payout properties
        /// <summary>
        /// Arrtibutes belong with payout(known as prize)
        /// </summary>
        public string payoutType    { get; set; }
        /// <summary>
        /// Set from code and hidden from the inspector because these are properties.
        /// </summary>
        public int payoutAmount     { get; set; }
        public int payoutItemID     { get; set; }
        #endregion

        #region Effect animation index
        /// <summary>
        /// Win size, character face, and body index.
        /// </summary>
        public int WinSize          { get; set; }
        /// <summary>
        /// Animation indices, kept here with the item for the win effect.
        /// </summary>
        public int FaceAnimation    { get; set; }
        public int BodyAnimation    { get; set; }
        #endregion
    }
}
