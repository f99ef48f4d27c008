using System.Collections.Generic;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Unity.Views;

using Cirrious.MvvmCross.Binding.BindingContext;

using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// No free staff panel view.
/// </summary>
[MvxUnityView("Views/UserInterfaces/NoFreeStaffPanelView")]

public partial class NoFreeStaffPanelView : BaseViewController, IMvxModalUnityView
{
    //components definition
    public UIPanel AlertPanel;
    public UISprite Background1;
    public UISprite Background2;
    public UISprite Background3;

    public UILabel MessageLabel;

    public UILabel TitleLabel;

    //buttons group
    public GameObject ButtonGroup;

    //uicon group
    public GameObject UIIconGroup;
    //item box
    public GameObject ItemButtonGroup;

    //buttons prefab
    public GameObject ButtonPrefab;
    public GameObject UIIconPrefab;
    public GameObject ItemButtonPrefab;
    
    //data
    public List<UIButton> _buttons;

    public List<UILabel> _buttonlabels;

    public List<GameObject> _uiicons;

    public List<UITexture> _uitextures;

    public UITexture TestTexture;

    private List<GameObject> _itemButtons;

    public UIButton CloseButton;

    public UIButton ConfirmButton;

    public UILabel ConfirmActionLabel;

    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public new NoFreeStaffPanelViewModel ViewModel
    {
        get { return (NoFreeStaffPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    /// <summary>
    /// Views the did load.
    /// </summary>
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();


        // A large view model or more than three item sprites switches to the wider layout, resized
        // before bindings are applied.
        if (ViewModel.Large || ViewModel.ItemSpriteNames.Count>3)
        {
            Background1.SetDimensions(340, 180);
            Background2.SetDimensions(312, 128);
            Background3.SetDimensions(316, 132);

            CloseButton.transform.localPosition = new Vector3(160, 80, 0);

            MessageLabel.width = 290;
            MessageLabel.fontSize  = 18;
            
        }
        
        //bind the view and vm

        var bindingSet = this.CreateBindingSet<NoFreeStaffPanelView, NoFreeStaffPanelViewModel>();

        //send to the confirm button
        bindingSet.Bind(ConfirmButton).To(vm => vm.ConfirmButtonClickCommand);

        //send to the close button
        bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);
        // The large layout never shows a close button, whatever ShowCloseButton says.
        if (ViewModel.Large)
        {
            CloseButton.gameObject.SetActive(false);
        }
        else
        {
            CloseButton.gameObject.SetActive(ViewModel.ShowCloseButton);    
        }
        
        
        //setup item icon
        if (ViewModel.UIIconTexts.Count == 0)
        {
            //hide the whole item icon group
            NGUITools.SetActive(UIIconGroup,false);
        }
        else
        {

            //create the icon list
            _uiicons = new List<GameObject>();
            // Only the last icon's bounds survive the loop, so every grid cell is sized from that
            // one icon.
            Bounds b = new Bounds(Vector3.zero,Vector3.zero);

            //starts with 0
            int count = 0;
            foreach (string content in ViewModel.UIIconTexts)
            {
                //add the icon
                GameObject newIcon = NGUITools.AddChild(UIIconGroup, UIIconPrefab);
                

                //set the local position
                newIcon.transform.localPosition = new Vector3(count * 60, 0, 0);

                //name it by its index
                newIcon.name = string.Format("{0}", count);

                //set text
                newIcon.GetComponentInChildren<UILabel>().text = content;

                _uiicons.Add(newIcon);

                //calculate
                b = NGUIMath.CalculateRelativeWidgetBounds(newIcon.transform);
                count++;
            }


            //setup the UIGRID
            UIGrid myGrid = UIIconGroup.GetComponent<UIGrid>();
            // The 5 adds a gap between cells; an icon 50 wide gives cells 55 apart.
            myGrid.cellWidth = b.size.x + 5;
            myGrid.cellHeight = b.size.y;

            // Shifts the group left by half the span so the row centres; three icons at 55 move it
            // 55 left.
            UIIconGroup.transform.localPosition = new Vector3(myGrid.transform.localPosition.x - (count - 1) * myGrid.cellWidth / 2, myGrid.transform.localPosition.y, myGrid.transform.localPosition.z);

            //then reposition
            myGrid.Reposition();

        }

        //hide the original messages and title
        TitleLabel.gameObject.SetActive(false);
        MessageLabel.gameObject.SetActive(false);
        
        //hide the buy buttons and quantities of the icons
        for (int i = 0; i < _uiicons.Count; i++) {
            // _uiicons is only created when there are icon texts, so this loop expects at least
            // one.
            ItemRequirementView itemRV = _uiicons[i].GetComponent<ItemRequirementView>();
            itemRV.BuyItemButton.gameObject.SetActive(false);
            itemRV.ItemQuantityLabel.gameObject.SetActive(false);
        }
            
        MessageLabel.text = ViewModel.Message;

        TitleLabel.text = ViewModel.Title;

        UpdateConfirmButton();

        //set the panel scale and hide it first
        AlertPanel.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        // Kept hidden at 0.95 scale until ViewDidAppear pops it to full size.
        AlertPanel.gameObject.SetActive(false);

        //setup each buttos events
        for (int i = 0; i < _buttons.Count; i++)
        {
            // Each button sends its own index as the command parameter.
            bindingSet.Bind(_buttons[i]).To(vm => vm.ButtonClickCommand).CommandParameter(i);

        }
        
        // The first button label and first texture must exist in the serialized lists; these
        // bindings index them directly.
        bindingSet.Bind(_buttonlabels[0]).To(vm => vm.RushCost).WithConversion(Converters.StringFormat, "Rush [gem] {0}");

        bindingSet.Bind(_uitextures[0]).To(vm => vm.Staff.IconPath);

        bindingSet.Apply();

        //check buttons setting
        if (_uiicons.Count > 1)
        {
            _uiicons[1].gameObject.SetActive(ViewModel.ShowQuestButton);
        }
        _buttons[1].gameObject.SetActive(ViewModel.ShowQuestButton);
    }


    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        //then pop show the panel
        AlertPanel.gameObject.SetActive(true);

        // A 0.1 second ease-out-back with overshoot 0.6 gives the brief pop from 0.95 to 1.
        HOTween.To(AlertPanel.transform, 0.1f, new TweenParms()
      .Prop("localScale", new Vector3(1, 1, 1))
      .Ease(EaseType.EaseOutBack, 0.6f));
    }

   

