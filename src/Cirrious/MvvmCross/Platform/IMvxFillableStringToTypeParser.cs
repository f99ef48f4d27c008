/*
 * Exposes the parser tables of a string-to-type parser: a dictionary of parsers keyed by type and
 * a list of extra parsers. Both are get-only properties of modifiable collection types, so callers
 * extend them through the collections' own Add methods.
 */
using System;
using System.Collections.Generic;

namespace Cirrious.MvvmCross.Platform
{
    public interface IMvxFillableStringToTypeParser
    {
        IDictionary<Type, MvxStringToTypeParser.IParser> TypeParsers { get; }
        IList<MvxStringToTypeParser.IExtraParser> ExtraParsers { get; }
    }
}
