/*
 * Holds one process-wide service provider that Initialize builds and ResolveService hands out, so
 * Initialize must run before any resolve. It registers the logger wrapper around the host log, the
 * order cache, the helpers and mapper, a typed HTTP client that carries the base URL and API key
 * from settings, and the JSON options.
 */
using System;
using Get.Plugin.RalleLin.Cache;
using Get.Plugin.RalleLin.Dtos;
using Get.Plugin.RalleLin.Helpers;
using Get.Plugin.RalleLin.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api;
using Get.Plugin.RalleLin.Properties;

namespace Get.Plugin.RalleLin;

public static class DependencyInjectionContainer
{
    private static IServiceProvider _serviceProvider;

    public static void Initialize()
    {
        var services = new ServiceCollection();

        services.AddSingleton<ILog>(_ => new LoggerWrapper(PluginContext.Log));
        services.AddSingleton<IOrderCache, OrderCache>();
        services.AddSingleton<IVatCalculateHelper, VatCalculateHelper>();
        services.AddSingleton<IDiscountCalculateHelper, DiscountCalculateHelper>();
        services.AddScoped<IOrderMapper, OrderMapper>();

        services.AddHttpClient<IApiClient, ApiClient>(client => 
        {
            client.BaseAddress = new Uri(Settings.Default.BaseUrl);
            // Every request made through this typed client carries this header.
            client.DefaultRequestHeaders.Add("x-api-key", Settings.Default.Token);
        });

        services.AddJsonOptions();

        _serviceProvider = services.BuildServiceProvider();
    }

    public static T ResolveService<T>()
    {
        if (_serviceProvider == null)
            throw new InvalidOperationException("DI container has not been initialized. Call DIContainer.Initialize before using it.");

        var service = _serviceProvider.GetService<T>();

        // GetService returns null for an unregistered type, and this check turns that into an
        // exception that names the type.
        if (service == null)
            throw new InvalidOperationException($"Service {typeof(T).Name} not registered");

        return service;
    }
}
