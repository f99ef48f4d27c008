/*
 * Splits a source property path string into an ordered list of property tokens.
 */
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.Parse.PropertyPath.PropertyTokens;

namespace Cirrious.MvvmCross.Binding.Parse.PropertyPath
{
    public interface IMvxSourcePropertyPathParser
    {
        IList<MvxPropertyToken> Parse(string textToParse);
    }
}
