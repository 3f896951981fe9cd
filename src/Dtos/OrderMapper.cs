/*
 * Turns a front order into an OrderRequest. It maps either the live, non-deleted items, or the
 * deleted items that were written off and not yet reported. Each item is mapped by its type. The
 * VAT and discount helpers fill its price figures, and its modifiers are mapped the same way. The
 * Branch comes from plugin settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Get.Plugin.RalleLin.Cache;
using Get.Plugin.RalleLin.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Get.Plugin.RalleLin.Dtos
{
    public class OrderMapper : IOrderMapper
    {
        private readonly IVatCalculateHelper _vatCalculateHelper;
        private readonly IDiscountCalculateHelper _discountCalculateHelper;
        /// <summary>
        /// Set by each ToDto call before any item is mapped. The private mapping methods read its
        /// AppliedDiscounts, so the instance holds only one order at a time.
        /// </summary>
        private IOrder _order;

        public OrderMapper(IVatCalculateHelper vatCalculateHelper,
                           IDiscountCalculateHelper discountCalculateHelper)
        {
            _vatCalculateHelper = vatCalculateHelper;
            _discountCalculateHelper = discountCalculateHelper;
        }

        /// <summary>
        /// Maps the order as it stands. The id is the order's Guid, and the open time is converted
        /// to UTC. An unsupported item type throws out of the whole call.
        /// </summary>
        public OrderRequest ToDto(IOrder order)
        {
            _order = order;

            return new OrderRequest()
            {
                Id = order.Id.ToString(),
                PlacedAt = order.OpenTime.ToUniversalTime(),
                Items = order.Items
                             .Where(i => !i.Deleted)
                             .Select(MapOrderItem)
                             .ToList(),
                Branch = new BranchDto
                {
                    Id = Properties.Settings.Default.OrganizationId.ToString(),
                    Name = Properties.Settings.Default.OrganizationName
                }
            };
        }

        /// <summary>
        /// Builds a separate wastage request. It takes items that are deleted, whose ids are not
        /// yet in RemovedOrderItemIds, and whose removal type writes stock off. The id adds the
        /// IterationNumber, so repeated wastage reports for one order get distinct ids.
        /// </summary>
        public OrderRequest ToDto(IOrder order, RemovedOrderItemsInfo removedOrderItemsInfo)
        {
            _order = order;

            return new OrderRequest()
            {
                Id = $"{order.Id}-wastage{removedOrderItemsInfo.IterationNumber}",
                PlacedAt = order.OpenTime.ToUniversalTime(),
                Items = order.Items
                             .Where(i => i.Deleted
                                         && !removedOrderItemsInfo.RemovedOrderItemIds.Contains(i.Id)
                                         && i.DeletionMethod.RemovalType.WriteoffType != RemovalWriteoffTypes.None)
                             .Select(MapOrderItem)
                             .ToList(),
                Branch = new BranchDto
                {
                    Id = Properties.Settings.Default.OrganizationId.ToString(), Name = Properties.Settings.Default.OrganizationName
                }
            };
        }

        /// <summary>
        /// Only product and compound items are supported. Any other type throws ArgumentException.
        /// Because this runs inside ToList, one such item aborts the whole request.
        /// </summary>
        private OrderItemDto MapOrderItem(IOrderRootItem item)
        {
            return item switch
                   {
                       IOrderProductItem productItem => MapProductItem(productItem),
                       IOrderCompoundItem compoundItem => MapCompoundItem(compoundItem),
                       _ => throw new ArgumentException("Unsupported order item type: " + item.GetType().Name)
                   };
        }

        /// <summary>
        /// IncludingTax is per unit: a ResultSum of 30 over an Amount of 3 gives 10.
        /// </summary>
        private OrderItemDto MapProductItem(IOrderProductItem item)
        {
            return new OrderItemDto
            {
                Id = item.Product.Number,
                Name = item.Product.Name,
                Quantity = item.Amount,
                UnitPrice = new PriceDto()
                {
                    ExcludingTax = _vatCalculateHelper.CalculateExcludedVatSumForOrderItem(item),
                    DiscountAmount = _discountCalculateHelper.CalculateDiscountSumForOrderItem(item, _order.AppliedDiscounts),
                    IncludingTax = item.ResultSum / item.Amount
                },
                Modifiers = GetModifiers(item.AssignedModifiers.ToList())
            };
        }

        /// <summary>
        /// The primary component supplies the line's number and name. The amount belongs to the
        /// compound item as a whole.
        /// </summary>
        private OrderItemDto MapCompoundItem(IOrderCompoundItem item)
        {
            OrderItemDto orderItemDto = new OrderItemDto
            {
                Id = item.PrimaryComponent.Product.Number,
                Name = item.PrimaryComponent.Product.Name,
                Quantity = item.Amount
            };
            // Both component totals are split over the compound amount. With primary 20, secondary
            // 10 and amount 2, that gives 10 + 5 = 15. A missing secondary adds 0.
            orderItemDto.UnitPrice = new PriceDto()
            {
                ExcludingTax = _vatCalculateHelper.CalculateExcludedVatSumForOrderItem(item),
                DiscountAmount = _discountCalculateHelper.CalculateDiscountSumForOrderItem(item, _order.AppliedDiscounts),
                IncludingTax = item.PrimaryComponent.ResultSum / item.Amount +
                               (item.SecondaryComponent?.ResultSum ?? 0) / item.Amount
            };
            // Modifiers are listed in this order: common ones, then the primary's, then the
            // secondary's if there is one.
            List<IOrderModifierItem> modifiers = new List<IOrderModifierItem>();
            modifiers.AddRange(item.CommonModifiers);
            modifiers.AddRange(item.PrimaryComponent.Modifiers);
            modifiers.AddRange(item.SecondaryComponent?.Modifiers ?? Enumerable.Empty<IOrderModifierItem>());
            orderItemDto.Modifiers = GetModifiers(modifiers);

            return orderItemDto;
        }

        /// <summary>
        /// Each modifier gets its own VAT and discount figures, using the order captured in _order.
        /// </summary>
        private List<ModifierDto> GetModifiers(List<IOrderModifierItem> modifierItems)
        {
            return modifierItems.Select(modifier => new ModifierDto
                                {
                                    Id = modifier.Product.Number,
                                    Name = modifier.Product.Name,
                                    Quantity = modifier.Amount,
                                    UnitPrice = new PriceDto
                                    {
                                        ExcludingTax = _vatCalculateHelper.CalculateExcludedVatSumForOrderItem(modifier),
                                        DiscountAmount = _discountCalculateHelper.CalculateDiscountSumForOrderItem(modifier, _order.AppliedDiscounts),
                                        // A modifier with zero amount, such as a removed default one, keeps its price.
                                        IncludingTax = modifier.Amount == 0 ? modifier.Price : modifier.ResultSum / modifier.Amount
                                    }
                                })
                                .ToList();
        }
    }
}
