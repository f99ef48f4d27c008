/*
 * Plain data holder for one tile: its id, its type and its group id.
 */
namespace LanteFen.ViewModels
{
    public class TileDataViewModel
    {
        public TileDataViewModel()
        {
        }
        public int TileId { get; set; }
        public int TileType { get; set; }
        public int TileGroupId { get; set; }
    }
}
