/*
 * Drives one slot reel view built on NGUI widgets. It switches groups of GameObjects through the
 * spin phases and fills in the prize, currency, location and background displays. It animates the
 * reel by tweening the clipping panel's y position. The spin phases run StartSpin, then
 * StoppingSpin, then EndSpin. ScrollToWinPrize moves the grid contents by one cell less than the
 * cell count while the visible clip window stays put. The isRolling flag stays true from the start
 * of that tween until its completion callback clears it.
 */
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;

using EvdaFen;

namespace LanteFen.Views.SlotMachine
{
    public class SingleSlot : MonoBehaviour
    {
        #region Editor components
        //
        // Auto-Bind
        //
        public UIPanel Frame;   // Parent of grid(For clipping effect)
        /// <summary>
        /// Its children are the reel cells; their count and the grid's cellHeight set how far
        /// ScrollToWinPrize scrolls.
        /// </summary>
        public UIGrid Grid;
        [HideInInspector]
        public List<SlotItems> Items;
        public UIButton Button;

        //
        // Need Manually Binding
        //
        public GameObject WinBackground;
        public UITexture Background;
        public UIElement SpecialPrize;
        public UIElement MaxPrize;
        public GameObject BuyinContainer;   // Include BuyIcon and BuyLabel
        public UISprite BuyIcon;
        public UILabel BuyLabel;
        public UILabel Location;

        //
        // Slot machine element
        //
        public List<GameObject> SpinHidden;
        public List<GameObject> SpinShow;
        public List<GameObject> AfterSpin;

        //
        // Tweener Settings
        //
        public EaseType SpinEaseType = EaseType.EaseOutExpo;
        #endregion

        /// <summary>
        /// Raised by ScrollToWinPrize and cleared only in WhenComplete, when the tween finishes.
        /// </summary>
        private bool isRolling = false;
        public bool IsRolling  { get { return isRolling; } }

        /// <summary>
        /// Reads and writes BuyLabel text directly, so a value set here skips the N0 formatting and
        /// the label hiding that SetCurrency applies.
        /// </summary>
        public string BuyCredit
        {
            get { return BuyLabel.text; }
            set { BuyLabel.text = value; }
        }

        /// <summary>
        /// Counts the direct children of the grid transform, inactive ones included, and gives 0
        /// when no grid is bound.
        /// </summary>
        public int GridItemsCount
        {
            get
            {
                if (Grid == null)
                    return 0;

                return Grid.transform.childCount;
            }
        }

        #region Public methods
        /// <summary>
        /// Changing initial status
        /// </summary>
        public void Init()
        {
            // StoppingSpin shows AfterSpin, then NGUIAfterSpin(false) hides it again. The net
            // start state has SpinShow, AfterSpin and the win background hidden, SpinHidden left
            // as it was, and the grid enabled.
            StoppingSpin();
            ShowWinEffect(false);
            NGUIAfterSpin(false);
        }

        void OnDestroy()
        {
            
        }

        /// <summary>
        /// Allow button can click or not
        /// </summary>
        /// <param name="status"></param>
        public void AllowClick(bool status)
        {
            // Only the UIButton component is switched; the GameObject stays active and visible.
            if (Button != null)
                Button.enabled = status;
        }

        public void ResetSpin()
        {
            NGUIAfterSpin(false);
        }

        /// <summary>
        /// First phase: shows the SpinShow group and hides SpinHidden while the reel runs.
        /// </summary>
        public void StartSpin()
        {
            ShowFakeSpin(true);
            ShowRealSpin(false);
        }

        /// <summary>
        /// Second phase: hides SpinShow again and shows AfterSpin; SpinHidden stays hidden until
        /// EndSpin.
        /// </summary>
        public void StoppingSpin()
        {
            ShowFakeSpin(false);
            NGUIAfterSpin(true);
        }

        public void EndSpin()
        {
            // Last phase: brings SpinHidden back, leaving AfterSpin shown until ResetSpin or Init
            // hides it.
            ShowRealSpin(true);
        }

