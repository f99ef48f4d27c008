/*
 * String constants naming the states an order boat character can be in, from none to filled.
 */
namespace LanteFen.Models.DB
{
    public static class OrderBoatCharacterState
    {
        public const string None = "none";
        public const string NotEnoughItemsToFill = "notenoughitemstofill";
        public const string HasItemsToFill = "hasitemstofill";
        public const string Filled = "filled";
    }
}
