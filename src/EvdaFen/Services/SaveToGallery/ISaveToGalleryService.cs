/*
 * Saves the image at a file path to the photo album and returns a bool.
 */
namespace EvdaFen.Services.SaveToGallery
{
	public interface ISaveToGalleryService
	{
		bool SaveImageToPhotoAlbum(string sourceFilePath);
	}
}
