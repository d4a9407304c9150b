// Uses the library as a terminal program does: creates a user, calculates and creates a purchase for them,
// and prints the points it earned. Arguments: department id, key and pin, then the server's address.
using Clients.SailPlay.Clients;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using LazyCache;
using Serilog;
using TerminalMonitoring.Sdk.Services;

// Fewer than three arguments prints the usage text and exits with code 1; the server, the fourth
// argument, is optional.
if (args.Length < 3)
{
    Console.WriteLine("usage: <store department id> <store department key> <pin code> [server, default http://127.0.0.1:5080]");
    return 1;
}

// Arguments are taken by position: first the department id, second its key, third the pin. Without
// a fourth, the local address is used.
var config = new SailPlayConfig
{
    StoreDepartmentId = args[0],
    StoreDepartmentKey = args[1],
    PinCode = args[2],
    Server = args.Length > 3 ? args[3] : "http://127.0.0.1:5080"
};
// With no sinks configured, this Serilog logger writes nowhere, so failures show only through the
// printed ErrorMessage values.
ILogger logger = new LoggerConfiguration().CreateLogger();
IAppCache cache = new CachingService();
var monitoring = new InMemoryRequestItemProcessingService();

// The user and purchase clients are built with the same login client, cache and monitoring
// service.
var login = new LoginClient(config, logger, cache, monitoring);
var users = new UserClient(login, config, logger, cache, monitoring);
var purchases = new PurchaseClient(login, config, logger, cache, monitoring);

// Builds "7999" plus a number below 10,000,000 padded to seven digits (42 gives 79990000042), so
// each run most likely registers a new user.
var phone = $"7999{Random.Shared.Next(10_000_000):D7}";
// The same phone identifies the user in the later calls. There it is passed as a single key-value
// pair, not as a dictionary.
var user = new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, phone);
// The same cart array is sent to both Calc and CreatePurchase, so the calculation and the recorded
// purchase cover the same goods.
var cart = new[] { new { sku = "CR-01", price = 120, quantity = 2 }, new { sku = "MILK", price = 80, quantity = 1 } };

// If creation fails, the program exits before any purchase call.
var created = users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone },
    new Dictionary<CreateUserParam, object> { [CreateUserParam.FirstName] = "Anna" });
if (!created.IsSuccessful)
{
    Console.WriteLine($"CreateUser failed: {created.ErrorMessage}");
    return 1;
}

// A failed calculation does not stop the run; its ErrorMessage is just appended to the printed
// line.
var calc = purchases.Calc(new Dictionary<CalcParam, object> { [CalcParam.Cart] = cart }, user);
Console.WriteLine($"Calc: to pay {calc.Data?.Cart?.TotalPrice}, points {calc.Data?.Cart?.TotalPoints} {calc.ErrorMessage}");

// A fresh GUID in "N" format (32 hex digits, no hyphens) gives each run a distinct order number.
var purchase = purchases.CreatePurchase(new Dictionary<CreatePurchaseParam, object>
{
    [CreatePurchaseParam.OrderNum] = Guid.NewGuid().ToString("N"),
    [CreatePurchaseParam.Cart] = cart
}, user);
Console.WriteLine($"Purchase {purchase.Data?.Purchase?.OrderNum}: paid {purchase.Data?.Purchase?.Price} {purchase.ErrorMessage}");

// Read after the purchase, so the printed confirmed points are the user's balance at that moment.
var info = users.GetUserInfo(user);
Console.WriteLine($"User {info.Data?.FirstName} {info.Data?.Phone}: {info.Data?.Points?.Confirmed} points earned {info.ErrorMessage}");
Console.WriteLine($"Requests monitored: {monitoring.Items.Count}");
// The exit code depends only on the last request, so a failed calculation or purchase still ends
// with 0 if this one succeeds.
return info.IsSuccessful ? 0 : 1;
