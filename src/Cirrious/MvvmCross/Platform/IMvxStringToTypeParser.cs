/*
 * Checks whether a target type is supported, and reads a raw string into that type given a field
 * or parameter name.
 */
using System;

namespace Cirrious.MvvmCross.Platform
{
    public interface IMvxStringToTypeParser
    {
        bool TypeSupported(Type targetType);
        object ReadValue(string rawValue, Type targetType, string fieldOrParameterName);
    }
}
