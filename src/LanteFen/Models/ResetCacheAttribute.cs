/*
 * Marker attribute with no members, allowed only on methods.
 */
using System;

namespace LanteFen.Models
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ResetCacheAttribute : Attribute
    {
    }
}
