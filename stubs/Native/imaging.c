/* Stand-in for the game's native imaging plug-in: PNG row defiltering. */
#include <stdlib.h>

void InitLibrary_Imaging(void)
{
}

/* Restores one PNG row in place. cur and prev hold bpp leading bytes that only serve as left
   neighbours; the row's bytes run from index bpp to rowSize - 1. */
void PngDefilter(unsigned char *cur, int rowSize, const unsigned char *prev, int bpp, int filterType)
{
	int x, r;

	switch (filterType) {
	case 1:
		for (x = bpp, r = 0; x < rowSize; x++, r++)
			cur[x] += cur[r];
		break;
	case 2:
		for (x = bpp; x < rowSize; x++)
			cur[x] += prev[x];
		break;
	case 3:
		for (x = bpp, r = 0; x < rowSize; x++, r++)
			cur[x] += (unsigned char)((cur[r] + prev[x]) / 2);
		break;
	case 4:
		for (x = bpp, r = 0; x < rowSize; x++, r++) {
			int a = cur[r], b = prev[x], c = prev[r];
			int p = a + b - c;
			int pa = abs(p - a), pb = abs(p - b), pc = abs(p - c);
			cur[x] += (unsigned char)(pa <= pb && pa <= pc ? a : pb <= pc ? b : c);
		}
		break;
	default:
		break;
	}
}
