/*
 * Payload built by OrderMapper: id, branch, mapped items and UTC opening time.
 */
using System.Collections.Generic;
using System;

namespace Get.Plugin.RalleLin.Dtos
{
    public class OrderRequest
    {
        public string Id { get; set; }

        public BranchDto Branch { get; set; }

        public List<OrderItemDto> Items { get; set; }

        public DateTime PlacedAt { get; set; }
    }
}
