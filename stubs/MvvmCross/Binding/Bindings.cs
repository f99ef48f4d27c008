// Stand-in for MvvmCross Binding: full bindings, binding contexts and the fluent binding API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Bindings.SourceSteps;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.ExpressionParse;

namespace Cirrious.MvvmCross.Binding.Bindings
{
    public interface IMvxBinding : IDisposable
    {
    }

    public interface IMvxUpdateableBinding : IMvxBinding
    {
        object DataContext { get; set; }
    }

    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public string SourceText { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public MvxBindingMode Mode { get; set; }
    }

    /// <summary>
    /// Connects one source expression on the data context to one target binding: source changes
    /// are pushed into the target, and for two-way bindings target changes go back to the source.
    /// </summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly IMvxSourceStep _sourceStep;
        private readonly IMvxTargetBinding _targetBinding;
        private readonly MvxBindingMode _mode;
        private object _dataContext;
        private bool _isUpdatingTarget;

        public MvxFullBinding(object source, object target, MvxBindingDescription description)
        {
            _description = description;
            var targetName = description.TargetName;
            if (string.IsNullOrEmpty(targetName))
            {
                IMvxBindingNameLookup nameLookup;
                if (target != null && Mvx.TryResolve(out nameLookup))
                    targetName = nameLookup.DefaultFor(target.GetType());
            }

            IMvxTargetBindingFactory factory;
            // When no IMvxTargetBindingFactory is registered, or the target is null, this stub
            // only logs a warning and binds to an MvxNullTargetBinding. MvvmCross takes the
            // factory from its binding singleton cache instead, which fails when binding setup has
            // not run.
            if (target != null && Mvx.TryResolve(out factory))
                _targetBinding = factory.CreateBinding(target, targetName);
            if (_targetBinding == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Failed to create target binding for {0} on {1}", targetName ?? "(default)", target == null ? "null" : target.GetType().Name);
                _targetBinding = new MvxNullTargetBinding();
            }

            IMvxSourceStep step;
            try
            {
                // This stub parses the binding text here with its own MvxSourceStepParser. In
                // MvvmCross the description already carries a parsed source step description from
                // its registered binding parser, and MvxFullBinding does not parse text. A parse
                // error becomes a literal UnsetValue step. With no data context and no
                // FallbackValue the target is then left alone; otherwise the target gets
                // FallbackValue, or null when there is none.
                step = MvxSourceStepParser.Parse(description.SourceText);
            }
            catch (FormatException exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Problem parsing binding {0}", exception.Message);
                step = new MvxLiteralSourceStep(MvxBindingConstant.UnsetValue);
            }
            if (description.Converter != null)
                step = new MvxConvertingSourceStep(step, description.Converter, description.ConverterParameter);
            step.TargetType = _targetBinding.TargetType;
            _sourceStep = step;

            _mode = description.Mode == MvxBindingMode.Default ? _targetBinding.DefaultMode : description.Mode;
            if (_mode == MvxBindingMode.Default)
                _mode = MvxBindingMode.OneWay;

            if (_mode != MvxBindingMode.OneTime && _mode != MvxBindingMode.OneWayToSource)
                _sourceStep.Changed += OnSourceChanged;
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _targetBinding.SubscribeToEvents();
                _targetBinding.ValueChanged += OnTargetChanged;
            }

