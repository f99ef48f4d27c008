/*
 * Reuses UserStructureViewModel for decorations, changing only the idle-state click so that it
 * does nothing.
 */
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Interactivity;
using Cirrious.CrossCore;

namespace LanteFen.ViewModels
{
    public class DecorationViewModel : UserStructureViewModel
    {
        public DecorationViewModel()
        {

        }

        public override void Init(Parameters parameters)
        {
            base.Init(parameters);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Empty override, so tapping a decoration with no process running starts no action.
        /// </summary>
        protected override void DoStructureClickWhenNone()
        {

        }
    }

}
