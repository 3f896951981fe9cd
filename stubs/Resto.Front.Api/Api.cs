// Stand-in for the front's plug-in API (namespace Resto.Front.Api): only the members that the
// plug-in calls, written from its callers. No registry serves the real API.
using System;

namespace Resto.Front.Api
{
    /// <summary>
    /// A plug-in that the front creates at start and disposes at stop.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, object arg);
        void InfoFormat(string format, object arg0, object arg1);
        void InfoFormat(string format, object arg0, object arg1, object arg2);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, object arg);
        void WarnFormat(string format, object arg0, object arg1);
        void WarnFormat(string format, object arg0, object arg1, object arg2);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
        void ErrorFormat(string format, object arg);
        void ErrorFormat(string format, object arg0, object arg1);
        void ErrorFormat(string format, object arg0, object arg1, object arg2);
        void ErrorFormat(string format, params object[] args);
        void Error(string message, Exception exception);
    }

    /// <summary>
    /// What the front hands to its plug-ins. The front's part (the example, the tests) sets it up
    /// before it creates a plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static FrontOperations Operations { get; set; } = new FrontOperations();
        public static FrontNotifications Notifications { get; set; } = new FrontNotifications();
        public static FrontLog Log { get; set; } = new FrontLog();
    }

    public class EntityChangedEventArgs<T>(T entity)
    {
        public T Entity { get; } = entity;
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Names the licence module of a plug-in. Licensing is the front's own: nothing here checks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute(int moduleId) : Attribute
    {
        public int ModuleId { get; } = moduleId;
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }
}
