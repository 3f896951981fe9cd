/*
 * Sends JSON POST requests through an injected HttpClient, whose base address and default headers
 * are set at registration, and logs the URL, header names, body and response of every call.
 * Callers pass a relative endpoint and an optional payload, and a null payload posts no content. A
 * non-success status becomes an HttpRequestException, so a normal return means the server answered
 * with a 2xx code.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Get.Plugin.RalleLin.Interfaces;
using Resto.Front.Api;

namespace Get.Plugin.RalleLin;

public class ApiClient : IApiClient
{
    private readonly HttpClient _httpClient;
    private readonly ILog _logger;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public ApiClient(HttpClient httpClient, ILog logger, JsonSerializerOptions jsonSerializerOptions)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _logger = logger;
        _jsonSerializerOptions = jsonSerializerOptions;
    }

    public async Task PostAsync<TRequest>(string endpoint, TRequest data)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentNullException(nameof(endpoint));

            HttpContent httpContent = null;

            // Only the header names are logged, so the x-api-key value added at registration never
            // reaches the log.
            var headerNames = string.Join(", ", _httpClient.DefaultRequestHeaders.Select(h => h.Key));

            if (data != null)
            {
                var json = JsonSerializer.Serialize(data, _jsonSerializerOptions);
                
                _logger.Info($"POST Request to URL: {_httpClient.BaseAddress}{endpoint}\n" +
                    $"Headers: {headerNames} " +
                    $"Request Body: {json}");

                // The payload is serialized with the injected options, so its property names
                // follow their naming policy.
                httpContent = new StringContent(json, Encoding.UTF8, "application/json");
            }

            else
            {
                _logger.Info($"POST Request to URL: {_httpClient.BaseAddress}{endpoint}\n" +
                    $"Headers: {headerNames}" +
                    $"[No body]");
            }

            // The endpoint is relative and is resolved against the client's BaseAddress.
            var response = await _httpClient.PostAsync(endpoint, httpContent);

            _logger.Info($"Received response with status code: {response.StatusCode}");

            var responseBody = await response.Content.ReadAsStringAsync();

            if (!string.IsNullOrWhiteSpace(responseBody))
            {
                _logger.Info($"Response Body: {responseBody}");
            }

            // The body is read and logged before the status check, so the text of an error
            // response still appears in the log.
            if (!response.IsSuccessStatusCode)
            {
                _logger.Error($"Error when making a request to {endpoint}. Status Code: {response.StatusCode}, Reason: {response.ReasonPhrase}");
                throw new HttpRequestException($"Error while execute request: {response.StatusCode}, reason: {response.ReasonPhrase}");
            }
        }

        catch (HttpRequestException)
        {
            // An HttpRequestException, whether from the status check above or from the transport,
            // is rethrown without the generic error log.
            throw;
        }

        catch (Exception ex)
        {
            // Anything else, such as a blank endpoint or a timeout, is logged here and then
            // rethrown unchanged.
            _logger.Error("Got unexpected error in PostAsync", ex);
            throw;
        }
    }
}
