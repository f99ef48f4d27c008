// Stand-in for MvvmCross Binding: modes, trace, target bindings, factories, name and converter registries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;

namespace Cirrious.MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource,
    }

    public static class MvxBindingConstant
    {
        public static readonly object DoNothing = new object();
        public static readonly object UnsetValue = new object();
    }

    public static class MvxBindingTrace
    {
        public static MvxTraceLevel TraceBindingLevel = MvxTraceLevel.Warning;

        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            if (level < TraceBindingLevel)
                return;
            MvxTrace.TaggedTrace(level, "MvxBind", message, args);
        }

        public static void Trace(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Diagnostic, message, args);
        }
    }

    public static class MvxBindingTypeExtensions
    {
        public static object MakeSafeValue(this Type propertyType, object value)
        {
            if (value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
                value = null;
            if (propertyType == typeof(object))
                return value;
            if (propertyType == typeof(string))
                return value == null ? null : (value as string ?? Convert.ToString(value, CultureInfo.CurrentCulture));
            if (value == null)
                return propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            if (propertyType.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (underlying.IsEnum)
                return value is string ? Enum.Parse(underlying, (string)value, true) : Enum.ToObject(underlying, value);
            if (underlying == typeof(bool))
                return IsTrue(value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            return value;
        }

        public static bool IsTrue(object value)
        {
            if (value == null || value == MvxBindingConstant.UnsetValue)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is string)
                return ((string)value).Length > 0;
            if (value is IConvertible && MvxBindingNumbers.IsNumber(value))
                return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            return true;
        }
    }

    internal static class MvxBindingNumbers
    {
        public static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                   || value is long || value is ulong || value is float || value is double || value is decimal || value is Enum;
        }

        public static bool IsIntegral(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
        }
    }

    /// <summary>
    /// Registers the binding services: target factories, default binding names, value converters.
    /// Setups and subclasses fill them through the Fill* methods.
    /// </summary>
    public class MvxBindingBuilder
    {
        /// <summary>
        /// This stub's registration only sets up target binding factories, value converters and
        /// default binding names, whereas MvvmCross's own builder also registers the binder, the
        /// source binding factories and the binding description parsers, so a setup that resolves
        /// those finds nothing registered here.
        /// </summary>
        public virtual void DoRegistration()
        {
            CreateSingleton();
            RegisterCore();
            RegisterValueConverterRegistryFiller();
            RegisterBindingNameRegistry();
            RegisterPlatformSpecificComponents();
        }

        /// <summary>
        /// Empty in this stub, so no binding singleton cache is created, unlike MvvmCross, whose
        /// builder initializes that cache here before the other registrations.
        /// </summary>
        protected virtual void CreateSingleton()
        {
        }

        protected virtual void RegisterCore()
        {
            var registry = new MvxTargetBindingFactoryRegistry();
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            Mvx.RegisterSingleton<IMvxTargetBindingFactory>(registry);
            FillTargetFactories(registry);
        }

        protected virtual void RegisterValueConverterRegistryFiller()
        {
            var registry = new MvxValueConverterRegistry();
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(registry);
            Mvx.RegisterSingleton<IMvxValueConverterLookup>(registry);
            FillValueConverters(registry);
        }

        protected virtual void RegisterBindingNameRegistry()
        {
            var registry = new MvxBindingNameRegistry();
            Mvx.RegisterSingleton<IMvxBindingNameRegistry>(registry);
            Mvx.RegisterSingleton<IMvxBindingNameLookup>(registry);
            FillDefaultBindingNames(registry);
        }

        protected virtual void RegisterPlatformSpecificComponents()
        {
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
        }

        protected virtual void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
        {
        }
    }
}

