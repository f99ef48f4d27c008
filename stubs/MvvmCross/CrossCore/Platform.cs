// Stand-in for MvvmCross CrossCore: tracing and text serialization contracts.
using System;
using Cirrious.CrossCore.Core;

namespace Cirrious.CrossCore.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error,
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);
        void Trace(MvxTraceLevel level, string tag, string message);
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    public interface IMvxTextSerializer
    {
        T DeserializeObject<T>(string inputText);
        string SerializeObject(object toSerialise);
        object DeserializeObject(Type type, string inputText);
    }

    public class MvxDebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            Trace(level, tag, message());
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            System.Diagnostics.Debug.WriteLine(tag + ":" + level + ":" + message);
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            Trace(level, tag, args == null || args.Length == 0 ? message : string.Format(message, args));
        }
    }

    public class MvxTrace : MvxSingleton<IMvxTrace>, IMvxTrace
    {
        public static string DefaultTag = "mvx";

        private readonly IMvxTrace _realTrace;

        public static void Initialize()
        {
            if (Instance != null)
                return;
            var trace = new MvxTrace();
        }

        private MvxTrace()
        {
            IMvxTrace realTrace;
            Mvx.TryResolve(out realTrace);
            _realTrace = realTrace;
        }

        private static IMvxTrace Target
        {
            get
            {
                var mvxTrace = Instance as MvxTrace;
                if (mvxTrace != null && mvxTrace._realTrace != null)
                    return mvxTrace._realTrace;
                IMvxTrace registered;
                if (Mvx.TryResolve(out registered))
                    return registered;
                return null;
            }
        }

        public static void TaggedTrace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            var target = Target;
            // The message reaches the target unchanged. MvvmCross's MvxTrace prefixes each message
            // with the seconds elapsed since tracing started.
            if (target != null)
                target.Trace(level, tag, message, args);
        }

        public static void TaggedTrace(string tag, string message, params object[] args)
        {
            TaggedTrace(MvxTraceLevel.Diagnostic, tag, message, args);
        }

        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            TaggedTrace(level, DefaultTag, message, args);
        }

        public static void Trace(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Diagnostic, message, args);
        }

        public static void Warning(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Warning, message, args);
        }

        public static void Error(string message, params object[] args)
        {
            Trace(MvxTraceLevel.Error, message, args);
        }

        void IMvxTrace.Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            var target = Target;
            if (target != null)
                target.Trace(level, tag, message);
        }

        void IMvxTrace.Trace(MvxTraceLevel level, string tag, string message)
        {
            var target = Target;
            if (target != null)
                target.Trace(level, tag, message);
        }

        void IMvxTrace.Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            TaggedTrace(level, tag, message, args);
        }
    }
}
