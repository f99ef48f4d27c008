// Stand-in for MvvmCross CrossCore and plugins: small contracts the game's MvvmCross interfaces name.
using System;

namespace Cirrious.CrossCore.IoC
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxConditionalConventionalAttribute : Attribute
    {
        public abstract bool IsConditionSatisfied { get; }
    }
}

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public abstract class MvxImage<T>
    {
        protected MvxImage(T rawImage)
        {
            RawImage = rawImage;
        }

        public T RawImage { get; private set; }

        public abstract int GetSizeInBytes();
    }
}

namespace Cirrious.MvvmCross.Plugins.ResourceLoader
{
    public interface IMvxResourceObject
    {
    }
}
