/*
 * Registers one shared JsonSerializerOptions with camelCase property names, which ApiClient
 * receives for serializing request bodies.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;

namespace Get.Plugin.RalleLin;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddJsonOptions(this IServiceCollection services)
    {
        services.AddSingleton(new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        });

        return services;
    }
}
