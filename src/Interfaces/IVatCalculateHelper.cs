/*
 * Tax-exclusive price, rounded to two decimals, for order lines and modifiers.
 */
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Interfaces
{
    public interface IVatCalculateHelper
    {
        decimal CalculateExcludedVatSumForOrderItem(IOrderRootItem item);

        decimal CalculateExcludedVatSumForOrderItem(IOrderModifierItem item);
    }
}
