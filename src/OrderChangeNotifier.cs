/*
 * Watches the front's order notifications and reports closings, write-off removals and stornos to
 * the web API. At construction it snapshots the ids of orders that are already closed or deleted,
 * so those are not reported again. The closing and removal handlers first post the mapped order,
 * wait 30 seconds, then post a completed or cancelled webhook unless the order was storned in the
 * meantime; the storno subscription fills the id bag they check. Handlers are async void and catch
 * every exception themselves, so a failed request is only logged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Get.Plugin.RalleLin.Cache;
using Get.Plugin.RalleLin.Dtos;
using Get.Plugin.RalleLin.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace Get.Plugin.RalleLin;

public class OrderChangeNotifier : IDisposable
{
    private readonly ILog _logger = DependencyInjectionContainer.ResolveService<ILog>();
    private readonly IApiClient _apiClient = DependencyInjectionContainer.ResolveService<IApiClient>();
    private readonly IOrderCache _orderCache = DependencyInjectionContainer.ResolveService<IOrderCache>();
    private readonly IOrderMapper _orderMapper = DependencyInjectionContainer.ResolveService<IOrderMapper>();

    /// <summary>
    /// Ids already handled as closed, seeded from the snapshot; the first subscription both reads
    /// and appends it, so each order is posted as closed once per notifier.
    /// </summary>
    private readonly List<Guid> _closedOrdersIds;
    /// <summary>
    /// Ids of storned or deleted orders, appended by the storno subscription and read by the
    /// handlers after their delay.
    /// </summary>
    private readonly ConcurrentBag<Guid> _stornedOrdersIds;

    private readonly CompositeDisposable _subscriptions;

    public OrderChangeNotifier()
    {
        var orders = PluginContext.Operations.GetOrders(true, false);
        
        _closedOrdersIds = orders
            .Where(o => o.Status.Equals(OrderStatus.Closed))
            .Select(o => o.Id)
            .ToList();
        
        _stornedOrdersIds = new ConcurrentBag<Guid>(orders
            .Where(o => o.Status == OrderStatus.Deleted)
            .Select(o => o.Id));
        
        // All three subscriptions live in one CompositeDisposable, so Dispose detaches them
        // together.
        _subscriptions = new CompositeDisposable
        {
            PluginContext.Notifications.OrderChanged
                .Select(e => e.Entity)
                .Where(o => o.Status.Equals(OrderStatus.Closed) && !_closedOrdersIds.Contains(o.Id))
                .Do(o => _closedOrdersIds.Add(o.Id))
                .Subscribe(OnOrderClosed),
                
            PluginContext.Notifications.OrderChanged
                .Select(e => e.Entity)
                .Where(o => o.Status < OrderStatus.Closed && !_stornedOrdersIds.Contains(o.Id))
                .Where(o => o.Items.Any(i => i.Deleted))
                .Subscribe(OnRemovedOrderItem),
                
            PluginContext.Notifications.OrderStorned.Subscribe((obj) =>
            {
                // The id is recorded before the handler runs, so any handler still in its
                // 30-second wait sees it and skips its final request.
                _stornedOrdersIds.Add(obj.Item1.Id);
                OnOrderStorned(obj);
            })
        };
    }

    /// <summary>
    /// Posts the cancelled webhook for the order id with no request body; failures are logged, not
    /// rethrown.
    /// </summary>
    private async void OnOrderStorned((IOrder order, Guid, IUser) obj)
    {
        var order = obj.order;

        try
        {
            var orderDto = _orderMapper.ToDto(order);
            
            await _apiClient.PostAsync<OrderRequest>(ApiEndpoints.CreateCancelledOrderEndpoint(order.Id), data: null);

            _logger.Info($"Stored order id: {obj.order.Id} number: {obj.order.Number} has been successfully sent");
        }

        catch (Exception ex)
        {
            _logger.Error($"Got error while trying to send update for order id: {order.Id} number: {order.Number}", ex);
        }
    }
    
        private async void OnRemovedOrderItem(IOrder order)
        {
            try
            {
                // Only deleted items whose removal write-off type is not None count, and if none
                // remain nothing is sent.
                var removedOrderItemsIds = order.Items
                    .Where(i => i.Deleted && i.DeletionMethod.RemovalType.WriteoffType != RemovalWriteoffTypes.None)
                    .Select(i => i.Id).ToList();

                if (removedOrderItemsIds.Count == 0) return;
                
                // The subscription fires on every change of an open order that has any deleted
                // item, so the cache is what stops the same removals from being sent twice.
                if (_orderCache.TryGetById(order.Id, out var cachedItemsInfo))
                {
                    // SequenceEqual is order-sensitive, so the same ids in a different order count
                    // as new removals.
                    if (cachedItemsInfo.RemovedOrderItemIds.SequenceEqual(removedOrderItemsIds))
                    {
                        _logger.Info($"Order id: {order.Id} number: {order.Number} has equals removed items from cache, skipping..");
                        return;
                    }

                    // Each new set of removals gets the next iteration number, so a cached 1
                    // becomes 2, and that number names the wastage webhook posted later.
                    cachedItemsInfo.IterationNumber += 1;
                
                    var orderDtoDeleted = _orderMapper.ToDto(order, cachedItemsInfo);

                    await _apiClient.PostAsync(ApiEndpoints.CreateOrChangeOrder, orderDtoDeleted);
                    // Written once the wastage is posted, so notifications during the wait skip
                    // these removals. After a failed post, the next notification sends again.
                    _orderCache.AddOrUpdate(order.Id, new RemovedOrderItemsInfo(removedOrderItemsIds) { IterationNumber = cachedItemsInfo.IterationNumber });
                    
                    // The cancelled webhook for this iteration waits 30 seconds, and a storno
                    // during the wait suppresses it.
                    await Task.Delay(TimeSpan.FromSeconds(30));

                    if (_stornedOrdersIds.Contains(order.Id))
                    {
                        _logger.Info($"Order \"{order.Id}\" has been storned or deleted. Request to remove order items will not be sent.");
                        return;
                    }

                    // Posted with no body to the "-wastage{n}/cancelled" path for the iteration
                    // number stored above.
                    await _apiClient.PostAsync<OrderRequest>(ApiEndpoints.CreateCancelledOrderEndpoint(order.Id, cachedItemsInfo.IterationNumber), data: null);
                }
                
                else
                {
                    // First removal for this order: the iteration number is the fresh info
                    // object's value plus one.
                    cachedItemsInfo = new RemovedOrderItemsInfo();
                    cachedItemsInfo.IterationNumber += 1;
                    
                    var orderDtoDeleted = _orderMapper.ToDto(order, cachedItemsInfo);
                    
                    await _apiClient.PostAsync(ApiEndpoints.CreateOrChangeOrder, orderDtoDeleted);
                    _orderCache.AddOrUpdate(order.Id, new RemovedOrderItemsInfo(removedOrderItemsIds) { IterationNumber = cachedItemsInfo.IterationNumber });
                    
                    await Task.Delay(TimeSpan.FromSeconds(30));

                    if (_stornedOrdersIds.Contains(order.Id))
                    {
                        _logger.Info($"Order \"{order.Id}\" has been storned or deleted. Request to remove order items will not be sent.");
                        return;
                    }

                    await _apiClient.PostAsync<OrderRequest>(ApiEndpoints.CreateCancelledOrderEndpoint(order.Id, cachedItemsInfo.IterationNumber), data: null);
                }

                
                _logger.Info($"Cancel order id: {order.Id} number: {order.Number} has been successfully sent");
            }

            catch (Exception ex)
            {
                _logger.Error($"Got error while trying to send complete for order id: {order.Id} number: {order.Number}", ex);
            }
        }

        private async void OnOrderClosed(IOrder order)
        {
            try
            {
                // The full mapped order goes to the create-or-change endpoint before the delayed
                // completed webhook.
                var orderDto = _orderMapper.ToDto(order);

                await _apiClient.PostAsync(ApiEndpoints.CreateOrChangeOrder, orderDto);
                
                await Task.Delay(TimeSpan.FromSeconds(30));
                
                if (_stornedOrdersIds.Contains(order.Id))
                {
                    _logger.Info($"Order \"{order.Id}\" has been storned or deleted. Request to close order will not be sent.");
                    return;
                }

                // Sent with an empty object, which serializes to {}, rather than with no body as
                // the cancel requests are.
                await _apiClient.PostAsync(ApiEndpoints.CreateCompletedOrderEndpoint(order.Id), new { });

                _logger.Info($"Complete order id: {order.Id} number: {order.Number} has been successfully sent");
            }

            catch (Exception ex)
            {
                _logger.Error($"Got error while trying to send complete for order id: {order.Id} number: {order.Number}", ex);
            }
        }

        /// <summary>
        /// Detaches all three notification subscriptions; handlers that are already running still
        /// finish.
        /// </summary>
        public void Dispose()
        {
            _subscriptions?.Dispose();
        }
    }
