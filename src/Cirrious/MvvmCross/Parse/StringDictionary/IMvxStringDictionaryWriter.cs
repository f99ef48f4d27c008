/*
 * Writes a dictionary of string keys and values out as a single string.
 */
using System.Collections.Generic;

namespace Cirrious.MvvmCross.Parse.StringDictionary
{
    public interface IMvxStringDictionaryWriter
    {
        string Write(IDictionary<string, string> dictionary);
    }
}
