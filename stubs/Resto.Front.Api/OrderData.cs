// Stand-in data for the front's orders: plain classes with setters, so that the front's part,
// the example and the tests can build orders.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Orders
{
    public class Order : IOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime OpenTime { get; set; }
        public IReadOnlyList<IOrderRootItem> Items { get; set; } = [];
        public IReadOnlyList<IDiscountItem> Discounts { get; set; } = [];
        public IReadOnlyList<IAppliedDiscountItem> AppliedDiscounts { get; set; } = [];
    }

    public class DiscountItem : IDiscountItem
    {
        public IDiscountType DiscountType { get; set; }
    }

    public class DiscountType : IDiscountType
    {
        public Guid Id { get; set; }
    }

    public class AppliedDiscountItem : IAppliedDiscountItem
    {
        public IReadOnlyDictionary<Guid, decimal> DiscountSumByOrderItemId { get; set; } = new Dictionary<Guid, decimal>();
    }

    public class Product : IProduct
    {
        public string Number { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A root item of neither product nor compound type; the product and compound lines extend it.
    /// </summary>
    public class OrderRootItem : IOrderRootItem
    {
        public Guid Id { get; set; }
        public bool Deleted { get; set; }
        public IDeletionMethod DeletionMethod { get; set; }
    }

    public class DeletionMethod : IDeletionMethod
    {
        public IRemovalType RemovalType { get; set; }
    }

    public class RemovalType : IRemovalType
    {
        public RemovalWriteoffTypes WriteoffType { get; set; }
    }

    public class OrderProductItem : OrderRootItem, IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = [];
    }

    public class OrderCompoundItem : OrderRootItem, IOrderCompoundItem
    {
        public decimal Amount { get; set; }
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
        public IOrderCompoundItemComponent SecondaryComponent { get; set; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = [];
    }

    public class OrderCompoundItemComponent : IOrderCompoundItemComponent
    {
        public Guid Id { get; set; }
        public IProduct Product { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
        public IReadOnlyList<IOrderModifierItem> Modifiers { get; set; } = [];
    }

    public class OrderModifierItem : IOrderModifierItem
    {
        public Guid Id { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
    }
}
