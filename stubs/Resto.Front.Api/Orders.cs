// Stand-in for the front's order API (namespace Resto.Front.Api.Data.Orders): only the members
// that the plug-in reads, written from its callers.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// The open states come before Closed, so "Status &lt; Closed" means open.
    /// </summary>
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public enum RemovalWriteoffTypes
    {
        None,
        WriteOff
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        DateTime OpenTime { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IDiscountItem> Discounts { get; }
        IReadOnlyList<IAppliedDiscountItem> AppliedDiscounts { get; }
    }

    public interface IDiscountItem
    {
        IDiscountType DiscountType { get; }
    }

    public interface IDiscountType
    {
        Guid Id { get; }
    }

    public interface IAppliedDiscountItem
    {
        IReadOnlyDictionary<Guid, decimal> DiscountSumByOrderItemId { get; }
    }

    public interface IProduct
    {
        string Number { get; }
        string Name { get; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }
        bool Deleted { get; }
        IDeletionMethod DeletionMethod { get; }
    }

    public interface IDeletionMethod
    {
        IRemovalType RemovalType { get; }
    }

    public interface IRemovalType
    {
        RemovalWriteoffTypes WriteoffType { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    public interface IOrderModifierItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        decimal? TaxPercent { get; }
    }
}