        public void ShowBuyinLabel(bool display)
        {
            if (BuyinContainer != null)
                NGUITools.SetActive(BuyinContainer, display);
        }

        public void ShowWinEffect(bool display)
        {
            if (WinBackground != null)
                NGUITools.SetActive(WinBackground, display);
        }

        private void ShowFakeSpin(bool display)
        {
            // Null entries are skipped, but the list itself must be assigned or Count throws; the
            // same holds for the other two group loops.
            for (int i = 0; i < SpinShow.Count; i++)
            {
                if (SpinShow[i] != null)
                    NGUITools.SetActive(SpinShow[i], display);
            }
        }

        private void ShowRealSpin(bool display)
        {
            for (int i = 0; i < SpinHidden.Count; i++)
            {
                if (SpinHidden[i] != null)
                    NGUITools.SetActive(SpinHidden[i], display);
            }

        }

        private void NGUIAfterSpin(bool display)
        {
            for (int i = 0; i < AfterSpin.Count; i++)
            {
                if (AfterSpin[i] != null)
                    NGUITools.SetActive(AfterSpin[i], display);
            }

            // Runs whether the group is being shown or hidden, so Grid must be bound before any
            // spin phase or Init.
            Grid.enabled = true;
        }

        /// <summary>
        /// Set max prize info.
        /// </summary>
        /// <param name="icon">Coin / Gem / Free</param>
        /// <param name="amount"></param>
        public void SetMaxPrize(string icon, int amount)
        {
            // Matching ignores case and surrounding spaces, so " Gems " maps to the gem sprite.
            // Any unrecognised type falls back to the close-button sprite, and a null icon throws
            // at Trim.
            icon = icon.Trim().ToLower();
            switch (icon)
            {
                case "coin": case "coins":
                    icon = "buycenter_coin_01";
                    break;

                case "gem": case "gems":
                    icon = "buycenter_gem_01";
                    break;

                case "free":
                    icon = "icon_add1";
                    break;

                default:
                    icon = "button_close";
                    break;
            }

            MaxPrize.Icon.spriteName = icon;

            // A zero or negative amount keeps the icon but blanks the number; a positive one uses
            // N0, e.g. 12500 shows as "12,500" under an English culture.
            if (amount <= 0)
            {
                MaxPrize.Amount.text = string.Empty;
            }
            else
            {
                MaxPrize.Amount.text = string.Format("{0:N0}", amount);
            }
        }

        /// <summary>
        /// Set special prize info.
        /// </summary>
        /// <param name="spriteName"></param>
        /// <param name="amount"></param>
        public void SetSpecialPrize(string spriteName, int amount)
        {
            // The sprite name is used as given, without the type mapping that SetMaxPrize applies.
            SpecialPrize.Icon.spriteName = spriteName;

            // A non-positive amount blanks the text and sets the element's Lock flag; a positive
            // one clears it.
            if (amount <= 0)
            {
                SpecialPrize.Amount.text = string.Empty;
                SpecialPrize.Lock = true;
            }
            else
            {
                SpecialPrize.Amount.text = string.Format("{0:N0}", amount);
                SpecialPrize.Lock = false;
            }
        }

        public void SetCurrency(string icon, int amount)
        {
            // Same type-to-sprite mapping as SetMaxPrize; a change to one needs the same change in
            // the other.
            icon = icon.Trim().ToLower();
            switch (icon)
            {
                case "coin":
                case "coins":
                    icon = "buycenter_coin_01";
                    break;

                case "gem":
                case "gems":
                    icon = "buycenter_gem_01";
                    break;

                case "free":
                    icon = "icon_add1";
                    break;

                default:
                    icon = "button_close";
                    break;
            }

            BuyIcon.spriteName = icon;

            // Besides clearing the text, the label object is deactivated, so a zero amount shows
            // only the icon.
            if (amount <= 0)
            {
                NGUITools.SetActive(BuyLabel.gameObject, false);
                BuyLabel.text = string.Empty;
            }
            else
            {
                NGUITools.SetActive(BuyLabel.gameObject, true);
                BuyLabel.text = string.Format("{0:N0}", amount);
            }
        }

