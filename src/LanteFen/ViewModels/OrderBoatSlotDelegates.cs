namespace LanteFen.ViewModels
{
    /// <summary>
    /// Handed to an order boat slot by its panel: a click on the slot, a load of the slot's item
    /// and a request to close the panel.
    /// </summary>
    public delegate void SlotClickedDelegate(OrderBoatSlotViewModel slot);

    public delegate void SlotLoadDelegate(OrderBoatSlotViewModel slot);

    public delegate void CloseParentDelegate(OrderBoatSlotViewModel slot);
}
