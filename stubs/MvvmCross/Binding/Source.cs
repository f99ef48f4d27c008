// Stand-in for MvvmCross Binding: source steps, property paths and the To("...") expression language.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Parse.PropertyPath.PropertyTokens;

namespace Cirrious.MvvmCross.Binding.Parse.PropertyPath.PropertyTokens
{
    public abstract class MvxPropertyToken
    {
    }

    public class MvxPropertyNamePropertyToken : MvxPropertyToken
    {
        public MvxPropertyNamePropertyToken(string propertyText)
        {
            PropertyName = propertyText;
        }

        public string PropertyName { get; private set; }

        public override string ToString()
        {
            return "Property:" + PropertyName;
        }
    }

    public class MvxIndexerPropertyToken : MvxPropertyToken
    {
        public MvxIndexerPropertyToken(object key)
        {
            Key = key;
        }

        public object Key { get; private set; }

        public override string ToString()
        {
            return "Indexed:" + Key;
        }
    }

    public class MvxEmptyPropertyToken : MvxPropertyToken
    {
        public override string ToString()
        {
            return "Empty";
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Parse.PropertyPath
{
    public class MvxSourcePropertyPathParser : IMvxSourcePropertyPathParser
    {
        public IList<MvxPropertyToken> Parse(string textToParse)
        {
            var tokens = new List<MvxPropertyToken>();
            if (string.IsNullOrWhiteSpace(textToParse) || textToParse.Trim() == ".")
            {
                tokens.Add(new MvxEmptyPropertyToken());
                return tokens;
            }
            var text = textToParse.Trim();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (c == '.' || char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '[')
                {
                    var end = text.IndexOf(']', i);
                    if (end < 0)
                        throw new FormatException("Missing ] in " + text);
                    var keyText = text.Substring(i + 1, end - i - 1).Trim();
                    long number;
                    object key;
                    // Integer keys become a long, and any other key text becomes a string with
                    // surrounding quotes trimmed, both held in the one MvxIndexerPropertyToken.
                    // MvvmCross produces separate integer and string indexer token classes
                    // instead.
                    if (long.TryParse(keyText, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        key = number;
                    else
                        key = keyText.Trim('\'', '"');
                    tokens.Add(new MvxIndexerPropertyToken(key));
                    i = end + 1;
                    continue;
                }
                var start = i;
                while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    i++;
                if (start == i)
                    throw new FormatException("Unexpected character '" + c + "' in path " + text);
                tokens.Add(new MvxPropertyNamePropertyToken(text.Substring(start, i - start)));
            }
            return tokens;
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Parse.Binding
{
    public class MvxSerializableBindingDescription
    {
        public string Path { get; set; }
        public object Literal { get; set; }
        public string Function { get; set; }
        public IList<MvxSerializableBindingDescription> Sources { get; set; }
        public string Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public MvxBindingMode Mode { get; set; }
    }

    public class MvxSerializableBindingSpecification : Dictionary<string, MvxSerializableBindingDescription>
    {
    }
}

namespace Cirrious.MvvmCross.Binding.ExpressionParse
{
    public static class MvxPropertyPathExpressions
    {
        public static string GetPath(LambdaExpression expression)
        {
            var parts = new List<string>();
            var current = expression.Body;
            while (current != null)
            {
                if (current.NodeType == ExpressionType.Convert || current.NodeType == ExpressionType.ConvertChecked)
                {
                    current = ((UnaryExpression)current).Operand;
                    continue;
                }
                if (current is MemberExpression)
                {
                    var member = (MemberExpression)current;
                    parts.Insert(0, member.Member.Name);
                    current = member.Expression;
                    continue;
                }
                if (current is MethodCallExpression && ((MethodCallExpression)current).Method.Name == "get_Item")
                {
                    var call = (MethodCallExpression)current;
                    var key = Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke();
                    var text = key is string ? "['" + key + "']" : "[" + key + "]";
                    if (parts.Count > 0)
                        parts[0] = text + "." + parts[0];
                    else
                        parts.Insert(0, text);
                    current = call.Object;
                    continue;
                }
                if (current.NodeType == ExpressionType.ArrayIndex)
                {
                    var binary = (BinaryExpression)current;
                    var key = Expression.Lambda(binary.Right).Compile().DynamicInvoke();
                    parts.Insert(0, "[" + key + "]");
                    current = binary.Left;
                    continue;
                }
                if (current is ParameterExpression)
                    break;
                throw new ArgumentException("Property expression must be of the form 'x => x.SomeProperty.SomeOtherProperty', not " + expression);
            }
            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                if (builder.Length > 0 && !part.StartsWith("["))
                    builder.Append('.');
                builder.Append(part);
            }
            return builder.ToString().Replace(".[", "[");
        }
    }

    public class MvxParsedExpression : IMvxParsedExpression
    {
        private readonly string _path;

        public MvxParsedExpression(string path)
        {
            _path = path;
        }

        public string Print()
        {
            return _path;
        }
    }

    public class MvxPropertyExpressionParser : IMvxPropertyExpressionParser
    {
        public IMvxParsedExpression Parse<TObj, TRet>(Expression<Func<TObj, TRet>> propertyPath)
        {
            return Parse((LambdaExpression)propertyPath);
        }

        public IMvxParsedExpression Parse(LambdaExpression propertyPath)
        {
            return new MvxParsedExpression(MvxPropertyPathExpressions.GetPath(propertyPath));
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Bindings.SourceSteps
{
    public interface IMvxSourceStep : IDisposable
    {
        Type TargetType { get; set; }
        Type SourceType { get; }
        object DataContext { get; set; }
        void SetValue(object value);
        event EventHandler Changed;
        object GetValue();
    }

    public abstract class MvxSourceStep : IMvxSourceStep
    {
        private object _dataContext;

        public Type TargetType { get; set; }

        public virtual Type SourceType
        {
            get { return typeof(object); }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value) && value != null)
                    return;
                _dataContext = value;
                OnDataContextChanged();
            }
        }

        public event EventHandler Changed;

        protected virtual void OnDataContextChanged()
        {
        }

        public virtual void SetValue(object value)
        {
        }

        public abstract object GetValue();

        protected void SendSourcePropertyChanged()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    public class MvxLiteralSourceStep : MvxSourceStep
    {
        private readonly object _literal;

        public MvxLiteralSourceStep(object literal)
        {
            _literal = literal;
        }

        public override Type SourceType
        {
            get { return _literal == null ? typeof(object) : _literal.GetType(); }
        }

        public override object GetValue()
        {
            return _literal;
        }
    }

    /// <summary>
    /// Follows a property path from the data context, listening to INotifyPropertyChanged on each
    /// object along the path and re-reading the value when any of them changes.
    /// </summary>
    public class MvxPathSourceStep : MvxSourceStep
    {
        private readonly IList<MvxPropertyToken> _tokens;
        private readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _listeners = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();

        public MvxPathSourceStep(IList<MvxPropertyToken> tokens)
        {
            _tokens = tokens;
        }

        public MvxPathSourceStep(string path)
            : this(new Parse.PropertyPath.MvxSourcePropertyPathParser().Parse(path))
        {
        }

        protected override void OnDataContextChanged()
        {
            Relisten();
        }

        private void Relisten()
        {
            ClearListeners();
            var current = DataContext;
            foreach (var token in _tokens)
            {
                if (current == null)
                    break;
                var notifying = current as INotifyPropertyChanged;
                if (notifying != null)
                {
                    var name = token is MvxPropertyNamePropertyToken ? ((MvxPropertyNamePropertyToken)token).PropertyName : "Item[]";
                    PropertyChangedEventHandler handler = (sender, args) =>
                    {
                        if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name || (name == "Item[]" && args.PropertyName.StartsWith("Item")))
                            OnPathChanged();
                    };
                    notifying.PropertyChanged += handler;
                    _listeners.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notifying, handler));
                }
                object next;
                if (!TryStep(current, token, out next))
                    break;
                current = next;
            }
        }

        private void OnPathChanged()
        {
            Relisten();
            SendSourcePropertyChanged();
        }

        private void ClearListeners()
        {
            foreach (var listener in _listeners)
                listener.Key.PropertyChanged -= listener.Value;
            _listeners.Clear();
        }

        private static bool TryStep(object current, MvxPropertyToken token, out object next)
        {
            next = null;
            if (token is MvxEmptyPropertyToken)
            {
                next = current;
                return true;
            }
            var named = token as MvxPropertyNamePropertyToken;
            if (named != null)
            {
                var property = FindProperty(current.GetType(), named.PropertyName);
                if (property != null)
                {
                    next = property.GetValue(current, null);
                    return true;
                }
                // This stub also reads public instance fields. MvvmCross source bindings resolve
                // only properties, so there a path naming a field fails to bind.
                var field = current.GetType().GetField(named.PropertyName, BindingFlags.Instance | BindingFlags.Public);
                if (field != null)
                {
                    next = field.GetValue(current);
                    return true;
                }
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Unable to bind: source property source not found {0} on {1}", named.PropertyName, current.GetType().Name);
                return false;
            }
            var indexed = (MvxIndexerPropertyToken)token;
            var list = current as System.Collections.IList;
            if (list != null && indexed.Key is long)
            {
                var index = (int)(long)indexed.Key;
                if (index < 0 || index >= list.Count)
                    return false;
                next = list[index];
                return true;
            }
            var indexer = current.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer == null)
                return false;
            var keyType = indexer.GetIndexParameters()[0].ParameterType;
            try
            {
                next = indexer.GetValue(current, new[] { keyType.MakeSafeValue(indexed.Key) });
                return true;
            }
            catch (TargetInvocationException)
            {
                return false;
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            try
            {
                return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            }
            catch (AmbiguousMatchException)
            {
                return type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.Name == name)
                    .OrderBy(p => Depth(type, p.DeclaringType)).First();
            }
        }

        private static int Depth(Type type, Type declaring)
        {
            var depth = 0;
            for (var t = type; t != null && t != declaring; t = t.BaseType)
                depth++;
            return depth;
        }

        public override object GetValue()
        {
            var current = DataContext;
            if (current == null)
                return MvxBindingConstant.UnsetValue;
            foreach (var token in _tokens)
            {
                if (current == null)
                    return MvxBindingConstant.UnsetValue;
                object next;
                if (!TryStep(current, token, out next))
                    return MvxBindingConstant.UnsetValue;
                current = next;
            }
            return current;
        }

        public override Type SourceType
        {
            get
            {
                var value = GetValue();
                return value == null || value == MvxBindingConstant.UnsetValue ? typeof(object) : value.GetType();
            }
        }

        public override void SetValue(object value)
        {
            var current = DataContext;
            for (var i = 0; i < _tokens.Count - 1; i++)
            {
                if (current == null || !TryStep(current, _tokens[i], out current))
                    return;
            }
            if (current == null)
                return;
            // Write-back in this stub reaches only a writable property named by the last token. A
            // path that breaks early, an indexer or empty last token, and a missing or read-only
            // property are all ignored without a trace. MvvmCross can also write back through an
            // indexer at the end of the path.
            var last = _tokens[_tokens.Count - 1] as MvxPropertyNamePropertyToken;
            if (last == null)
                return;
            var property = FindProperty(current.GetType(), last.PropertyName);
            if (property != null && property.CanWrite)
                property.SetValue(current, property.PropertyType.MakeSafeValue(value), null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                ClearListeners();
        }
    }

    /// <summary>
    /// A computed step: operators, If, Format and named value converters over child steps.
    /// </summary>
    public class MvxCombinerSourceStep : MvxSourceStep
    {
        private readonly IList<IMvxSourceStep> _subSteps;
        private readonly Func<object[], Type, object> _combine;

        public MvxCombinerSourceStep(IList<IMvxSourceStep> subSteps, Func<object[], Type, object> combine)
        {
            _subSteps = subSteps;
            _combine = combine;
            foreach (var step in _subSteps)
                step.Changed += (sender, args) => SendSourcePropertyChanged();
        }

        protected override void OnDataContextChanged()
        {
            foreach (var step in _subSteps)
                step.DataContext = DataContext;
        }

        public override object GetValue()
        {
            var values = _subSteps.Select(s => s.GetValue()).ToArray();
            try
            {
                return _combine(values, TargetType ?? typeof(object));
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Problem evaluating binding expression - {0}", exception.Message);
                return MvxBindingConstant.UnsetValue;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                foreach (var step in _subSteps)
                    step.Dispose();
        }
    }

    /// <summary>
    /// Applies a value converter to the value of its source step (WithConversion).
    /// </summary>
    public class MvxConvertingSourceStep : MvxSourceStep
    {
        private readonly IMvxSourceStep _source;
        private readonly IMvxValueConverter _converter;
        private readonly object _converterParameter;

        public MvxConvertingSourceStep(IMvxSourceStep source, IMvxValueConverter converter, object converterParameter)
        {
            _source = source;
            _converter = converter;
            _converterParameter = converterParameter;
            _source.Changed += (sender, args) => SendSourcePropertyChanged();
        }

        protected override void OnDataContextChanged()
        {
            _source.DataContext = DataContext;
        }

        public override object GetValue()
        {
            var value = _source.GetValue();
            if (value == MvxBindingConstant.UnsetValue)
                return value;
            try
            {
                return _converter.Convert(value, TargetType ?? typeof(object), _converterParameter, CultureInfo.CurrentUICulture);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Problem running converter {0} - {1}", _converter.GetType().Name, exception.Message);
                return MvxBindingConstant.UnsetValue;
            }
        }

        public override void SetValue(object value)
        {
            try
            {
                // ConvertBack is given _source.SourceType. For a path step that is the runtime
                // type of the value currently at the path, or object while that value is null or
                // unset. MvvmCross passes the declared type of the source property instead. For
                // example, a nullable int property that holds null gives the converter
                // typeof(object) here.
                _source.SetValue(_converter.ConvertBack(value, _source.SourceType, _converterParameter, CultureInfo.CurrentUICulture));
            }
            catch (NotImplementedException)
            {
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                _source.Dispose();
        }
    }

    /// <summary>
    /// Parses the binding expression language of To("..."): property paths, string and number
    /// literals, ! - + * / % &lt; &gt; &lt;= &gt;= == != &amp;&amp; ||, parentheses, If(c, a, b),
    /// Format(f, args...) and value converters called by name, Name(value[, parameter]).
    /// </summary>
    public class MvxSourceStepParser
    {
        private readonly string _text;
        private int _pos;

        private MvxSourceStepParser(string text)
        {
            _text = text ?? string.Empty;
        }

        public static IMvxSourceStep Parse(string text)
        {
            var parser = new MvxSourceStepParser(text);
            parser.SkipWhite();
            if (parser._pos >= parser._text.Length)
                return new MvxPathSourceStep(".");
            var step = parser.ParseOr();
            parser.SkipWhite();
            if (parser._pos < parser._text.Length)
                throw new FormatException("Unexpected text at " + parser._pos + " in binding '" + text + "'");
            return step;
        }

        private void SkipWhite()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
        }

        private bool TryRead(string symbol)
        {
            SkipWhite();
            if (string.CompareOrdinal(_text, _pos, symbol, 0, symbol.Length) != 0)
                return false;
            _pos += symbol.Length;
            return true;
        }

        private IMvxSourceStep Binary(IMvxSourceStep left, IMvxSourceStep right, Func<object, object, object> op)
        {
            return new MvxCombinerSourceStep(new[] { left, right }, (values, targetType) =>
            {
                if (values.Any(v => v == MvxBindingConstant.UnsetValue))
                    return MvxBindingConstant.UnsetValue;
                return op(values[0], values[1]);
            });
        }

        private IMvxSourceStep ParseOr()
        {
            var left = ParseAnd();
            while (TryRead("||"))
                left = Binary(left, ParseAnd(), (a, b) => MvxBindingTypeExtensions.IsTrue(a) || MvxBindingTypeExtensions.IsTrue(b));
            return left;
        }

        private IMvxSourceStep ParseAnd()
        {
            var left = ParseEquality();
            while (TryRead("&&"))
                left = Binary(left, ParseEquality(), (a, b) => MvxBindingTypeExtensions.IsTrue(a) && MvxBindingTypeExtensions.IsTrue(b));
            return left;
        }

        private IMvxSourceStep ParseEquality()
        {
            var left = ParseRelational();
            while (true)
            {
                if (TryRead("=="))
                    left = Binary(left, ParseRelational(), (a, b) => AreEqual(a, b));
                else if (TryRead("!="))
                    left = Binary(left, ParseRelational(), (a, b) => !AreEqual(a, b));
                else
                    return left;
            }
        }

        private IMvxSourceStep ParseRelational()
        {
            var left = ParseAdditive();
            while (true)
            {
                if (TryRead("<="))
                    left = Binary(left, ParseAdditive(), (a, b) => Compare(a, b) <= 0);
                else if (TryRead(">="))
                    left = Binary(left, ParseAdditive(), (a, b) => Compare(a, b) >= 0);
                else if (TryRead("<"))
                    left = Binary(left, ParseAdditive(), (a, b) => Compare(a, b) < 0);
                else if (TryRead(">"))
                    left = Binary(left, ParseAdditive(), (a, b) => Compare(a, b) > 0);
                else
                    return left;
            }
        }

        private IMvxSourceStep ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                if (TryRead("+"))
                    left = Binary(left, ParseMultiplicative(), Add);
                else if (TryRead("-"))
                    left = Binary(left, ParseMultiplicative(), (a, b) => Arithmetic(a, b, (x, y) => x - y, (x, y) => x - y));
                else
                    return left;
            }
        }

        private IMvxSourceStep ParseMultiplicative()
        {
            var left = ParseUnary();
            while (true)
            {
                if (TryRead("*"))
                    left = Binary(left, ParseUnary(), (a, b) => Arithmetic(a, b, (x, y) => x * y, (x, y) => x * y));
                else if (TryRead("/"))
                    left = Binary(left, ParseUnary(), (a, b) => Arithmetic(a, b, (x, y) => x / y, (x, y) => x / y));
                else if (TryRead("%"))
                    left = Binary(left, ParseUnary(), (a, b) => Arithmetic(a, b, (x, y) => x % y, (x, y) => x % y));
                else
                    return left;
            }
        }

        private IMvxSourceStep ParseUnary()
        {
            SkipWhite();
            if (_pos < _text.Length && _text[_pos] == '!' && !(_pos + 1 < _text.Length && _text[_pos + 1] == '='))
            {
                _pos++;
                var operand = ParseUnary();
                return new MvxCombinerSourceStep(new[] { operand }, (values, targetType) =>
                    values[0] == MvxBindingConstant.UnsetValue ? MvxBindingConstant.UnsetValue : (object)!MvxBindingTypeExtensions.IsTrue(values[0]));
            }
            if (_pos < _text.Length && _text[_pos] == '-' && _pos + 1 < _text.Length && !char.IsDigit(_text[_pos + 1]))
            {
                _pos++;
                var operand = ParseUnary();
                return Binary(new MvxLiteralSourceStep(0L), operand, (a, b) => Arithmetic(a, b, (x, y) => x - y, (x, y) => x - y));
            }
            return ParsePrimary();
        }

        private IMvxSourceStep ParsePrimary()
        {
            SkipWhite();
            if (_pos >= _text.Length)
                throw new FormatException("Unexpected end of binding '" + _text + "'");
            var c = _text[_pos];
            if (c == '(')
            {
                _pos++;
                var inner = ParseOr();
                if (!TryRead(")"))
                    throw new FormatException("Missing ) in binding '" + _text + "'");
                return inner;
            }
            if (c == '\'' || c == '"')
                return new MvxLiteralSourceStep(ReadString(c));
            if (char.IsDigit(c) || (c == '-' && _pos + 1 < _text.Length && char.IsDigit(_text[_pos + 1])))
                return new MvxLiteralSourceStep(ReadNumber());
            if (char.IsLetter(c) || c == '_' || c == '.' || c == '[')
            {
                var start = _pos;
                var name = ReadPath();
                SkipWhite();
                if (_pos < _text.Length && _text[_pos] == '(' && name.IndexOf('.') < 0 && name.IndexOf('[') < 0)
                {
                    _pos++;
                    var arguments = new List<IMvxSourceStep>();
                    SkipWhite();
                    if (!TryRead(")"))
                    {
                        do
                        {
                            arguments.Add(ParseOr());
                        }
                        while (TryRead(","));
                        if (!TryRead(")"))
                            throw new FormatException("Missing ) after arguments of " + name + " in binding '" + _text + "'");
                    }
                    return MakeFunction(name, arguments);
                }
                switch (name)
                {
                    case "true":
                        return new MvxLiteralSourceStep(true);
                    case "false":
                        return new MvxLiteralSourceStep(false);
                    case "null":
                        return new MvxLiteralSourceStep(null);
                }
                return new MvxPathSourceStep(name);
            }
            throw new FormatException("Unexpected character '" + c + "' in binding '" + _text + "'");
        }

        private string ReadPath()
        {
            var start = _pos;
            while (_pos < _text.Length)
            {
                var c = _text[_pos];
                if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                {
                    _pos++;
                    continue;
                }
                if (c == '[')
                {
                    var end = _text.IndexOf(']', _pos);
                    if (end < 0)
                        throw new FormatException("Missing ] in binding '" + _text + "'");
                    _pos = end + 1;
                    continue;
                }
                break;
            }
            return _text.Substring(start, _pos - start);
        }

        private string ReadString(char quote)
        {
            _pos++;
            var builder = new StringBuilder();
            while (_pos < _text.Length && _text[_pos] != quote)
            {
                if (_text[_pos] == '\\' && _pos + 1 < _text.Length)
                {
                    _pos++;
                    var escaped = _text[_pos];
                    builder.Append(escaped == 'n' ? '\n' : escaped == 't' ? '\t' : escaped);
                }
                else
                    builder.Append(_text[_pos]);
                _pos++;
            }
            if (_pos >= _text.Length)
                throw new FormatException("Missing closing quote in binding '" + _text + "'");
            _pos++;
            return builder.ToString();
        }

        private object ReadNumber()
        {
            var start = _pos;
            if (_text[_pos] == '-')
                _pos++;
            while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                _pos++;
            var number = _text.Substring(start, _pos - start);
            if (number.Contains("."))
                return double.Parse(number, CultureInfo.InvariantCulture);
            return long.Parse(number, CultureInfo.InvariantCulture);
        }

        private IMvxSourceStep MakeFunction(string name, List<IMvxSourceStep> arguments)
        {
            switch (name)
            {
                case "If":
                    return new MvxCombinerSourceStep(arguments, (values, targetType) =>
                    {
                        if (values.Length < 2 || values[0] == MvxBindingConstant.UnsetValue)
                            return MvxBindingConstant.UnsetValue;
                        if (MvxBindingTypeExtensions.IsTrue(values[0]))
                            return values[1];
                        return values.Length > 2 ? values[2] : MvxBindingConstant.UnsetValue;
                    });
                case "Format":
                    return new MvxCombinerSourceStep(arguments, (values, targetType) =>
                    {
                        if (values.Length == 0 || values.Any(v => v == MvxBindingConstant.UnsetValue))
                            return MvxBindingConstant.UnsetValue;
                        return string.Format(CultureInfo.CurrentUICulture, (values[0] ?? string.Empty).ToString(), values.Skip(1).ToArray());
                    });
            }

            IMvxValueConverterLookup lookup;
            IMvxValueConverter converter = null;
            if (Mvx.TryResolve(out lookup))
                converter = lookup.Find(name);
            if (converter == null)
                throw new FormatException("Unknown function or value converter " + name + " in binding '" + _text + "'");
            return new MvxCombinerSourceStep(arguments, (values, targetType) =>
            {
                if (values.Length == 0 || values[0] == MvxBindingConstant.UnsetValue)
                    return MvxBindingConstant.UnsetValue;
                var parameter = values.Length > 1 ? values[1] : null;
                if (parameter == MvxBindingConstant.UnsetValue)
                    parameter = null;
                return converter.Convert(values[0], targetType, parameter, CultureInfo.CurrentUICulture);
            });
        }

        private static bool AreEqual(object a, object b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            if (MvxBindingNumbers.IsNumber(a) && MvxBindingNumbers.IsNumber(b))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
            if (a is Enum && b is string)
                return string.Equals(a.ToString(), (string)b);
            if (b is Enum && a is string)
                return string.Equals(b.ToString(), (string)a);
            return a.Equals(b);
        }

        private static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (MvxBindingNumbers.IsNumber(a) && MvxBindingNumbers.IsNumber(b))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            if (a is string && b is string)
                return string.CompareOrdinal((string)a, (string)b);
            var comparable = a as IComparable;
            if (comparable != null)
                return comparable.CompareTo(Convert.ChangeType(b, a.GetType(), CultureInfo.InvariantCulture));
            throw new InvalidOperationException("Cannot compare " + a.GetType().Name + " with " + b.GetType().Name);
        }

        private static object Add(object a, object b)
        {
            if (a is string || b is string)
                return string.Concat(a, b);
            return Arithmetic(a, b, (x, y) => x + y, (x, y) => x + y);
        }

        private static object Arithmetic(object a, object b, Func<long, long, long> integral, Func<double, double, double> floating)
        {
            if (a == null || b == null)
                return null;
            if (MvxBindingNumbers.IsIntegral(a) && MvxBindingNumbers.IsIntegral(b))
                return integral(Convert.ToInt64(a, CultureInfo.InvariantCulture), Convert.ToInt64(b, CultureInfo.InvariantCulture));
            return floating(Convert.ToDouble(a, CultureInfo.InvariantCulture), Convert.ToDouble(b, CultureInfo.InvariantCulture));
        }
    }
}