            DataContext = source;
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                _sourceStep.DataContext = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTargetFromSource();
            }
        }

        private void OnSourceChanged(object sender, EventArgs args)
        {
            UpdateTargetFromSource();
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs args)
        {
            if (_isUpdatingTarget)
                return;
            _sourceStep.SetValue(args.Value);
        }

        private void UpdateTargetFromSource()
        {
            var value = _sourceStep.GetValue();
            if (value == MvxBindingConstant.DoNothing)
                return;
            if (value == MvxBindingConstant.UnsetValue)
            {
                if (_dataContext == null && _description.FallbackValue == null)
                    return;
                value = _description.FallbackValue;
            }
            try
            {
                _isUpdatingTarget = true;
                _targetBinding.SetValue(value);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Problem seen during binding execution for {0} - problem {1}", _description.SourceText, exception.ToLongString());
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        public void Dispose()
        {
            _sourceStep.Changed -= OnSourceChanged;
            _targetBinding.ValueChanged -= OnTargetChanged;
            _sourceStep.Dispose();
            _targetBinding.Dispose();
        }
    }
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
    using Cirrious.MvvmCross.Binding.Bindings;

    public interface IMvxBindingContext : Cirrious.CrossCore.Core.IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void DelayBind(Action action);
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings);
        void ClearBindings(object clearKey);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<Action> _delayedActions = new List<Action>();
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _directBindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private readonly Dictionary<object, List<KeyValuePair<object, IMvxUpdateableBinding>>> _keyedBindings = new Dictionary<object, List<KeyValuePair<object, IMvxUpdateableBinding>>>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;
                _dataContext = value;
                OnDataContextChange();
                var handler = DataContextChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDataContextChange()
        {
            if (_delayedActions.Count != 0)
            {
                var actions = _delayedActions.ToList();
                _delayedActions.Clear();
                foreach (var action in actions)
                    action();
            }
            foreach (var binding in _directBindings.ToList())
                binding.Value.DataContext = _dataContext;
            foreach (var list in _keyedBindings.Values.ToList())
                foreach (var binding in list.ToList())
                    binding.Value.DataContext = _dataContext;
        }

        public void DelayBind(Action action)
        {
            if (_dataContext != null)
            {
                action();
                return;
            }
            _delayedActions.Add(action);
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            _directBindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
        }

        public void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings)
        {
            List<KeyValuePair<object, IMvxUpdateableBinding>> list;
            if (!_keyedBindings.TryGetValue(clearKey, out list))
                _keyedBindings[clearKey] = list = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
            list.AddRange(bindings);
        }

        public void ClearBindings(object clearKey)
        {
            List<KeyValuePair<object, IMvxUpdateableBinding>> list;
            if (!_keyedBindings.TryGetValue(clearKey, out list))
                return;
            _keyedBindings.Remove(clearKey);
            foreach (var binding in list)
                binding.Value.Dispose();
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _directBindings)
                binding.Value.Dispose();
            _directBindings.Clear();
            foreach (var key in _keyedBindings.Keys.ToList())
                ClearBindings(key);
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget view)
            where TOwningTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(view);
        }

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner contextOwner, TTarget target)
            where TTarget : class
        {
            return new MvxFluentBindingDescription<TTarget>(contextOwner, target);
        }

        public static void DelayBind(this IMvxBindingContextOwner contextOwner, Action bindingAction)
        {
            contextOwner.BindingContext.DelayBind(bindingAction);
        }

        public static void ClearBindings(this IMvxBindingContextOwner contextOwner, object clearKey)
        {
            contextOwner.BindingContext.ClearBindings(clearKey);
        }

        public static void ClearAllBindings(this IMvxBindingContextOwner contextOwner)
        {
            contextOwner.BindingContext.ClearAllBindings();
        }

        /// <summary>
        /// Binds each target by its binding text: the target property name, then the source
        /// expression (e.g. "active If(Count < 5, true, false)").
        /// </summary>
        public static void AddBindings(this IMvxBindingContextOwner contextOwner, IDictionary<object, string> bindingMap, object clearKey = null)
        {
            foreach (var pair in bindingMap)
            {
                var text = pair.Value.Trim();
                var split = 0;
                while (split < text.Length && !char.IsWhiteSpace(text[split]))
                    split++;
                // Each entry yields exactly one binding: the text is cut at its first whitespace
                // into a target name and a source expression. MvvmCross parses such text with its
                // binding description parser, which also takes several bindings separated by ';'
                // and keyword clauses such as Converter=. This stub does not. So "Text Name; Hint
                // Title" gives one binding with source text "Name; Hint Title". That text fails to
                // parse and ends as an UnsetValue step.
                var description = new MvxBindingDescription { TargetName = text.Substring(0, split), SourceText = text.Substring(split).Trim() };
                var binding = new MvxFullBinding(contextOwner.BindingContext.DataContext, pair.Key, description);
                contextOwner.AddBinding(pair.Key, binding, clearKey);
            }
        }

        public static void AddBinding(this IMvxBindingContextOwner contextOwner, object target, IMvxUpdateableBinding binding, object clearKey = null)
        {
            if (clearKey == null)
                contextOwner.BindingContext.RegisterBinding(target, binding);
            else
                contextOwner.BindingContext.RegisterBindingsWithClearKey(clearKey, new[] { new KeyValuePair<object, IMvxUpdateableBinding>(target, binding) });
        }
    }

    public abstract class MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        private readonly IMvxBindingContextOwner _bindingContextOwner;
        private readonly TTarget _target;
        protected readonly MvxBindingDescription BindingDescription = new MvxBindingDescription();
        protected object ClearBindingKey { get; set; }

        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
        {
            _bindingContextOwner = bindingContextOwner;
            _target = target;
        }

        protected static string TargetPropertyName(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            return MvxPropertyPathExpressions.GetPath(targetPropertyPath);
        }

        protected static string SourcePropertyPath<TSource>(Expression<Func<TSource, object>> sourceProperty)
        {
            return MvxPropertyPathExpressions.GetPath(sourceProperty);
        }

        public virtual void Apply()
        {
            ApplyBinding();
        }

        internal void ApplyBinding()
        {
            var binding = new MvxFullBinding(_bindingContextOwner.BindingContext.DataContext, _target, BindingDescription);
            _bindingContextOwner.AddBinding(_target, binding, ClearBindingKey);
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
            : base(bindingContextOwner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget> For(string targetPropertyName)
        {
            BindingDescription.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            return For(TargetPropertyName(targetPropertyPath));
        }

        public MvxFluentBindingDescription<TTarget> To(string sourcePath)
        {
            BindingDescription.SourceText = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourceProperty)
        {
            return To(SourcePropertyPath(sourceProperty));
        }

        public MvxFluentBindingDescription<TTarget> TwoWay() { return Mode(MvxBindingMode.TwoWay); }
        public MvxFluentBindingDescription<TTarget> OneWay() { return Mode(MvxBindingMode.OneWay); }
        public MvxFluentBindingDescription<TTarget> OneWayToSource() { return Mode(MvxBindingMode.OneWayToSource); }
        public MvxFluentBindingDescription<TTarget> OneTime() { return Mode(MvxBindingMode.OneTime); }

        public MvxFluentBindingDescription<TTarget> Mode(MvxBindingMode mode)
        {
            BindingDescription.Mode = mode;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithConversion(string converterName, object converterParameter = null)
        {
            return WithConversion(MvxFluentBindingConverterLookup.Find(converterName), converterParameter);
        }

        public MvxFluentBindingDescription<TTarget> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            BindingDescription.Converter = converter;
            BindingDescription.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithFallback(object fallback)
        {
            BindingDescription.FallbackValue = fallback;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> WithClearBindingKey(object clearBindingKey)
        {
            ClearBindingKey = clearBindingKey;
            return this;
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        private readonly IMvxFluentBindingDescriptionSet<TSource> _set;

        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target)
            : base(bindingContextOwner, target)
        {
        }

        internal MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target, IMvxFluentBindingDescriptionSet<TSource> set)
            : base(bindingContextOwner, target)
        {
            _set = set;
        }

        /// <summary>
        /// Starts the next binding of the set this binding belongs to.
        /// </summary>
        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            return _set.Bind(childTarget);
        }

        /// <summary>
        /// A binding of a set applies the whole set, so a chain of Bind calls can end in Apply.
        /// </summary>
        public override void Apply()
        {
            if (_set != null)
                _set.Apply();
            else
                base.Apply();
        }

        /// <summary>
        /// The bound command runs with this parameter.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            return WithConversion(new Cirrious.MvvmCross.Binding.ValueConverters.MvxCommandParameterValueConverter(), parameter);
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            BindingDescription.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            return For(TargetPropertyName(targetPropertyPath));
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            BindingDescription.SourceText = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            return To(SourcePropertyPath(sourceProperty));
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() { return Mode(MvxBindingMode.TwoWay); }
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() { return Mode(MvxBindingMode.OneWay); }
        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() { return Mode(MvxBindingMode.OneWayToSource); }
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() { return Mode(MvxBindingMode.OneTime); }

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            BindingDescription.Mode = mode;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            return WithConversion(MvxFluentBindingConverterLookup.Find(converterName), converterParameter);
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            BindingDescription.Converter = converter;
            BindingDescription.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback)
        {
            BindingDescription.FallbackValue = fallback;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithClearBindingKey(object clearBindingKey)
        {
            ClearBindingKey = clearBindingKey;
            return this;
        }
    }

    internal static class MvxFluentBindingConverterLookup
    {
        public static IMvxValueConverter Find(string converterName)
        {
            IMvxValueConverterLookup lookup;
            if (!Mvx.TryResolve(out lookup))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "No value converter registry - converter {0} not found", converterName);
                return null;
            }
            return lookup.Find(converterName);
        }
    }

    internal interface IMvxFluentBindingDescriptionSet<TSource>
    {
        MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class;
        void Apply();
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IMvxFluentBindingDescriptionSet<TSource>
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _bindingContextOwner;
        private readonly List<IApplicable> _applicables = new List<IApplicable>();

        private interface IApplicable
        {
            void Apply();
        }

        private class Applicable<TTarget> : IApplicable where TTarget : class
        {
            private readonly MvxFluentBindingDescription<TTarget, TSource> _description;
            public Applicable(MvxFluentBindingDescription<TTarget, TSource> description) { _description = description; }
            public void Apply() { _description.ApplyBinding(); }
        }

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind()
        {
            return Bind(_bindingContextOwner);
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_bindingContextOwner, childTarget, this);
            _applicables.Add(new Applicable<TChildTarget>(description));
            return description;
        }

        public void Apply()
        {
            foreach (var applicable in _applicables)
                applicable.Apply();
            _applicables.Clear();
        }
    }
}
