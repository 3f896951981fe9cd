/*
 * Decorates the host log so that every message is prefixed with the class and method that called
 * the logging method. Each public method builds the prefix and forwards to the matching method of
 * the inner log. For the Format methods the prefix goes in front of the format string, so the
 * arguments still fill the same placeholders.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Resto.Front.Api;

namespace Get.Plugin.RalleLin;

public class LoggerWrapper : ILog
{
    private readonly ILog _innerLog;
        
    public LoggerWrapper(ILog innerLog)
    {
        _innerLog = innerLog;
    }

    public void Info(string message)
    {
        var context = GetCallerContext();
        _innerLog.Info($"{context} {message}");
    }

    public void InfoFormat(string format, object arg)
    {
        var context = GetCallerContext();
        _innerLog.InfoFormat($"{context} {format}", arg);
    }

    public void InfoFormat(string format, object arg0, object arg1)
    {
        var context = GetCallerContext();
        _innerLog.InfoFormat($"{context} {format}", arg0, arg1);
    }

    public void InfoFormat(string format, object arg0, object arg1, object arg2)
    {
        var context = GetCallerContext();
        _innerLog.InfoFormat($"{context} {format}", arg0, arg1, arg2);
    }

    public void InfoFormat(string format, params object[] args)
    {
        var context = GetCallerContext();
        // args binds to the inner params overload in normal form, so its elements fill {0}, {1}
        // and so on rather than the whole array becoming one argument.
        _innerLog.InfoFormat($"{context} {format}", args);
    }

    public void Warn(string message)
    {
        var context = GetCallerContext();
        _innerLog.Warn($"{context} {message}");
    }

    public void WarnFormat(string format, object arg)
    {
        var context = GetCallerContext();
        _innerLog.WarnFormat($"{context} {format}", arg);
    }

    public void WarnFormat(string format, object arg0, object arg1)
    {
        var context = GetCallerContext();
        _innerLog.WarnFormat($"{context} {format}", arg0, arg1);
    }

    public void WarnFormat(string format, object arg0, object arg1, object arg2)
    {
        var context = GetCallerContext();
        _innerLog.WarnFormat($"{context} {format}", arg0, arg1, arg2);
    }

    public void WarnFormat(string format, params object[] args)
    {
        var context = GetCallerContext();
        _innerLog.WarnFormat($"{context} {format}", args);
    }

    public void Error(string message)
    {
        var context = GetCallerContext();
        _innerLog.Error($"{context} {message}");
    }

    public void ErrorFormat(string format, object arg)
    {
        var context = GetCallerContext();
        _innerLog.ErrorFormat($"{context} {format}", arg);
    }

    public void ErrorFormat(string format, object arg0, object arg1)
    {
        var context = GetCallerContext();
        _innerLog.ErrorFormat($"{context} {format}", arg0, arg1);
    }

    public void ErrorFormat(string format, object arg0, object arg1, object arg2)
    {
        var context = GetCallerContext();
        _innerLog.ErrorFormat($"{context} {format}", arg0, arg1, arg2);
    }

    public void ErrorFormat(string format, params object[] args)
    {
        var context = GetCallerContext();
        _innerLog.ErrorFormat($"{context} {format}", args);
    }

    public void Error(string message, Exception exception)
    {
        var context = GetCallerContext();
        _innerLog.Error($"{context} {message}", exception);
    }

    private string GetCallerContext()
    {
        // Frame 0 would be this method and frame 1 the public logging method, so skipping two
        // frames lands on the code that called Info, Warn or Error. This holds only while
        // GetCallerContext is called directly from those methods; one more level of nesting would
        // report the wrong frame.
        var stackFrame = new StackTrace(skipFrames: 2, fNeedFileInfo: false).GetFrame(0);
            
        if (stackFrame?.GetMethod() != null)
        {
            var method = stackFrame.GetMethod();
            // DeclaringType can be null, hence the fallback; FullName includes the namespace.
            var callerClass = method.DeclaringType?.FullName ?? "Unknown";
            var callerMethod = method.Name;
            // For example, a call from method Send in class Demo.Sender gives
            // "[Demo.Sender.Send]".
            return $"[{callerClass}.{callerMethod}]";
        }

        // Used when the stack has no frame at that depth.
        return "[Unknown.Unknown.Unknown]"; 
    }
}
