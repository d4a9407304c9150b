// Stand-in for the SailPlay API server, which can't be had here: a small ASP.NET Core app with only the
// endpoints that Clients.SailPlay calls. State lives in memory; seed.json holds what a partner sets up in
// SailPlay's own office (departments, the tag tree, promocodes, marketing actions, attribute values), and
// appsettings.json the one department that may log in. Every answer is computed from that state and the request.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.WebUtilities;

SailPlayServer.Create(args).Run();

public static class SailPlayServer
{
    /// <summary>Points earned per unit of money paid.</summary>
    private const decimal PointsRate = 0.1m;

    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        var app = builder.Build();
        var department = app.Configuration.GetSection("Department");
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Json)!;

        var tokens = new Dictionary<string, string>();
        var users = new List<User>();
        var purchases = new List<Purchase>();
        var categories = new Dictionary<string, BasketItem>();
        var products = new Dictionary<string, BasketItem>();
        var smsMessages = new Dictionary<string, List<string>>();
        var gate = new SemaphoreSlim(1);

        IResult Ok(object body)
        {
            var node = JsonSerializer.SerializeToNode(body, Json)!.AsObject();
            node["status"] = "ok";
            return Results.Json(node);
        }

        IResult Error(string message) => Results.Json(new { status = "error", message });

        User? FindUser(IQueryCollection q, string prefix = "") => users.FirstOrDefault(u =>
            Is(q, prefix + "user_phone", u.Phone) || Is(q, prefix + "email", u.Email) ||
            Is(q, prefix + "origin_user_id", u.OriginUserId) || Is(q, prefix + "user_id", u.Id.ToString()));

        static bool Is(IQueryCollection q, string name, string? value) => value != null && q[name] == value;

        object UserView(User u, bool history) => new
        {
            u.Id, u.Phone, u.Email, u.OriginUserId, u.FirstName, u.LastName, u.MiddleName, u.BirthDate, u.Sex,
            Points = new { Confirmed = u.Points }, u.Vars, History = history ? u.History : null
        };

        object TagsView(User u, IEnumerable<string>? names = null) => new
        {
            Tags = seed.Tags.Where(t => u.Tags.Contains(t.Id) && (names == null || names.Contains(t.Name)))
        };

        int? Left(MarketingAction action, User? user) =>
            action.Limit - (user?.ActionUses.GetValueOrDefault(action.Id) ?? action.Limit);

        object ActionView(MarketingAction a, User? user) => new { a.Id, a.Name, Left = Left(a, user) };

        // The reckoning of purchases/new and calc/light: each position's price after the first marketing action
        // on its sku that the user may still get, and the points it earns.
        (List<Position> Positions, List<MarketingAction> Applied) Reckon(string cart, User? user)
        {
            var root = JsonDocument.Parse(cart).RootElement;
            var items = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray() : root.EnumerateObject().Select(p => p.Value);
            var positions = new List<Position>();
            var applied = new List<MarketingAction>();
            foreach (var item in items)
            {
                var sku = item.GetProperty("sku").ToString();
                var price = item.GetProperty("price").GetDecimal();
                var action = seed.MarketingActions.FirstOrDefault(a => a.Sku == sku && Left(a, user) is null or > 0);
                var newPrice = action == null ? price : Math.Round(price * (100 - action.DiscountPercent) / 100, 2);
                if (action != null && !applied.Contains(action))
                {
                    applied.Add(action);
                }

                positions.Add(new Position(sku, price, newPrice, (int)Math.Floor(newPrice * PointsRate)));
            }

            return (positions, applied);
        }

        void Get(string path, Func<IQueryCollection, IResult> handler) => app.MapGet(path, (HttpRequest r) => handler(r.Query));

        void GetForUser(string path, Func<User, IQueryCollection, IResult> handler) =>
            Get(path, q => FindUser(q) is { } user ? handler(user, q) : Error("User not found"));

        // One request at a time; every endpoint but login wants a token that login issued for the department.
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try
            {
                var q = context.Request.Query;
                if (!context.Request.Path.StartsWithSegments("/api/v2/login") &&
                    !(tokens.TryGetValue(q["token"].ToString(), out var departmentId) && q["store_department_id"] == departmentId))
                {
                    await Error("Invalid token or store_department_id").ExecuteAsync(context);
                    return;
                }

                await next(context);
            }
            finally
            {
                gate.Release();
            }
        });

        app.MapPost("/api/v2/login", async (HttpRequest request) =>
        {
            var form = QueryHelpers.ParseQuery(await new StreamReader(request.Body).ReadToEndAsync());
            string? Field(string name) => form.TryGetValue(name, out var value) ? value.ToString() : null;
            var (id, key, pin) = (Field("store_department_id"), Field("store_department_key"), Field("pin_code"));
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(pin))
            {
                return Error("store_department_id, store_department_key and pin_code must all be provided");
            }

            if (id != department["Id"] || key != department["Key"] || pin != department["PinCode"])
            {
                return Error("No department found for this store_department_id, store_department_key and pin_code");
            }

            var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(20));
            tokens[token] = id;
            return Ok(new { token });
        });

        Get("/api/v2/sender/messages/send/sms-code", q =>
        {
            string phone = q["phone"].ToString(), text = q["text"].ToString();
            if (phone.Length is < 10 or > 15 || !phone.All(char.IsAsciiDigit))
            {
                return Error($"Invalid phone number: {phone}");
            }

            var code = RandomNumberGenerator.GetInt32(10000).ToString("D4");
            smsMessages.TryAdd(phone, new List<string>());
            smsMessages[phone].Add(text.Replace("$[sms_code]", code));
            return Ok(new { sms_code = code });
        });

        return app;
    }

    private sealed class Seed
    {
        public JsonElement Departments { get; set; }
        public List<Tag> Tags { get; set; } = new();
        public List<Promocode> Promocodes { get; set; } = new();
        public List<MarketingAction> MarketingActions { get; set; } = new();
        public Dictionary<string, JsonElement> Attributes { get; set; } = new();
    }

    private sealed record Tag(int Id, string Name, int? ParentId, bool IsCategory);

    private sealed record Promocode(string Number, string Name, string? UserPhone);

    private sealed record MarketingAction(int Id, string Name, string Sku, decimal DiscountPercent, int? Limit);

    private sealed record Position(string Sku, decimal Price, decimal NewPrice, int Points);

    private sealed record HistoryItem(string Action, int PointsDelta, string? OrderNum);

    private sealed record BasketItem(string Sku, string Name, string? Parent);

    private sealed class User
    {
        public int Id { get; init; }
        public string? Phone { get; set; }
        public string? Email { get; set; }
        public string? OriginUserId { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? MiddleName { get; set; }
        public string? BirthDate { get; set; }
        public int Sex { get; set; }
        public int Points { get; set; }
        public Dictionary<string, string> Vars { get; } = new();
        public List<HistoryItem> History { get; } = new();
        public List<int> Tags { get; } = new();
        public Dictionary<int, int> ActionUses { get; } = new();
    }

    private sealed class Purchase
    {
        public int Id { get; init; }
        public required string OrderNum { get; init; }
        public User? User { get; set; }
        public decimal Price { get; init; }
        public int PointsDelta { get; init; }
        public required List<MarketingAction> Actions { get; init; }
    }
}
