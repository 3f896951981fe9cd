/*
 * One mapped order line: product number, name, amount, per-unit prices, and all modifiers attached
 * to it.
 */
using System.Collections.Generic;

namespace Get.Plugin.RalleLin.Dtos
{
    public class OrderItemDto
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public decimal Quantity { get; set; }

        public PriceDto UnitPrice { get; set; }

        public List<ModifierDto> Modifiers { get; set; }
    }
}
