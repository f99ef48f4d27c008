/* Stand-in for the game's native jpeg-turbo plug-in: decodes through Debian's libturbojpeg. */
#include <stdlib.h>
#include <turbojpeg.h>

typedef void (*FillBufferCallback)(unsigned char *buffer, int *bytesAvailable, void **dummy, void *objectHandle);
typedef void (*OnHeaderReadyCallback)(int width, int height, int depth, int samples, void *objectHandle);
typedef void (*WriteScanlineCallback)(unsigned char *buffer, int bytesAvailable, void *objectHandle);

void InitLibrary_JpegTurbo(void)
{
}

/* Reads the whole file through fillBufferCallback (bufferSize bytes at most per call, until it
   gives none), reports the header, then hands over one scanline per call: RGB, or one byte per
   pixel for greyscale files. On a broken file nothing is reported. */
void Decompress_JpegTurbo(FillBufferCallback fillBufferCallback, int bufferSize, WriteScanlineCallback writeScanlineCallback,
	OnHeaderReadyCallback headerCallback, void *objectHandle)
{
	unsigned char *data = NULL, *pixels = NULL;
	unsigned long size = 0, capacity = 0;
	int width, height, subsamp, colorspace, samples, pixelFormat, y;
	tjhandle handle;

	if (bufferSize <= 0)
		return;

	for (;;) {
		int bytesAvailable = bufferSize;
		void *dummy = NULL;
		if (size + bufferSize > capacity) {
			unsigned char *grown;
			capacity = (size + bufferSize) * 2;
			grown = realloc(data, capacity);
			if (grown == NULL) {
				free(data);
				return;
			}
			data = grown;
		}
		fillBufferCallback(data + size, &bytesAvailable, &dummy, objectHandle);
		if (bytesAvailable <= 0)
			break;
		size += bytesAvailable > bufferSize ? bufferSize : bytesAvailable;
	}

	handle = tjInitDecompress();
	if (handle == NULL) {
		free(data);
		return;
	}

	if (size > 0 && tjDecompressHeader3(handle, data, size, &width, &height, &subsamp, &colorspace) == 0) {
		samples = colorspace == TJCS_GRAY ? 1 : 3;
		pixelFormat = samples == 1 ? TJPF_GRAY : TJPF_RGB;
		pixels = malloc((size_t)width * height * samples);
		/* libturbojpeg reports recoverable warnings as -1 too; the pixels are good then. */
		if (pixels != NULL
			&& (tjDecompress2(handle, data, size, pixels, width, 0, height, pixelFormat, 0) == 0
				|| tjGetErrorCode(handle) == TJERR_WARNING)) {
			headerCallback(width, height, 1, samples, objectHandle);
			for (y = 0; y < height; ++y)
				writeScanlineCallback(pixels + (size_t)y * width * samples, width * samples, objectHandle);
		}
		free(pixels);
	}

	tjDestroy(handle);
	free(data);
}
