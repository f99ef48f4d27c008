namespace LanteFen.Models.DB
{
    /// <summary>
    /// The ratings a structure is built and upgraded through.
    /// </summary>
    public enum eStructureRating
    {
        R1 = 1,
        R2 = 2
    }
}
