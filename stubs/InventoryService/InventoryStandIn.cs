// Stand-in for the inventory service: it listens on the loopback address that its caller gives,
// records and prints each request, keeps each sales order by its "id", and answers the completed
// and cancelled calls with 404 for an id that it never received.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace InventoryService;

public record ReceivedRequest(string Method, string Path, string ApiKey, string Body);

public sealed class InventoryStandIn : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, string> _salesOrders = new();

    public ConcurrentQueue<ReceivedRequest> Requests { get; } = new();

    /// <param name="baseUrl">e.g. "http://127.0.0.1:5080/"</param>
    public InventoryStandIn(string baseUrl)
    {
        _listener.Prefixes.Add(baseUrl);
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream);
            var request = new ReceivedRequest(context.Request.HttpMethod, context.Request.Url!.AbsolutePath.Trim('/'),
                                              context.Request.Headers["x-api-key"], await reader.ReadToEndAsync());
            Requests.Enqueue(request);
            Console.WriteLine($"inventory <- {request.Method} /{request.Path} x-api-key: {request.ApiKey} body: {request.Body}");

            context.Response.StatusCode = Answer(request);
            context.Response.Close();
        }
    }

    private int Answer(ReceivedRequest request)
    {
        if (request.Method != "POST")
            return 404;

        if (request.Path == "webhooks/sales-orders")
        {
            _salesOrders[JsonDocument.Parse(request.Body).RootElement.GetProperty("id").GetString()!] = request.Body;
            return 200;
        }

        var followUp = Regex.Match(request.Path, "^webhooks/sales-orders/(.+)/(completed|cancelled)$");
        return followUp.Success && _salesOrders.ContainsKey(followUp.Groups[1].Value) ? 200 : 404;
    }

    public void Dispose() => _listener.Close();
}
