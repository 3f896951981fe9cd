/*
 * Stores and reads back, per order id, which removed items were reported.
 */
using System;
using Get.Plugin.RalleLin.Cache;

namespace Get.Plugin.RalleLin.Interfaces
{
    public interface IOrderCache
    {
        void AddOrUpdate(Guid orderId, RemovedOrderItemsInfo removedOrderItemsInfo);
        bool TryGetById(Guid orderId, out RemovedOrderItemsInfo removedOrderItemsInfo);
    }
}
