/*
 * Event argument classes for building, upgrading, coin collection and searching of user
 * structures. Each carries the user structure id; build and upgrade add coins and experience
 * earned, upgrade adds the new rating, and search adds experience and the item package found.
 */
using System;

namespace LanteFen.Models
{
    //build structure event
    public class UserStructureBuiltEventArgs : EventArgs
    {
        public int UserStructureId { get; set; }
        public int EarnCoin { get; set; }
        public int EarnXp { get; set; }
    }

    //upgrade structure event
    public class UserStructureUpgradedEventArgs : EventArgs
    {
        public int UserStructureId { get; set; }
        public int Rating { get; set; }
        public int EarnCoin { get; set; }
        public int EarnXp { get; set; }
    }

    //collect structure event
    public class UserStructureCollectCoinChangedEventArgs : EventArgs
    {
        public int UserStructureId { get; set; }
    }

    //search event
    public class UserStructureSearchedEventArgs : EventArgs
    {
        public int UserStructureId { get; set; }
        public SearchItemPackage SearchItemPackage { get; set; }
        public int EarnXp { get; set; }
    }
}
