// Stand-in for the front behind PluginContext: it holds orders and custom data, prints each
// message and log line, and raises notifications when the front's part calls OnNext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public class FrontOperations
    {
        private readonly ConcurrentDictionary<string, string> _customData = new();

        /// <summary>
        /// The orders that the front holds.
        /// </summary>
        public List<IOrder> Orders { get; } = [];

        /// <summary>
        /// Every message shown to the user, as "Notification: text" or "Error: text".
        /// </summary>
        public ConcurrentQueue<string> Messages { get; } = new();

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted, bool onlyOpened) =>
            Orders.Where(o => (includeDeleted || o.Status != OrderStatus.Deleted) && (!onlyOpened || o.Status < OrderStatus.Closed))
                  .ToList();

        public void AddOrUpdateCustomData(string key, string value) => _customData[key] = value;

        public string TryGetCustomData(string key) => _customData.TryGetValue(key, out var value) ? value : null;

        public void AddNotificationMessage(string message, string source) => Show($"Notification: {message}", source);

        public void AddErrorMessage(string message, string source) => Show($"Error: {message}", source);

        private void Show(string message, string source)
        {
            Messages.Enqueue(message);
            Console.WriteLine($"front [{source}] {message}");
        }
    }

    public class FrontNotifications
    {
        public Subject<EntityChangedEventArgs<IOrder>> OrderChanged { get; } = new();

        /// <summary>
        /// The storned order, the storno's id and the user who storned it.
        /// </summary>
        public Subject<(IOrder, Guid, IUser)> OrderStorned { get; } = new();
    }

    /// <summary>
    /// The front's plug-in log: each line is kept and printed.
    /// </summary>
    public class FrontLog : ILog
    {
        public ConcurrentQueue<string> Lines { get; } = new();

        public void Info(string message) => Write("INFO", message);
        public void InfoFormat(string format, object arg) => Write("INFO", string.Format(format, arg));
        public void InfoFormat(string format, object arg0, object arg1) => Write("INFO", string.Format(format, arg0, arg1));
        public void InfoFormat(string format, object arg0, object arg1, object arg2) => Write("INFO", string.Format(format, arg0, arg1, arg2));
        public void InfoFormat(string format, params object[] args) => Write("INFO", string.Format(format, args));
        public void Warn(string message) => Write("WARN", message);
        public void WarnFormat(string format, object arg) => Write("WARN", string.Format(format, arg));
        public void WarnFormat(string format, object arg0, object arg1) => Write("WARN", string.Format(format, arg0, arg1));
        public void WarnFormat(string format, object arg0, object arg1, object arg2) => Write("WARN", string.Format(format, arg0, arg1, arg2));
        public void WarnFormat(string format, params object[] args) => Write("WARN", string.Format(format, args));
        public void Error(string message) => Write("ERROR", message);
        public void ErrorFormat(string format, object arg) => Write("ERROR", string.Format(format, arg));
        public void ErrorFormat(string format, object arg0, object arg1) => Write("ERROR", string.Format(format, arg0, arg1));
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) => Write("ERROR", string.Format(format, arg0, arg1, arg2));
        public void ErrorFormat(string format, params object[] args) => Write("ERROR", string.Format(format, args));
        public void Error(string message, Exception exception) => Write("ERROR", $"{message}: {exception}");

        private void Write(string level, string text)
        {
            Lines.Enqueue($"{level} {text}");
            Console.WriteLine($"log {level} {text}");
        }
    }
}