        public void SetLocation(string name)
        {
            Location.text = name;
        }

        public void SetBackground(string imagePath)
        {
            // The path is relative to a Resources folder and has no extension. A missing or
            // non-texture asset yields null, which clears the background.
            Background.mainTexture = Resources.Load(imagePath, typeof(Texture)) as Texture;
        }

        public void ScrollToWinPrize(float estimateTime)
        {
            float cellHeight    = Grid.cellHeight;  // Height per cell.
            // With 10 cells of height 100, the panel travels from y 0 to y 900, so the grid moves
            // nine cells.
            float calcOffset    = (GridItemsCount - 1) * cellHeight;
            float targetOffset  = calcOffset;       // Target offset.
            UIPanel mover       = Frame;            // Parent of grid(For clipping effect)

            // Kill all running animation
            HOTween.Kill(mover.gameObject);

            // Reset back to default position
            mover.transform.localPosition = Offset2DTo3D(mover.transform.localPosition, 0f, "y");

            // Prepare position
            Vector3 target = Offset2DTo3D(mover.transform.localPosition, targetOffset, "y");

            // Tweening
            HOTween.To(mover.transform, estimateTime,
                new TweenParms()
                .Prop("localPosition", target)
                .Ease(SpinEaseType)
                .OnUpdate(WhenScrolling)
                .OnComplete(WhenComplete));

            // The flag is raised after the tween is created and cleared in WhenComplete, so
            // IsRolling reads true for the whole estimateTime.
            StartRoll();
        }

        public int GetScrollingCell()
        {
            float cellHeight     = Grid.cellHeight;                     // Height per cell.
            // Floors the panel's y position in cell units, e.g. y 250 with cell height 100 gives
            // cell 2; during ScrollToWinPrize this climbs from 0 toward GridItemsCount - 1.
            float curentHeight   = Frame.transform.localPosition.y;    // Current position.

            // Return position in int
            return Mathf.FloorToInt(curentHeight / cellHeight);
        }
        #endregion

        #region Tools (Private methods)
        /// <summary>
        /// Converting 2D reference as 3D
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="height"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private Vector3 Offset2DTo3D(Vector3 reference, float height, string axis)
        {
            // Only the named component is replaced, e.g. axis "y" with height 900 on (5, 0, 0)
            // gives (5, 900, 0).
            switch (axis.Trim().ToLower())
            {
                case "x":
                    return new Vector3(height, reference.y, reference.z);

                case "y":
                    return new Vector3(reference.x, height, reference.z);

                case "z":
                    return new Vector3(reference.x, reference.y, height);

                // An unknown axis logs a warning and returns the origin, which would put the panel
                // at zero on all axes.
                default:
                    EvdaFenDebugTrace.TaggedWarning("SlotMachine", "Offset2DTo3D underfined.");
                    return Vector3.zero;
            }
        }
        #endregion

        #region Event handler
        /// <summary>
        /// Processing while scrolling
        /// </summary>
        /// <param name="data"></param>
        private void WhenScrolling(TweenEvent data)
        {
            // Moving the clip offset opposite to the panel keeps the clipped window fixed while
            // the grid, as the panel's child, slides through it; at y 300 the offset y becomes
            // -300.
            Frame.clipOffset = new Vector2(Frame.clipOffset.x, Frame.transform.localPosition.y * -1);
        }

        /// <summary>
        /// Processing when scrolling completed
        /// </summary>
        /// <param name="data"></param>
        private void WhenComplete(TweenEvent data)
        {
            // Aligns the clip once more at the final position before clearing the rolling flag.
            Frame.clipOffset = new Vector2(Frame.clipOffset.x, Frame.transform.localPosition.y * -1);
            EndRoll();
        }

        private void StartRoll()
        {
            isRolling = true;
        }

        private void EndRoll()
        {
            isRolling = false;
        }
        #endregion
    }
}
