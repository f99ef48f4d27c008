/*
 * Combines several source steps into one binding value. It reports the combined source type, reads
 * a value with a success flag, and writes a value back. It also gives the types each sub-step
 * should target for a given overall target type.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.Bindings.SourceSteps;

namespace Cirrious.MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        Type SourceType(IEnumerable<IMvxSourceStep> steps);
        bool TryGetValue(IEnumerable<IMvxSourceStep> steps, out object value);
        void SetValue(IEnumerable<IMvxSourceStep> steps, object value);
        IEnumerable<Type> SubStepTargetTypes(IEnumerable<IMvxSourceStep> subSteps, Type overallTargetType);
    }
}
