// The front's part around the plug-in, for a try on this machine: it starts the inventory
// stand-in at the plug-in's BaseUrl, creates the plug-in as the front does, replays a scenario
// file of order notifications, waits out the plug-in's 30 s follow-ups and disposes it.
// Usage: dotnet run --project example -- example/orders.json
using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using InventoryService;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

// The plug-in's DLL and its .config file are expected in the example's output folder, next to this
// program.
var pluginPath = Path.Combine(AppContext.BaseDirectory, "Get.Plugin.RalleLin.dll");
// The front loads a plug-in with the plug-in's own configuration file.
AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", pluginPath + ".config");
var baseUrl = XDocument.Load(pluginPath + ".config").Descendants("setting")
                       .Single(s => (string)s.Attribute("name") == "BaseUrl").Element("value")!.Value;
// Started before the plug-in exists, so that no post finds a closed port; as a using declaration
// it is disposed only when the program ends, after the plug-in.
using var inventory = new InventoryStandIn(baseUrl);

// The scenario path is the first argument, so running without one throws; the file needs an
// "orders" array and a "steps" array.
var scenario = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement;
// Keyed by order id so that steps can name orders by id; two orders with the same id make
// ToDictionary throw.
var orders = scenario.GetProperty("orders").EnumerateArray().Select(ReadOrder).ToDictionary(o => o.Id);
// The held orders go into the front before the plug-in is created, so they are already there when
// its constructor runs.
PluginContext.Operations.Orders.AddRange(orders.Values);

// Single throws unless the loaded assembly holds exactly one type that implements IFrontPlugin.
var pluginType = Assembly.LoadFrom(pluginPath).GetTypes().Single(t => typeof(IFrontPlugin).IsAssignableFrom(t));
// The front starts a plug-in only by creating it, so the type needs a public parameterless
// constructor.
var plugin = (IFrontPlugin)Activator.CreateInstance(pluginType)!;

// Each step may pause first and then raises one notification: a changed order when it has
// "changed", otherwise a storno of the order named by "storned".
foreach (var step in scenario.GetProperty("steps").EnumerateArray())
{
    // The pause is in seconds and may be fractional: 0.5 waits 500 ms before this step's
    // notification.
    if (step.TryGetProperty("pause", out var pause))
        Thread.Sleep(TimeSpan.FromSeconds(pause.GetDouble()));

    if (step.TryGetProperty("changed", out var changed))
    {
        // The changed order replaces its entry, or adds one for a new id, so a later storno step
        // sends the latest version of that order.
        var order = orders[changed.GetProperty("id").GetGuid()] = ReadOrder(changed);
        // Subject.OnNext hands the event to each subscriber on this thread before the loop goes
        // on.
        PluginContext.Notifications.OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
    }
    else
    {
        // The storno carries a fresh storno id and no user; a step without "storned", or with an
        // id that is not in "orders", throws here.
        PluginContext.Notifications.OrderStorned.OnNext((orders[step.GetProperty("storned").GetGuid()], Guid.NewGuid(), null));
    }
}

// 32 s covers the plug-in's 30 s follow-ups with 2 s to spare, counted from the last step, so the
// follow-ups of earlier steps are already due.
Thread.Sleep(TimeSpan.FromSeconds(32));
plugin.Dispose();
Console.WriteLine($"The inventory stand-in received {inventory.Requests.Count} requests.");

// Reads one order: "id", "number", "status", "openTime" and "items" are required, while
// "discounts" and "appliedDiscounts" default to empty. "status" must be an exact OrderStatus name,
// as this Enum.Parse overload is case-sensitive. Each discount is a discount type id string, and
// each applied discount is an object whose keys are item ids and whose values are sums, e.g.
// {"<line id>": 4}.
static Order ReadOrder(JsonElement order) => new()
{
    Id = order.GetProperty("id").GetGuid(),
    Number = order.GetProperty("number").GetInt32(),
    Status = Enum.Parse<OrderStatus>(order.GetProperty("status").GetString()!),
    OpenTime = order.GetProperty("openTime").GetDateTime(),
    Items = [.. order.GetProperty("items").EnumerateArray().Select(ReadItem)],
    Discounts = [.. ReadList(order, "discounts").Select(d => new DiscountItem { DiscountType = new DiscountType { Id = d.GetGuid() } })],
    AppliedDiscounts = [.. ReadList(order, "appliedDiscounts").Select(d => new AppliedDiscountItem
    {
        DiscountSumByOrderItemId = d.EnumerateObject().ToDictionary(sum => Guid.Parse(sum.Name), sum => sum.Value.GetDecimal())
    })]
};

