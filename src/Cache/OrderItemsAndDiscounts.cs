/*
 * Captures, for one order, the ids of its non-deleted items and the ids of its discount types, so
 * two captures can be compared with Equals.
 */
using Resto.Front.Api.Data.Orders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Get.Plugin.RalleLin.Cache
{
    public class OrderItemsAndDiscounts
    {
        public IReadOnlyList<Guid> OrderItemIds { get; set; } = Array.Empty<Guid>();
        public IReadOnlyList<Guid> OrderDiscountItemIds { get; set; } = Array.Empty<Guid>();

        public OrderItemsAndDiscounts()
        { }

        public OrderItemsAndDiscounts(IOrder order)
        {
            // Deleted items are skipped, so removing an item changes the snapshot even though the
            // order still lists it.
            OrderItemIds = [.. order.Items
                                    .Where(i => !i.Deleted)
                                    .Select(i => i.Id)];
            OrderDiscountItemIds = [.. order.Discounts
                                            .Select(d => d.DiscountType.Id)];
        }

        /// <summary>
        /// Comparison is by position. Items [A, B] against [B, A] are unequal, and so are lists of
        /// different length.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not OrderItemsAndDiscounts discountItems)
            {
                return false;
            }

            return OrderItemIds.SequenceEqual(discountItems.OrderItemIds)
                   && OrderDiscountItemIds.SequenceEqual(discountItems.OrderDiscountItemIds);
        }
    }
}
