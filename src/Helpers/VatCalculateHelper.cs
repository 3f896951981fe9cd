/*
 * Computes the tax-exclusive price of order lines from each item's Price and TaxPercent. Which
 * formula applies depends on the VatIncludedToPrice setting. Products and modifiers use one rate.
 * Compound items add up the primary and secondary components, each with its own rate. Results from
 * the public methods are rounded to two decimals using decimal Math.Round's default
 * midpoint-to-even rule.
 */
using System;
using Get.Plugin.RalleLin.Interfaces;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Helpers
{
    internal class VatCalculateHelper : IVatCalculateHelper
    {
        /// <summary>
        /// A type that is neither product nor compound falls through both checks and yields 0.
        /// </summary>
        public decimal CalculateExcludedVatSumForOrderItem(IOrderRootItem item)
        {
            decimal sum = default;

            if (item is IOrderProductItem orderProductItem)
            {
                sum = GetSumWithoutVatForProduct(orderProductItem);
            }

            if (item is IOrderCompoundItem orderCompoundItem)
            {
                sum = GetSumWithoutVatForProduct(orderCompoundItem);
            }

            return Math.Round(sum, 2);
        }

        public decimal CalculateExcludedVatSumForOrderItem(IOrderModifierItem item)
        {
            return Math.Round(GetSumWithoutVatForProduct(item), 2);
        }

        /// <summary>
        /// Works from Price, not ResultSum, so discounts and the amount do not enter the figure.
        /// </summary>
        private static decimal GetSumWithoutVatForProduct(IOrderProductItem item)
        {
            decimal result;
            if (item.TaxPercent != null)
            {
                decimal itemSum = item.Price;
                // The same variable holds two kinds of value. When VAT is included, it is 100 plus
                // the rate, so 18% becomes 118. Otherwise it is a fraction, so 18% becomes 0.18.
                decimal currentVatPercent = Properties.Settings.Default.VatIncludedToPrice ? item.TaxPercent.Value + 100 : item.TaxPercent.Value / 100;
                // With VAT included, the price is taken out of the gross: 118 × 100 / 118 = 100.
                // Otherwise the tax is subtracted: 100 − 100 × 0.18 = 82.
                result = Properties.Settings.Default.VatIncludedToPrice
                    ? itemSum * 100 / currentVatPercent
                    : itemSum - itemSum * currentVatPercent;
            }
            else
            {
                // With no tax rate, the price is returned unchanged.
                result = item.Price;
            }

            return result;
        }

        /// <summary>
        /// Same rules as for products, applied to a modifier's own Price and TaxPercent.
        /// </summary>
        private static decimal GetSumWithoutVatForProduct(IOrderModifierItem item)
        {
            decimal result;
            if (item.TaxPercent != null)
            {
                decimal itemSum = item.Price;
                decimal currentVatPercent = Properties.Settings.Default.VatIncludedToPrice ? item.TaxPercent.Value + 100 : item.TaxPercent.Value / 100;
                result = Properties.Settings.Default.VatIncludedToPrice
                    ? itemSum * 100 / currentVatPercent
                    : itemSum - itemSum * currentVatPercent;
            }
            else
            {
                result = item.Price;
            }

            return result;
        }

        /// <summary>
        /// Each component is converted with its own rate and the results are added. A primary
        /// priced 118 at 18% and a secondary priced 50 with no rate give 100 + 50 = 150 when VAT is
        /// included.
        /// </summary>
        private static decimal GetSumWithoutVatForProduct(IOrderCompoundItem item)
        {
            decimal result;
            if (item.PrimaryComponent.TaxPercent != null)
            {
                decimal primaryComponentSum = item.PrimaryComponent.Price;
                decimal primaryComponentCurrentVatPercent = Properties.Settings.Default.VatIncludedToPrice
                    ? item.PrimaryComponent.TaxPercent.Value + 100
                    : item.PrimaryComponent.TaxPercent.Value / 100;
                result = Properties.Settings.Default.VatIncludedToPrice
                    ? primaryComponentSum * 100 / primaryComponentCurrentVatPercent
                    : primaryComponentSum - primaryComponentSum * primaryComponentCurrentVatPercent;
            }
            else
            {
                result = item.PrimaryComponent.Price;
            }

            // A compound without a secondary component is priced from the primary alone.
            if (item.SecondaryComponent != null)
            {
                if (item.SecondaryComponent.TaxPercent != null)
                {
                    decimal secondaryComponentSum = item.SecondaryComponent.Price;
                    // Same two forms as the primary: 100 plus the rate when VAT is included,
                    // otherwise the rate divided by 100.
                    decimal secondaryComponentCurrentVatPercent = Properties.Settings.Default.VatIncludedToPrice
                        ? (item.SecondaryComponent?.TaxPercent.Value ?? 0) + 100
                        : (item.SecondaryComponent?.TaxPercent.Value ?? 0) / 100;
                    result += Properties.Settings.Default.VatIncludedToPrice
                        ? secondaryComponentSum * 100 / secondaryComponentCurrentVatPercent
                        : secondaryComponentSum - secondaryComponentSum * secondaryComponentCurrentVatPercent;
                }
                else
                {
                    result += item.SecondaryComponent?.Price ?? 0;
                }
            }

            return result;
        }
    }
}
