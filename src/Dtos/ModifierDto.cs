/*
 * One modifier line: product number, name, amount and per-unit prices.
 */
namespace Get.Plugin.RalleLin.Dtos
{
    public class ModifierDto
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public decimal Quantity { get; set; }
        public PriceDto UnitPrice { get; set; }
    }
}
