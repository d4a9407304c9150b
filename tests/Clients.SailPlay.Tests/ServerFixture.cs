using Clients.SailPlay.Clients;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Builder;
using Serilog;
using TerminalMonitoring.Sdk.Services;
using Xunit;

namespace Clients.SailPlay.Tests;

/// <summary>
/// The SailPlay stand-in, started once in the test process on a free loopback port.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    /// <summary>
    /// Port 0 makes the OS pick a free loopback port, so parallel test processes don't collide.
    /// </summary>
    public WebApplication App { get; } = SailPlayServer.Create(["--urls", "http://127.0.0.1:0"]);

    /// <summary>
    /// Read it only after InitializeAsync, once port 0 has been bound to a real port.
    /// </summary>
    public string Url => App.Urls.First();

    /// <summary>
    /// Null arguments fall back to this server and its configured pin code; pass others to aim a
    /// caller at a wrong server or pin.
    /// </summary>
    public SailPlayConfig Config(string? server = null, string? pinCode = null) => new()
    {
        Server = server ?? Url,
        StoreDepartmentId = App.Configuration["Department:Id"],
        StoreDepartmentKey = App.Configuration["Department:Key"],
        PinCode = pinCode ?? App.Configuration["Department:PinCode"]
    };

    public Task InitializeAsync() => App.StartAsync();

    public Task DisposeAsync() => App.StopAsync();
}

/// <summary>
/// Test classes in this collection share one server and don't run in parallel with each other.
/// </summary>
[CollectionDefinition(nameof(ServerFixture))]
public sealed class ServerCollection : ICollectionFixture<ServerFixture>;

/// <summary>
/// What a caller builds: one LoginClient and the area clients, sharing a logger, a cache and the monitoring.
/// </summary>
public sealed class Caller
{
    public Caller(SailPlayConfig config)
    {
        Config = config;
        Login = new LoginClient(config, Logger, Cache, Monitoring);
    }

    public SailPlayConfig Config { get; }
    public ILogger Logger { get; } = new LoggerConfiguration().CreateLogger();
    public IAppCache Cache { get; } = new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
    public InMemoryRequestItemProcessingService Monitoring { get; } = new();
    public LoginClient Login { get; }
    /// <summary>
    /// Each read builds a fresh client; only Login, Cache and Monitoring carry state between calls.
    /// </summary>
    public SenderClient Sender => new(Login, Config, Logger, Cache, Monitoring);
    public UserClient Users => new(Login, Config, Logger, Cache, Monitoring);
    public PurchaseClient Purchases => new(Login, Config, Logger, Cache, Monitoring);
    public PromocodeClient Promocodes => new(Login, Config, Logger, Cache, Monitoring);
    public BasketClient Basket => new(Login, Config, Logger, Cache, Monitoring);

    private static int _lastPhone;

    /// <summary>
    /// A phone that no other test uses
    /// </summary>
    public static string NewPhone() => $"7900{Interlocked.Increment(ref _lastPhone):D7}";

    /// <summary>
    /// The user whose attributes and promocodes seed.json holds
    /// </summary>
    public const string SeededPhone = "79990000001";

    public static KeyValuePair<UserIdParam, object> Phone(string phone) => new(UserIdParam.UserPhone, phone);

    /// <summary>
    /// Registers a user by phone, a new one unless a phone is given, and answers the phone
    /// </summary>
    public string NewUser(string? phone = null)
    {
        phone ??= NewPhone();
        Users.CreateUser(new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone });
        return phone;
    }

    /// <summary>
    /// Counts the calls sent to a path, ignoring a trailing slash, so "/x/" counts for "/x".
    /// </summary>
    public int Sent(string path) => Monitoring.Items.Count(item => item.RequestPath.TrimEnd('/').EndsWith(path));
}
