/*
 * Tax-exclusive, discount and tax-inclusive figures for one line.
 */
namespace Get.Plugin.RalleLin.Dtos
{
    public class PriceDto
    {
        public decimal ExcludingTax { get; set; }

        public decimal DiscountAmount { get; set; }
        public decimal IncludingTax { get; set; }
    }
}
