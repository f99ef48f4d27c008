/*
 * Parses one string into a dictionary of string keys and string values.
 */
using System.Collections.Generic;

namespace Cirrious.MvvmCross.Parse.StringDictionary
{
    public interface IMvxStringDictionaryParser
    {
        IDictionary<string, string> Parse(string textToParse);
    }
}
