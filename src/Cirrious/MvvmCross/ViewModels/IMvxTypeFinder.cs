/*
 * Maps a candidate type to a found type, which may be null.
 */
using System;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxTypeFinder
    {
        Type FindTypeOrNull(Type candidateType);
    }
}
