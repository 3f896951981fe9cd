/*
 * Checks how the mapper turns order lines into priced sale items: product lines, compound lines
 * with one or two components, modifier order, discount sharing and an unsupported item kind. Each
 * test gets a fresh instance that initializes the DI container and resolves IOrderMapper from it.
 * Orders come from the Front helpers, whose lines carry a 20 % tax, so the expected prices below
 * are worked from that rate. Dispose reloads the settings, so that the VAT override of the theory
 * does not reach later tests.
 */
using Get.Plugin.RalleLin.Interfaces;
using Get.Plugin.RalleLin.Properties;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Tests;

/// <summary>
/// The price rules that every sale rests on, through the mapper that the DI container resolves.
/// </summary>
public sealed class OrderMapperTests : IDisposable
{
    private readonly IOrderMapper _mapper;

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one.
    /// </summary>
    public OrderMapperTests()
    {
        DependencyInjectionContainer.Initialize();
        _mapper = DependencyInjectionContainer.ResolveService<IOrderMapper>();
    }

    /// <summary>
    /// Reload drops the in-memory VatIncludedToPrice value set by the theory and brings back the
    /// stored setting.
    /// </summary>
    public void Dispose() => Settings.Default.Reload();

    [Theory]
    [InlineData(true, 100)] // 120 * 100 / 120
    [InlineData(false, 96)] // 120 - 120 * 0.2
    public void ProductLineIsPricedPerUnitByTheVatSetting(bool vatIncludedToPrice, decimal excludingTax)
    {
        Settings.Default["VatIncludedToPrice"] = vatIncludedToPrice;

        // The line costs 120 with amount 2, so ResultSum is 240, yet the expected unit prices
        // below are per unit and stay at 120 at most.
        var line = _mapper.ToDto(Front.NewOrder(OrderStatus.Closed, Front.Line("Burger", price: 120, amount: 2))).Items.Single();

        // A sale item's id is the product's Number, not the line's Guid, and its quantity is the
        // line's amount.
        Assert.Equal(("P-Burger", 2m), (line.Id, line.Quantity));
        // Only the excluding-tax price follows the setting; the including-tax price stays at the
        // line price of 120 either way.
        Assert.Equal((excludingTax, 0m, 120m), (line.UnitPrice.ExcludingTax, line.UnitPrice.DiscountAmount, line.UnitPrice.IncludingTax));
    }

    [Fact]
    public void CompoundLineAddsItsSecondaryComponentWhenThereIsOne()
    {
        OrderCompoundItemComponent Half(string name, decimal price) =>
            new() { Id = Guid.NewGuid(), Product = new Product { Number = $"P-{name}", Name = name }, Price = price, ResultSum = price * 2, TaxPercent = 20 };
        // With both halves the unit price is 60 + 72 = 132 including tax, and 132 * 100 / 120 =
        // 110 excluding it; the item takes the primary component's product number.
        var whole = new OrderCompoundItem { Id = Guid.NewGuid(), Amount = 2, PrimaryComponent = Half("Margherita", 60), SecondaryComponent = Half("Pepperoni", 72) };
        var single = new OrderCompoundItem { Id = Guid.NewGuid(), Amount = 2, PrimaryComponent = Half("Margherita", 60) };

        var lines = _mapper.ToDto(Front.NewOrder(OrderStatus.Closed, whole, single)).Items;

        Assert.Equal(("P-Margherita", 110m, 132m), (lines[0].Id, lines[0].UnitPrice.ExcludingTax, lines[0].UnitPrice.IncludingTax));
        // With no secondary component only the primary's 60 counts, and 60 * 100 / 120 = 50.
        Assert.Equal(("P-Margherita", 50m, 60m), (lines[1].Id, lines[1].UnitPrice.ExcludingTax, lines[1].UnitPrice.IncludingTax));
    }

    [Fact]
    public void CompoundModifiersComeCommonThenPrimaryThenSecondary()
    {
        var item = new OrderCompoundItem
        {
            Id = Guid.NewGuid(),
            Amount = 1,
            CommonModifiers = [Front.Modifier("Common", price: 12, amount: 2)],
            PrimaryComponent = new OrderCompoundItemComponent { Id = Guid.NewGuid(), Product = new Product(), Modifiers = [Front.Modifier("Primary")] },
            SecondaryComponent = new OrderCompoundItemComponent { Id = Guid.NewGuid(), Product = new Product(), Modifiers = [Front.Modifier("Secondary")] }
        };

        // The two components have empty products and zero prices, so only their modifiers matter
        // here.
        var modifiers = _mapper.ToDto(Front.NewOrder(OrderStatus.Closed, item)).Items.Single().Modifiers;

        Assert.Equal(["Common", "Primary", "Secondary"], modifiers.Select(m => m.Name));
        // The common modifier keeps its own amount of 2 as its quantity, and its price of 12 gives
        // 12 * 100 / 120 = 10 excluding tax.
        Assert.Equal((2m, 10m, 12m), (modifiers[0].Quantity, modifiers[0].UnitPrice.ExcludingTax, modifiers[0].UnitPrice.IncludingTax));
    }

    [Fact]
    public void DiscountIsSummedOverAppliedDiscountsAndSplitPerUnit()
    {
        var modifier = Front.Modifier("Cheese", amount: 3);
        var line = Front.Line("Burger", amount: 3);
        line.AssignedModifiers = [modifier, Front.Modifier("Onion", amount: 0)];
        var order = Front.NewOrder(OrderStatus.Closed, line);
        order.AppliedDiscounts =
        [
            new AppliedDiscountItem { DiscountSumByOrderItemId = new Dictionary<Guid, decimal> { [line.Id] = 4, [modifier.Id] = 9 } },
            new AppliedDiscountItem { DiscountSumByOrderItemId = new Dictionary<Guid, decimal> { [line.Id] = 2 } }
        ];

        var mapped = _mapper.ToDto(order).Items.Single();

        // The line's discounts from both applied discounts add up to 4 + 2 = 6, shared over its
        // amount of 3, giving 2 per unit.
        Assert.Equal(2m, mapped.UnitPrice.DiscountAmount);
        // The modifier's 9 over its amount of 3 gives 3 per unit.
        Assert.Equal(3m, mapped.Modifiers[0].UnitPrice.DiscountAmount);
        // A modifier with amount 0 and no discount gets a zero discount rather than a division by
        // zero, and keeps its including-tax price of 12.
        Assert.Equal((0m, 0m, 12m), (mapped.Modifiers[1].Quantity, mapped.Modifiers[1].UnitPrice.DiscountAmount, mapped.Modifiers[1].UnitPrice.IncludingTax));
    }

    [Fact]
    public void UnsupportedRootItemTypeThrows()
    {
        // A plain OrderRootItem is neither a product line nor a compound line, so the mapper has
        // no rule for it.
        var order = Front.NewOrder(OrderStatus.Closed, new OrderRootItem { Id = Guid.NewGuid() });

        Assert.Throws<ArgumentException>(() => _mapper.ToDto(order));
    }
}
