/*
 * Drives one order in Bill status through write-off rounds. Only Soup is written off at first,
 * because Salad has removal None and Burger and Tea stay. The first change posts a wastage1 sale
 * with Soup only. A second change gets wastage1 cancelled, and a third posts nothing new. Deleting
 * Tea with Soup's deletion method makes a wastage2 round, which a storno keeps uncancelled.
 */
using Get.Plugin.RalleLin.Properties;
using InventoryService;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Tests;

/// <summary>
/// Items removed with a write-off from an open order, round by round.
/// </summary>
public sealed class WriteoffTests : IDisposable
{
    private readonly InventoryStandIn _inventory = new(Settings.Default.BaseUrl);

    public void Dispose() => _inventory.Dispose();

    [Fact]
    public async Task EachWriteoffRoundPostsItsOwnWastageAndCancelsItUnlessStorned()
    {
        var writtenOff = Front.Line("Soup", removal: RemovalWriteoffTypes.WriteOff);
        var later = Front.Line("Tea");
        var order = Front.NewOrder(OrderStatus.Bill, writtenOff, Front.Line("Salad", removal: RemovalWriteoffTypes.None), Front.Line("Burger"), later);
        using var plugin = Front.Start(order);

        Front.Changed(order);

        Assert.True(await Front.Until(() => Front.Sales(_inventory, $"{order.Id}-wastage1").Length == 1, seconds: 5));
        Assert.Equal(["Soup"], Front.Sales(_inventory, $"{order.Id}-wastage1").Single().GetProperty("items").EnumerateArray().Select(i => i.GetProperty("name").GetString()));
        Front.Changed(order);
        // The cancel webhook for wastage1 may take up to 35 seconds to arrive.
        Assert.True(await Front.Until(() => Front.Posts(_inventory, $"webhooks/sales-orders/{order.Id}-wastage1/cancelled").Length == 1, seconds: 35));
        // The pause lets any late post land before the count below.
        await Task.Delay(1000);

        Front.Changed(order);
        await Task.Delay(1000);
        // A single post on this path means the third change opened no new round.
        Assert.Single(Front.Posts(_inventory, "webhooks/sales-orders"));

        later.Deleted = true;
        // Copying Soup's deletion method makes Tea count as written off.
        later.DeletionMethod = writtenOff.DeletionMethod;
        Front.Changed(order);

        Assert.True(await Front.Until(() => Front.Sales(_inventory, $"{order.Id}-wastage2").Length == 1, seconds: 5));
        Assert.Equal(["Tea"], Front.Sales(_inventory, $"{order.Id}-wastage2").Single().GetProperty("items").EnumerateArray().Select(i => i.GetProperty("name").GetString()));
        Front.Storned(order);
        // After the storno, no cancel for wastage2 may arrive within 32 seconds.
        Assert.False(await Front.Until(() => Front.Posts(_inventory, $"webhooks/sales-orders/{order.Id}-wastage2/cancelled").Length > 0, seconds: 32));
    }
}
