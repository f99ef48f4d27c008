/*
 * Rotates a texture's own pixels. It reads them, reorders them with LINQ, resizes the texture when
 * a quarter turn swaps its dimensions, and writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Texture2DExtensions
{
    public enum Rotation
    {
        Left,
        Right,
        HalfCircle
    }

    public static void Rotate(this Texture2D texture, Rotation rotation)
    {
        Color32[] originalPixels = texture.GetPixels32();

        IEnumerable<Color32> rotatedPixels;
        if (rotation == Rotation.HalfCircle)
        {
            rotatedPixels = originalPixels.Reverse();
        }
        else
        {
            // Yields the start index of each row; once reversed, these run from the top row down.
            var pixelsInQuery = from i in Enumerable.Range(0, texture.height)
                                select i * texture.width;
            var rotPixelsIndices = pixelsInQuery.Reverse().ToArray();

            // Output row r picks column r from every row, top to bottom. For rows [a b], [c d], [e
            // f] from the bottom up, this gives e c a, then f d b.
            rotatedPixels = Enumerable.Repeat(rotPixelsIndices, texture.width)
                .SelectMany(
                    (rotPixIndices, rowIndex) => rotPixIndices.Select(i => originalPixels[i + rowIndex]));

            if (rotation == Rotation.Right)
            {
                // A right turn is the left-turn sequence read in reverse.
                rotatedPixels = rotatedPixels.Reverse();
            }
        }

        Color32[] resultPixels = rotatedPixels.ToArray();
        if (rotation != Rotation.HalfCircle)
        {
            // Quarter turns swap width and height; a half turn keeps the size.
            texture.Resize(texture.height, texture.width);
        }
        texture.SetPixels32(resultPixels);
        texture.Apply();
    }
}