// "type" tells a product line from a compound one; "removal" (a RemovalWriteoffTypes name) marks a deleted item.
static OrderRootItem ReadItem(JsonElement item)
{
    // Any "type" other than "compound" gives a product line; a compound line has no price of its
    // own, only its components' prices, and a left-out "secondary" gives null.
    OrderRootItem rootItem = item.GetProperty("type").GetString() == "compound"
        ? new OrderCompoundItem
        {
            Amount = item.GetProperty("amount").GetDecimal(),
            PrimaryComponent = ReadComponent(item.GetProperty("primary")),
            SecondaryComponent = item.TryGetProperty("secondary", out var secondary) ? ReadComponent(secondary) : null,
            CommonModifiers = ReadModifiers(item)
        }
        : new OrderProductItem
        {
            Product = ReadProduct(item),
            Amount = item.GetProperty("amount").GetDecimal(),
            Price = item.GetProperty("price").GetDecimal(),
            ResultSum = item.GetProperty("resultSum").GetDecimal(),
            TaxPercent = ReadTaxPercent(item),
            AssignedModifiers = ReadModifiers(item)
        };
    // The id and the deletion live on the shared base class, so they are set once here for either
    // kind.
    rootItem.Id = item.GetProperty("id").GetGuid();
    // Any removal name marks the item deleted, "None" included; the name must match a
    // RemovalWriteoffTypes member exactly.
    if (item.TryGetProperty("removal", out var removal))
    {
        rootItem.Deleted = true;
        rootItem.DeletionMethod = new DeletionMethod
        {
            RemovalType = new RemovalType { WriteoffType = Enum.Parse<RemovalWriteoffTypes>(removal.GetString()!) }
        };
    }
    return rootItem;
}

// A component carries no "amount"; only the compound line does.
static OrderCompoundItemComponent ReadComponent(JsonElement component) => new()
{
    Id = component.GetProperty("id").GetGuid(),
    Product = ReadProduct(component),
    Price = component.GetProperty("price").GetDecimal(),
    ResultSum = component.GetProperty("resultSum").GetDecimal(),
    TaxPercent = ReadTaxPercent(component),
    Modifiers = ReadModifiers(component)
};

// A missing "modifiers" array gives an empty list.
static IReadOnlyList<IOrderModifierItem> ReadModifiers(JsonElement owner) =>
    [.. ReadList(owner, "modifiers").Select(modifier => new OrderModifierItem
    {
        Id = modifier.GetProperty("id").GetGuid(),
        Product = ReadProduct(modifier),
        Amount = modifier.GetProperty("amount").GetDecimal(),
        Price = modifier.GetProperty("price").GetDecimal(),
        ResultSum = modifier.GetProperty("resultSum").GetDecimal(),
        TaxPercent = ReadTaxPercent(modifier)
    })];

static Product ReadProduct(JsonElement line) =>
    new() { Number = line.GetProperty("number").GetString(), Name = line.GetProperty("name").GetString() };

// An absent "taxPercent" gives null, but a JSON null there makes GetDecimal throw.
static decimal? ReadTaxPercent(JsonElement line) =>
    line.TryGetProperty("taxPercent", out var taxPercent) ? taxPercent.GetDecimal() : null;

// An absent list is empty, while a present value that is not an array makes EnumerateArray throw.
static IEnumerable<JsonElement> ReadList(JsonElement owner, string name) =>
    owner.TryGetProperty(name, out var list) ? list.EnumerateArray() : [];
