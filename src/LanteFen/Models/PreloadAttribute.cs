/*
 * Marker attribute with no members, allowed only on properties.
 */
using System;

namespace LanteFen.Models
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PreloadAttribute : Attribute
    {
    }
}
