using Get.Plugin.RalleLin.Cache;
using Get.Plugin.RalleLin.Interfaces;
using Get.Plugin.RalleLin.Properties;
using InventoryService;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Tests;

/// <summary>
/// Closed and storned orders, through the plug-in in the stand-in front and the inventory stand-in.
/// </summary>
public sealed class OrderNotifierTests : IDisposable
{
    private readonly InventoryStandIn _inventory = new(Settings.Default.BaseUrl);

    public void Dispose() => _inventory.Dispose();

    [Fact]
    public async Task ClosedOrderPostsSaleThenCompletedUnlessStornedWithin30Seconds()
    {
        var line = Front.Line("Burger", price: 120, amount: 2);
        line.AssignedModifiers = [Front.Modifier("Cheese")];
        // The Soup line carries a removal, which marks it deleted, so only the Burger is expected
        // in the sale.
        var sold = Front.NewOrder(OrderStatus.Closed, line, Front.Line("Soup", removal: RemovalWriteoffTypes.None));
        var storned = Front.NewOrder(OrderStatus.Closed, Front.Line("Tea"));
        using var plugin = Front.Start();

        Front.Changed(sold);
        Front.Changed(storned);
        // The storno follows the change at once, well inside the 30 s before a completed
        // follow-up.
        Front.Storned(storned);

        Assert.True(await Front.Until(() => Front.Sales(_inventory, sold.Id.ToString()).Length == 1, seconds: 5));
        var sale = Front.Sales(_inventory, sold.Id.ToString()).Single();
        Assert.Equal("3f2504e0-4f89-11d3-9a0c-0305e82c3301", sale.GetProperty("branch").GetProperty("id").GetString());
        Assert.Equal("Main street restaurant", sale.GetProperty("branch").GetProperty("name").GetString());
        // placedAt is the order's OpenTime, written in UTC.
        Assert.Equal("2026-12-13T12:00:00Z", sale.GetProperty("placedAt").GetString());
        var item = sale.GetProperty("items").EnumerateArray().Single();
        Assert.Equal(("P-Burger", 2m), (item.GetProperty("id").GetString(), item.GetProperty("quantity").GetDecimal()));
        // With the settings as stored, the unit price of 120 gives 120 * 100 / 120 = 100 excluding
        // tax, and no applied discount gives 0.
        Assert.Equal("""{"excludingTax":100,"discountAmount":0,"includingTax":120}""", item.GetProperty("unitPrice").GetRawText());
        Assert.Equal("Cheese", item.GetProperty("modifiers").EnumerateArray().Single().GetProperty("name").GetString());

        var cancelled = $"webhooks/sales-orders/{storned.Id}/cancelled";
        Assert.True(await Front.Until(() => Front.Posts(_inventory, cancelled).Length == 1, seconds: 5));
        // The cancelled follow-up has an empty body, unlike the "{}" of the completed one.
        Assert.Equal("", Front.Posts(_inventory, cancelled).Single().Body);

        var completed = $"webhooks/sales-orders/{sold.Id}/completed";
        // 35 s covers the 30 s delay of the completed follow-up with 5 s to spare.
        Assert.True(await Front.Until(() => Front.Posts(_inventory, completed).Length == 1, seconds: 35));
        Assert.Equal("{}", Front.Posts(_inventory, completed).Single().Body);
        Assert.Equal("local-inventory-token", Front.Posts(_inventory, completed).Single().ApiKey);
        // One more second lets a late completed request for the storned order arrive before the
        // check that there is none.
        await Task.Delay(1000);
        Assert.Empty(Front.Posts(_inventory, $"webhooks/sales-orders/{storned.Id}/completed"));
    }

    [Fact]
    public async Task FailedPostIsLoggedAndNextNotificationStillPosts()
    {
        var neverSold = Front.NewOrder(OrderStatus.Closed, Front.Line("Tea"));
        var next = Front.NewOrder(OrderStatus.Closed, Front.Line("Burger"));
        using var plugin = Front.Start();

        Front.Storned(neverSold);

        Assert.True(await Front.Until(() => PluginContext.Log.Lines.Any(l => l.Contains($"Got error while trying to send update for order id: {neverSold.Id}")), seconds: 5));
        // Exactly one NotFound line: the failure is logged once.
        Assert.Single(PluginContext.Log.Lines, l => l.Contains("Status Code: NotFound"));
        Front.Changed(next);
        // The earlier failure must not stop the plug-in from handling the next notification.
        Assert.True(await Front.Until(() => Front.Sales(_inventory, next.Id.ToString()).Length == 1, seconds: 5));
    }

    [Fact]
    public async Task ApiClientRefusesEmptyEndpointBeforeAnyRequest()
    {
        using var plugin = Front.Start();
        // The container is resolved after Start has created the plug-in.
        var apiClient = DependencyInjectionContainer.ResolveService<IApiClient>();

        // A whitespace endpoint is refused with ArgumentNullException.
        await Assert.ThrowsAsync<ArgumentNullException>(() => apiClient.PostAsync(" ", new { }));
        await Task.Delay(500);
        Assert.Empty(_inventory.Requests);
    }

    [Fact]
    public void OrderItemsAndDiscountsChangeWithLiveLinesAndDiscounts()
    {
        var line = Front.Line("Burger");
        var order = Front.NewOrder(OrderStatus.New, line, Front.Line("Soup"));
        var before = new OrderItemsAndDiscounts(order);

        // Two keys built from the same unchanged order are equal.
        Assert.Equal(before, new OrderItemsAndDiscounts(order));
        line.Deleted = true;
        // Deleting a line changes the key, as deleted lines drop out of it.
        Assert.NotEqual(before, new OrderItemsAndDiscounts(order));
        // The line is restored, so the next difference comes only from the discount.
        line.Deleted = false;
        order.Discounts = [new DiscountItem { DiscountType = new DiscountType { Id = Guid.NewGuid() } }];
        Assert.NotEqual(before, new OrderItemsAndDiscounts(order));
    }
}
