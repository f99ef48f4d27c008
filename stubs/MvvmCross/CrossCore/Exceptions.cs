// Stand-in for MvvmCross CrossCore: MvxException and exception helpers.
using System;

namespace Cirrious.CrossCore.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException()
        {
        }

        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(string messageFormat, params object[] messageFormatArguments)
            : base(string.Format(messageFormat, messageFormatArguments))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(string.Format(messageFormat, formatArguments), innerException)
        {
        }
    }
}

namespace Cirrious.CrossCore
{
    public static class MvxExceptionExtensionMethods
    {
        public static string ToLongString(this Exception exception)
        {
            if (exception == null)
                return "null exception";
            if (exception.InnerException != null)
                return string.Format("{0}: {1}\n\t{2}\nInnerException was {3}", exception.GetType().Name, exception.Message, exception.StackTrace, exception.InnerException.ToLongString());
            return string.Format("{0}: {1}\n\t{2}", exception.GetType().Name, exception.Message, exception.StackTrace);
        }

        public static Exceptions.MvxException MvxWrap(this Exception exception, string messageFormat, params object[] formatArguments)
        {
            return new Exceptions.MvxException(exception, messageFormat, formatArguments);
        }
    }
}
