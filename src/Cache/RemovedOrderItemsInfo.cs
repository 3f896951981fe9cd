/*
 * Records which order item ids have already been reported as removed, plus a counter that
 * OrderMapper appends to the wastage request id.
 */
using System;
using System.Collections.Generic;

namespace Get.Plugin.RalleLin.Cache
{
    public class RemovedOrderItemsInfo
    {
        public List<Guid> RemovedOrderItemIds { get; set; } = new List<Guid>();

        public RemovedOrderItemsInfo()
        {
        }

        public RemovedOrderItemsInfo(List<Guid> removedOrderItemIds)
        {
            RemovedOrderItemIds = removedOrderItemIds;
        }

        public int RemovedItemsCount => RemovedOrderItemIds.Count;

        /// <summary>
        /// For example, 2 gives a request id ending in "-wastage2".
        /// </summary>
        public int IterationNumber { get; set; }
    }
}
