/*
 * Tracks whether the user has a board order they can sell, and opens the order board panel when
 * the structure is clicked with nothing pending. Init sets HasCanSell right away and then
 * weak-subscribes to item quantity changes, so it is recomputed after every inventory change. The
 * subscription goes through AddDisposable, so it is released along with the view model.
 */
using LanteFen.Models;

namespace LanteFen.ViewModels
{
    public class OrderBoardViewModel : UserStructureViewModel
    {
        #region Fields
        /// <summary>
        /// Backing field for HasCanSell; write it only through the property so bindings get the
        /// change notification.
        /// </summary>
        private bool _hasCanSell;
        #endregion Fields

        #region Constructors

        public OrderBoardViewModel()
            : base()
        {
        }

        #endregion Constructors

        #region Properties
        public bool HasCanSell
        {
            get
            {
                return _hasCanSell;
            }

            set
            {
                _hasCanSell = value;
                RaisePropertyChanged(() => HasCanSell);
            }
        }

        #endregion Properties

        public override void Init(Parameters parameters)
        {
            base.Init(parameters);
            // Called once before subscribing so HasCanSell reflects the current inventory instead
            // of waiting for the first change event.
            OnUserItemQuantityChanged();

            AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
        }

        /// <summary>
        /// Both parameters default to null so the same method works as the direct initial call and
        /// as the event handler; the arguments are ignored.
        /// </summary>
        private void OnUserItemQuantityChanged(object sender = null, LanteFen.Models.UserItemQuantityChangedEventArgs e = null)
        {
            HasCanSell = UserModel.HasCanSellUserBoardOrder();
        }

        #region dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }
        #endregion dispose

        #region Command Implementation
        override protected void DoStructureClickWhenNone()
        {
            // The hint button is hidden before the guard clauses, so it is hidden even when the
            // panel does not open.
            ShowHintButton = false;
            // The panel opens only after the tutorial has ended and while no other UI panel is
            // marked open.
            if (!UserModel.IsTutorialEnded()) return;
            if (UserModel.UserData.IsUIPanelOpened) return;

            LanteFen.ViewModels.OrderBoardPanelViewModel.Parameters agency = new LanteFen.ViewModels.OrderBoardPanelViewModel.Parameters();
            agency.UpdateUIProcess = true;
            ShowViewModel<OrderBoardPanelViewModel>(agency, true);
        }
        #endregion Command Implementation
    }
}
