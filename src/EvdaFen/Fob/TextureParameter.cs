/*
 * Holds sampling settings for one texture. SetParameters fills them from a dictionary of boxed
 * values, and ToUVTransform copies them into a UVTransform. SetParameters changes only fields
 * whose keys are present, unboxing each value as byte or float. Under C# unboxing rules, a boxed
 * value of any other type throws InvalidCastException. The final offset is always recomputed at
 * the end from the current scale and the raw offset.
 */
namespace EvdaFen.Fob
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class TextureParameter
    {
        public TextureSlot?     texSlot   = null;
        public string           texName   = String.Empty;
        public Vector2          uvOffset  = Vector2.zero;
        public Vector2          uvScale   = Vector2.one;
        /// <summary>
        /// Raw offset as read from uOffset and vOffset. The public uvOffset is derived from it and
        /// from uvScale.
        /// </summary>
        private Vector2         _uvOffset = Vector2.zero;
        public FilterMode       filterMode= FilterMode.Bilinear;
        public TextureWrapMode  wrapMode  = TextureWrapMode.Repeat;
        public bool             uMirror   = false;
        public bool             vMirror   = false;

        public TextureParameter()
        { }

        public UVTransform ToUVTransform()
        {
            UVTransform uvTransform = new UVTransform();
            uvTransform.uvOffset = this.uvOffset;
            uvTransform.uvScale  = this.uvScale;
            uvTransform.uMirror  = this.uMirror;
            uvTransform.vMirror  = this.vMirror;
            
            // Both tile flags follow the single wrapMode, so U and V always tile together.
            uvTransform.uTile = wrapMode == TextureWrapMode.Repeat; 
            uvTransform.vTile = wrapMode == TextureWrapMode.Repeat;
            return uvTransform;
        }

        public void SetParameters(Dictionary<string, object> parameters)
        {
            object oParam;
            
            // Filter modes
            if (parameters.TryGetValue("filterType", out oParam))
            {
                // A value of 2 selects Point filtering; every other value selects Trilinear.
                filterMode = (byte)oParam != 2 ? FilterMode.Trilinear : FilterMode.Point;
            }

            // Wrap modes
            if (parameters.TryGetValue("uTile", out oParam) || parameters.TryGetValue("vTile", out oParam))
            {
                // One value drives both axes: uTile if that key exists, otherwise vTile. A value
                // of 0 clamps, and anything else repeats.
                wrapMode = (byte)oParam == 0 ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
            }

            // Mirroring
            if (parameters.TryGetValue("uMirror", out oParam))
            {
                uMirror = (byte)oParam != 0;
            }
            if (parameters.TryGetValue("vMirror", out oParam))
            {
                vMirror = (byte)oParam != 0;
            }

            // Texture scaling
            if (parameters.TryGetValue("uTiling", out oParam))
            {
                uvScale.x = (float) oParam;
            }
            if (parameters.TryGetValue("vTiling", out oParam))
            {
                uvScale.y = (float) oParam;
            }

            // Texture offsets
            if (parameters.TryGetValue("uOffset", out oParam))
            {
                _uvOffset.x = (float) oParam;
            }
            if (parameters.TryGetValue("vOffset", out oParam))
            {
                _uvOffset.y = (float) oParam;
            }
            
            // For uTiling 2 and uOffset 0, this gives 0.5 - 1/(2*2) + 0 = 0.25. For scale 1 and
            // raw offset 0, it gives 0. The line runs on every call, even when no offset or tiling
            // keys were supplied.
            uvOffset.x = 0.5f - 1.0f / (2.0f * uvScale.x) + _uvOffset.x;
            uvOffset.y = 0.5f - 1.0f / (2.0f * uvScale.y) + _uvOffset.y;
        }
    }
}
