/*
 * Classifies file names by extension and strips image extensions. Each check lowercases the result
 * of Path.GetExtension before comparing, so ".PNG" matches ".png". GetPathWithoutImageExtension
 * removes one image extension and then one sub-extension from a second list, so "tex.ETC2.png"
 * becomes "tex.ETC2" and then "tex".
 */
using System.IO;
using System.Linq;

namespace EvdaFen.Fob
{
    public static class FileNameExtensionMethods
    {
        /// <summary>
        /// Shared by every caller; false makes GetPathWithoutImageExtension return its input
        /// unchanged.
        /// </summary>
        public static bool StripImageExtension = true;

        private static string[] imageExtensions = new string[] { ".astc", ".pvr", ".png", ".jpg" };

        private static string[] subImageExtensions = new string[] { ".etc1", ".etc2" };

        private static string[] definitionFileExtensions = new string[] { ".fop", ".sip", ".sgp", ".act", ".ita", ".cos" };

        private static string[] materialDefinitionFileExtensions = new string[] { ".mtl" };

        public static bool HasImageExtension(this string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();

            return imageExtensions.Contains(ext);
        }

        public static bool HasDefinitionFileExtension(this string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();

            return definitionFileExtensions.Contains(ext);
        }

        public static bool HasMaterialDefinitionFileExtension(this string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();

            return materialDefinitionFileExtensions.Contains(ext);
        }

        public static string GetPathWithoutImageExtension(this string fileName)
        {
            if (StripImageExtension)
            {
                string ext = Path.GetExtension(fileName).ToLowerInvariant();

                if (imageExtensions.Contains(ext))
                {
                    // The lowercase extension has the same length as the original, so trimming by
                    // its length removes exactly the suffix.
                    fileName = fileName.Substring(0, fileName.Length - ext.Length);
                }

                // This check runs even when no image extension matched, so "tex.etc1" also becomes
                // "tex".
                string subExt = Path.GetExtension(fileName).ToLowerInvariant();

                if (subImageExtensions.Contains(subExt))
                {
                    fileName = fileName.Substring(0, fileName.Length - subExt.Length);
                }
            }

            return fileName;
        }
    }
}
