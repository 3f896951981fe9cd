/*
 * Discount share per unit for order lines and for modifiers.
 */
using Resto.Front.Api.Data.Orders;
using System.Collections.Generic;

namespace Get.Plugin.RalleLin.Interfaces
{
    public interface IDiscountCalculateHelper
    {
        decimal CalculateDiscountSumForOrderItem(IOrderRootItem item, IReadOnlyList<IAppliedDiscountItem> discounts);
        /// <summary>
        /// Modifiers get their own overload, which returns 0 for a zero amount.
        /// </summary>
        decimal CalculateDiscountSumForOrderItem(IOrderModifierItem item, IReadOnlyList<IAppliedDiscountItem> discounts);
    }
}
