/*
 * Builds relative webhook paths for sales orders; the overload with an iteration number appends
 * "-wastage{n}" to the id, so iteration 2 gives "webhooks/sales-orders/{id}-wastage2/cancelled".
 */
using System;

namespace Get.Plugin.RalleLin;

public class ApiEndpoints
{
    public static string CreateCompletedOrderEndpoint(Guid orderId) => $"webhooks/sales-orders/{orderId}/completed";
    public static string CreateCancelledOrderEndpoint(Guid orderId) => $"webhooks/sales-orders/{orderId}/cancelled";

    public static string CreateCancelledOrderEndpoint(Guid orderId, int iterationNumber) => $"webhooks/sales-orders/{orderId}-wastage{iterationNumber}/cancelled";
    public const string CreateOrChangeOrder = "webhooks/sales-orders";
}
