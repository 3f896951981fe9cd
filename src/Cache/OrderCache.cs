/*
 * Keeps one RemovedOrderItemsInfo per order in the front's custom data store as JSON. AddOrUpdate
 * serializes under a key built from a fixed prefix plus the order id. TryGetById reads that key
 * back and returns false when nothing is stored.
 */
using Resto.Front.Api;
using System;
using System.Text.Json;
using Get.Plugin.RalleLin.Interfaces;

namespace Get.Plugin.RalleLin.Cache
{
    public class OrderCache : IOrderCache
    {
        /// <summary>
        /// Every read and write must build its key here, so entries written by AddOrUpdate are
        /// found by TryGetById.
        /// </summary>
        private string CreateCacheKey(Guid orderId)
        {
            return $"RalleLinPlugin{orderId}";
        }

        public void AddOrUpdate(Guid orderId, RemovedOrderItemsInfo removedOrderItemsInfo)
        {
            PluginContext.Operations.AddOrUpdateCustomData(CreateCacheKey(orderId), JsonSerializer.Serialize(removedOrderItemsInfo));
        }

        public bool TryGetById(Guid orderId, out RemovedOrderItemsInfo removedOrderItemsInfo)
        {
            string result = PluginContext.Operations.TryGetCustomData(CreateCacheKey(orderId));

            // A missing or empty entry counts as absent; any other text is handed to the
            // deserializer.
            if (string.IsNullOrEmpty(result))
            {
                removedOrderItemsInfo = null;

                return false;
            }

            removedOrderItemsInfo = JsonSerializer.Deserialize<RemovedOrderItemsInfo>(result);

            return true;
        }
    }
}
