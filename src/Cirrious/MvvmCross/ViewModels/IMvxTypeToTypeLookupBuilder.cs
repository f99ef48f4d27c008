/*
 * Builds a type-to-type dictionary from an array of source assemblies.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxTypeToTypeLookupBuilder
    {
        IDictionary<Type, Type> Build(Assembly[] sourceAssemblies);
    }
}
