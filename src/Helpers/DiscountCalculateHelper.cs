/*
 * Works out the per-unit discount on an order line from the order's applied discounts. Each
 * applied discount maps order item ids to a discount sum. The amounts for an id are added across
 * all discounts and then divided by the line's amount. Compound items add the shares of their
 * primary and secondary components.
 */
using Get.Plugin.RalleLin.Interfaces;
using Resto.Front.Api.Data.Orders;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Get.Plugin.RalleLin.Helpers
{
    internal class DiscountCalculateHelper : IDiscountCalculateHelper
    {
        /// <summary>
        /// Types other than product or compound items fall through both checks and return 0.
        /// </summary>
        public decimal CalculateDiscountSumForOrderItem(IOrderRootItem item,
                                                        IReadOnlyList<IAppliedDiscountItem> discounts)
        {
            decimal discountSum = default;

            if (item is IOrderProductItem orderProductItem)
            {
                discountSum = GetDiscountForProduct(orderProductItem, discounts);
            }

            if (item is IOrderCompoundItem orderCompoundItem)
            {
                discountSum = GetDiscountForProduct(orderCompoundItem, discounts);
            }

            return discountSum;
        }

        /// <summary>
        /// Per-unit share: a discount of 6 on a modifier with amount 3 gives 2. A zero amount gives 0.
        /// </summary>
        public decimal CalculateDiscountSumForOrderItem(IOrderModifierItem item, IReadOnlyList<IAppliedDiscountItem> discounts)
        {
            return item.Amount == 0 ? 0 : GetDiscountForProduct(item.Id, discounts) / item.Amount;
        }

        /// <summary>
        /// Total discount on the item divided by its amount: 9 over amount 3 gives 3.
        /// </summary>
        private decimal GetDiscountForProduct(IOrderProductItem item, IReadOnlyList<IAppliedDiscountItem> discounts)
        {
            return GetDiscountForProduct(item.Id, discounts) / item.Amount;
        }

        /// <summary>
        /// Each component is divided by the compound's own amount. With amount 2, primary discount
        /// 6 and secondary 4, the result is 3 + 2 = 5.
        /// </summary>
        private decimal GetDiscountForProduct(IOrderCompoundItem item, IReadOnlyList<IAppliedDiscountItem> discounts)
        {
            decimal sum = GetDiscountForProduct(item.PrimaryComponent.Id, discounts) / item.Amount;

            if (item.SecondaryComponent != null)
            {
                sum += GetDiscountForProduct(item.SecondaryComponent.Id, discounts) / item.Amount;
            }

            return sum;
        }

        /// <summary>
        /// An id missing from a discount's dictionary contributes 0, because TryGetValue leaves the
        /// default. An empty discount list also gives 0.
        /// </summary>
        private decimal GetDiscountForProduct(Guid id, IReadOnlyList<IAppliedDiscountItem> discounts)
        {
            return discounts.Sum(discount =>
            {
                // The return value is ignored on purpose. Only the out value, 0 when absent, is
                // summed.
                discount.DiscountSumByOrderItemId.TryGetValue(id, out decimal discountSum);

                return discountSum;
            });
        }
    }
}
