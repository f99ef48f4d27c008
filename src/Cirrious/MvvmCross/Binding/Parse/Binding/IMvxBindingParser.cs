/*
 * Parses binding text into either a whole serializable binding specification or a single binding
 * description, reporting success through a Boolean and an out value.
 */
using System;

namespace Cirrious.MvvmCross.Binding.Parse.Binding
{
    public interface IMvxBindingParser
    {
        Boolean TryParseBindingSpecification(String text, out MvxSerializableBindingSpecification requestedBindings);
        Boolean TryParseBindingDescription(string text, out MvxSerializableBindingDescription requestedDescription);
    }
}