    /// <summary>
    /// Dispose the specified disposing.
    /// </summary>
    /// <param name='disposing'>
    /// Disposing.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Raises the item button click event.
    /// </summary>
    /// <param name='go'>
    /// Go.
    /// </param>
    public void OnItemButtonClick(GameObject go)
    {

        // Throws if the object name is not an integer, before the command runs.
        int index = int.Parse(go.name);
        ViewModel.ItemButtonClickCommand.Execute(index);
        try
        {
            // Sound failures are swallowed so they never undo a click that already executed.
            ViewModel.IMvxSound.Play("ButtonClick");
        }
        catch
        {
        }

    }
   

    /// <summary>
    /// Raises the button click event.
    /// </summary>
    /// <param name='go'>
    /// Go.
    /// </param>
    public void OnButtonClick(GameObject go)
    {

        int index = int.Parse(go.name);
        ViewModel.ButtonClickCommand.Execute(index);
        try
        {
            ViewModel.IMvxSound.Play("ButtonClick");
        }
        catch
        {
        }

    }

    /// <summary>
    /// Updates the confirm button.
    /// </summary>
    private void UpdateConfirmButton()
    {
        // An empty or null text hides the confirm button entirely.
        if (!string.IsNullOrEmpty(ViewModel.ConfirmButtonText))
        {
            NGUITools.SetActive(ConfirmButton.gameObject, true);
            ConfirmActionLabel.text = ViewModel.ConfirmButtonText;
        }
        else
        {
            NGUITools.SetActive(ConfirmButton.gameObject, false);
        }
    }

}
