/*
 * Checks the file-name helpers: an image path loses its image extension and then a compression
 * extension before it, other paths stay whole, and upper-case extensions still count.
 */
using EvdaFen.Fob;
using Xunit;

namespace Tests.EvdaFen
{
    public class FileNameExtensionMethodsTests
    {
        [Fact]
        public void ImagePathLosesImageThenCompressionExtension()
        {
            Assert.Equal("Art/Tex", "Art/Tex.etc2.PVR".GetPathWithoutImageExtension());
            Assert.Equal("Art/Tex", "Art/Tex.etc1".GetPathWithoutImageExtension());
            Assert.Equal("Art/Model.fop", "Art/Model.fop".GetPathWithoutImageExtension());
            Assert.True("a.JPG".HasImageExtension());
            Assert.True("a.cos".HasDefinitionFileExtension());
            Assert.False("a.png".HasMaterialDefinitionFileExtension());
        }
    }
}
