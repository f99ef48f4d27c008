// Stand-in for the Unity engine: StackTraceUtility (the calling stack as text, one "Type:Method(params)" line per frame).
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            var text = new StringBuilder();
            // Reads no file or line, unlike Unity, whose frames add "(at file:line)" where known.
            foreach (StackFrame frame in new StackTrace(1, false).GetFrames())
            {
                var method = frame.GetMethod();
                if (method == null) continue;
                string type = method.DeclaringType == null ? string.Empty : method.DeclaringType.FullName;
                string parameters = string.Join(", ", method.GetParameters().Select(p => p.ParameterType.Name));
                text.Append(type).Append(':').Append(method.Name).Append('(').Append(parameters).Append(")\n");
            }
            return text.ToString();
        }
    }
}
