/*
 * Maps an order to a request, either as it stands or as its wastage.
 */
using Get.Plugin.RalleLin.Cache;
using Get.Plugin.RalleLin.Dtos;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Interfaces
{
    public interface IOrderMapper
    {
        OrderRequest ToDto(IOrder order);

        OrderRequest ToDto(IOrder order, RemovedOrderItemsInfo removedOrderItemsInfo);
    }
}
