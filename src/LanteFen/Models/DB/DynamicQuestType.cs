/*
 * String identifiers for five dynamic quest kinds, plus two arrays that group some of them.
 */
namespace LanteFen.Models.DB
{
    public static class DynamicQuestType
    {
        public const string Serve = "serve";
        public const string Search = "search";
        public const string Craft = "craft";
        public const string Give = "give";
        public const string Satisfy = "satisfy";

        /// <summary>
        /// Lists four of the five kinds; Satisfy appears only in Uniques.
        /// </summary>
        public static readonly string[] Values = {
            Serve,
            Search,
            Craft,
            Give
        };

        /// <summary>
        /// Serve belongs to both this array and Values.
        /// </summary>
        public static readonly string[] Uniques = {
            Serve,
            Satisfy
        };
    }
}