namespace Cirrious.CrossCore.Converters
{
    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    /// <summary>
    /// Converters by name; like MvvmCross, a name is found with or without its "ValueConverter" or
    /// "Converter" suffix.
    /// </summary>
    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public IMvxValueConverter Find(string converterName)
        {
            if (string.IsNullOrEmpty(converterName))
                return null;
            IMvxValueConverter toReturn;
            lock (_converters)
            {
                if (_converters.TryGetValue(converterName, out toReturn)
                    || _converters.TryGetValue(converterName + "ValueConverter", out toReturn)
                    || _converters.TryGetValue(converterName + "Converter", out toReturn))
                    return toReturn;
            }
            MvxTrace.Trace(MvxTraceLevel.Warning, "Could not find named converter {0}", converterName);
            return null;
        }

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
                _converters[name] = converter;
        }
    }

    public static class MvxValueConverterRegistryExtensions
    {
        public static void Fill(this IMvxValueConverterRegistry registry, IEnumerable<Assembly> assemblies)
        {
            if (assemblies == null)
                return;
            foreach (var assembly in assemblies)
                registry.Fill(assembly);
        }

        public static void Fill(this IMvxValueConverterRegistry registry, Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type))
                    continue;
                if (type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var converter = (IMvxValueConverter)Activator.CreateInstance(type);
                registry.AddOrOverwrite(type.Name, converter);
                var name = type.Name;
                if (name.EndsWith("ValueConverter"))
                    registry.AddOrOverwrite(name.Substring(0, name.Length - "ValueConverter".Length), converter);
                else if (name.EndsWith("Converter"))
                    registry.AddOrOverwrite(name.Substring(0, name.Length - "Converter".Length), converter);
            }
        }

        public static void Fill(this IMvxValueConverterRegistry registry, IEnumerable<Type> holders)
        {
            if (holders == null)
                return;
            foreach (var holder in holders)
                registry.Fill(holder);
        }

        public static void Fill(this IMvxValueConverterRegistry registry, Type holder)
        {
            foreach (var field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var converter = field.GetValue(null) as IMvxValueConverter;
                if (converter != null)
                    registry.AddOrOverwrite(field.Name, converter);
            }
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SubscribeToEvents();
        void SetValue(object value);
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public abstract class MvxBinding : IDisposable
    {
        ~MvxBinding()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    public abstract class MvxTargetBinding : MvxBinding, IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target
        {
            get { return _target.Target; }
        }

        public virtual void SubscribeToEvents()
        {
        }

        public abstract Type TargetType { get; }

        public abstract void SetValue(object value);

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public virtual MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        protected virtual void FireValueChanged(object newValue)
        {
            var handler = ValueChanged;
            if (handler != null)
                handler(this, new MvxTargetChangedEventArgs(newValue));
        }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target)
            : base(target)
        {
        }

        protected new TTarget Target
        {
            get { return (TTarget)base.Target; }
        }

        public override Type TargetType
        {
            get { return typeof(TValue); }
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            SetValue(target, (TValue)typeof(TValue).MakeSafeValue(value));
        }

        protected abstract void SetValue(TTarget target, TValue value);
    }

    /// <summary>
    /// Binds a public property or field of the target by reflection.
    /// </summary>
    public class MvxReflectionTargetBinding : MvxTargetBinding
    {
        private readonly PropertyInfo _property;
        private readonly FieldInfo _field;

        public MvxReflectionTargetBinding(object target, PropertyInfo property)
            : base(target)
        {
            _property = property;
        }

        public MvxReflectionTargetBinding(object target, FieldInfo field)
            : base(target)
        {
            _field = field;
        }

        public override Type TargetType
        {
            get { return _property != null ? _property.PropertyType : _field.FieldType; }
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            var safeValue = TargetType.MakeSafeValue(value);
            if (_property != null)
                _property.SetValue(target, safeValue, null);
            else
                _field.SetValue(target, safeValue);
        }
    }

    /// <summary>
    /// Binds a command to a target's property or field holding an ICommand.
    /// </summary>
    public class MvxNullTargetBinding : MvxTargetBinding
    {
        public MvxNullTargetBinding()
            : base(null)
        {
        }

        public override Type TargetType
        {
            get { return typeof(object); }
        }

        public override void SetValue(object value)
        {
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }

    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; private set; }
        public string Name { get; private set; }
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetFakePropertyName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetFakePropertyName = targetFakePropertyName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get { return new[] { new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName) }; }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var castTarget = target as TTarget;
            if (castTarget == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Passed an invalid target for MvxCustomBindingFactory");
                return null;
            }
            return _targetBindingCreator(castTarget);
        }
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<string, IMvxPluginTargetBindingFactory> _lookups = new Dictionary<string, IMvxPluginTargetBindingFactory>();

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null)
                return null;

            IMvxTargetBinding binding;
            if (TryCreateSpecificFactoryBinding(target, targetName, out binding))
                return binding;

            if (TryCreateReflectionBasedBinding(target, targetName, out binding))
                return binding;

            return null;
        }

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            foreach (var supported in factory.SupportedTypes)
                _lookups[GenerateKey(supported.Type, supported.Name)] = factory;
        }

        private bool TryCreateSpecificFactoryBinding(object target, string name, out IMvxTargetBinding binding)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                IMvxPluginTargetBindingFactory factory;
                if (_lookups.TryGetValue(GenerateKey(type, name), out factory))
                {
                    binding = factory.CreateBinding(target, name);
                    if (binding != null)
                        return true;
                }
            }
            foreach (var type in target.GetType().GetInterfaces())
            {
                IMvxPluginTargetBindingFactory factory;
                if (_lookups.TryGetValue(GenerateKey(type, name), out factory))
                {
                    binding = factory.CreateBinding(target, name);
                    if (binding != null)
                        return true;
                }
            }
            binding = null;
            return false;
        }

        /// <summary>
        /// Unlike MvvmCross's own registry, this stub also falls back to a case-insensitive name
        /// match, binds writable public fields, and never binds events.
        /// </summary>
        private static bool TryCreateReflectionBasedBinding(object target, string name, out IMvxTargetBinding binding)
        {
            binding = null;
            if (string.IsNullOrEmpty(name))
                return false;
            var type = target.GetType();
            var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public)
                           ?? type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (property != null && property.CanWrite)
            {
                binding = new MvxReflectionTargetBinding(target, property);
                return true;
            }
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public)
                        ?? type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (field != null && !field.IsInitOnly)
            {
                binding = new MvxReflectionTargetBinding(target, field);
                return true;
            }
            return false;
        }

        private static string GenerateKey(Type type, string name)
        {
            return type.FullName + ":" + name;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TView, IMvxTargetBinding> creator)
            where TView : class
        {
            registry.RegisterFactory(new MvxCustomBindingFactory<TView>(customName, creator));
        }
    }

    public interface IMvxBindingNameLookup
    {
        string DefaultFor(Type type);
    }

    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);
    }

    public class MvxBindingNameRegistry : IMvxBindingNameLookup, IMvxBindingNameRegistry
    {
        private readonly Dictionary<Type, string> _lookup = new Dictionary<Type, string>();

        public string DefaultFor(Type type)
        {
            for (var candidate = type; candidate != null; candidate = candidate.BaseType)
            {
                string name;
                if (_lookup.TryGetValue(candidate, out name))
                    return name;
            }
            foreach (var candidate in type.GetInterfaces())
            {
                string name;
                if (_lookup.TryGetValue(candidate, out name))
                    return name;
            }
            return null;
        }

        public void AddOrOverwrite(Type type, string name)
        {
            _lookup[type] = name;
        }
    }

    public static class MvxBindingNameRegistryExtensions
    {
        public static void AddOrOverwrite<T>(this IMvxBindingNameRegistry registry, string name)
        {
            registry.AddOrOverwrite(typeof(T), name);
        }

        public static void AddOrOverwrite<T>(this IMvxBindingNameRegistry registry, System.Linq.Expressions.Expression<Func<T, object>> nameExpression)
        {
            registry.AddOrOverwrite(typeof(T), Cirrious.MvvmCross.Binding.ExpressionParse.MvxPropertyPathExpressions.GetPath(nameExpression));
        }
    }
}
