// Stand-in for MvvmCross: string-to-type parsing, simple property dictionaries and lifetime events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Platform
{
    public class MvxStringToTypeParser : IMvxStringToTypeParser, IMvxFillableStringToTypeParser
    {
        public interface IParser
        {
            object ReadValue(string input, string fieldOrParameterName);
        }

        public interface IExtraParser
        {
            bool Parses(Type t);
            object ReadValue(Type t, string input, string fieldOrParameterName);
        }

        private class ValueParser : IParser
        {
            private readonly Type _type;
            public ValueParser(Type type) { _type = type; }
            public object ReadValue(string input, string fieldOrParameterName)
            {
                if (string.IsNullOrEmpty(input))
                    return Activator.CreateInstance(_type);
                // Text that cannot be parsed makes Convert.ChangeType throw here and stops the
                // whole read. The value parsers in MvvmCross itself parse with TryParse instead:
                // on failure they trace an error and return the type's default value.
                return Convert.ChangeType(input, _type, CultureInfo.InvariantCulture);
            }
        }

        private class StringParser : IParser
        {
            public object ReadValue(string input, string fieldOrParameterName) { return input; }
        }

        private class GuidParser : IParser
        {
            public object ReadValue(string input, string fieldOrParameterName) { return string.IsNullOrEmpty(input) ? Guid.Empty : Guid.Parse(input); }
        }

        private class EnumParser : IExtraParser
        {
            public bool Parses(Type t) { return t.IsEnum; }
            public object ReadValue(Type t, string input, string fieldOrParameterName)
            {
                if (string.IsNullOrEmpty(input))
                    return Activator.CreateInstance(t);
                return Enum.Parse(t, input, true);
            }
        }

        private class NullableParser : IExtraParser
        {
            public bool Parses(Type t) { return Nullable.GetUnderlyingType(t) != null; }
            public object ReadValue(Type t, string input, string fieldOrParameterName)
            {
                if (string.IsNullOrEmpty(input))
                    return null;
                return Default.ReadValue(input, Nullable.GetUnderlyingType(t), fieldOrParameterName);
            }
        }

        private static MvxStringToTypeParser _default;

        public static MvxStringToTypeParser Default
        {
            get
            {
                IMvxStringToTypeParser registered;
                if (Mvx.TryResolve(out registered) && registered is MvxStringToTypeParser)
                    return (MvxStringToTypeParser)registered;
                return _default ?? (_default = new MvxStringToTypeParser());
            }
        }

        public IDictionary<Type, IParser> TypeParsers { get; private set; }
        public IList<IExtraParser> ExtraParsers { get; private set; }

        public MvxStringToTypeParser()
        {
            TypeParsers = new Dictionary<Type, IParser>
            {
                { typeof(string), new StringParser() },
                { typeof(Guid), new GuidParser() },
            };
            foreach (var type in new[] { typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(char), typeof(DateTime) })
                TypeParsers[type] = new ValueParser(type);
            ExtraParsers = new List<IExtraParser> { new EnumParser(), new NullableParser() };
        }

        public bool TypeSupported(Type targetType)
        {
            return TypeParsers.ContainsKey(targetType) || ExtraParsers.Any(x => x.Parses(targetType));
        }

        public object ReadValue(string rawValue, Type targetType, string fieldOrParameterName)
        {
            IParser parser;
            if (TypeParsers.TryGetValue(targetType, out parser))
                return parser.ReadValue(rawValue, fieldOrParameterName);
            var extra = ExtraParsers.FirstOrDefault(x => x.Parses(targetType));
            if (extra != null)
                return extra.ReadValue(targetType, rawValue, fieldOrParameterName);
            throw new MvxException("Parameter type {0} not supported for {1}", targetType.Name, fieldOrParameterName);
        }
    }

    public static class MvxSimplePropertyDictionaryExtensionMethods
    {
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            if (input == null)
                return new Dictionary<string, string>();

            var dictionary = input as IDictionary<string, string>;
            if (dictionary != null)
                return dictionary;

            var toReturn = new Dictionary<string, string>();
            var parser = MvxStringToTypeParser.Default;
            foreach (var property in input.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                if (!parser.TypeSupported(property.PropertyType))
                {
                    Mvx.Trace("Skipping serialization of property {0} - don't know how to serialize type {1}", property.Name, property.PropertyType.Name);
                    continue;
                }
                var value = property.GetValue(input, null);
                toReturn[property.Name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return toReturn;
        }
    }

    public class MvxLifetimeEventArgs : EventArgs
    {
        public MvxLifetimeEventArgs(MvxLifetimeEvent lifetimeEvent)
        {
            LifetimeEvent = lifetimeEvent;
        }

        public MvxLifetimeEvent LifetimeEvent { get; private set; }
    }

    public interface IMvxSingletonCache
    {
        IMvxSettings Settings { get; }
        IMvxInpcInterceptor InpcInterceptor { get; }
    }

    /// <summary>
    /// Holds the settings and the property-changed interceptor once resolved, so every model object
    /// reads them without going through the container.
    /// </summary>
    public class MvxSingletonCache : MvxSingleton<IMvxSingletonCache>, IMvxSingletonCache
    {
        private bool _settingsResolved;
        private IMvxSettings _settings;
        private bool _interceptorResolved;
        private IMvxInpcInterceptor _interceptor;

        public static IMvxSingletonCache Initialize()
        {
            return Instance ?? new MvxSingletonCache();
        }

        private MvxSingletonCache()
        {
        }

        public IMvxSettings Settings
        {
            get
            {
                if (!_settingsResolved)
                {
                    Mvx.TryResolve(out _settings);
                    _settingsResolved = _settings != null;
                }
                return _settings;
            }
        }

        public IMvxInpcInterceptor InpcInterceptor
        {
            get
            {
                if (!_interceptorResolved)
                {
                    Mvx.TryResolve(out _interceptor);
                    _interceptorResolved = true;
                }
                return _interceptor;
            }
        }
    }

    public class MvxSettings : IMvxSettings
    {
        public MvxSettings()
        {
            AlwaysRaiseInpcOnUserInterfaceThread = true;
        }

        public bool AlwaysRaiseInpcOnUserInterfaceThread { get; set; }
    }
}
