/*
 * Integer codes for four tile kinds: road, plain, water and sand.
 */
namespace LanteFen.Models.DB
{
    public class Tile
    {
        public const int Road = 1;
        public const int Plain = 2;
        public const int Water = 3;
        public const int Sand = 4;
    }
}
