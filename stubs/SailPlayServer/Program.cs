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
        var lastUserId = 0;
        var purchases = new List<Purchase>();
        var lastPurchaseId = 0;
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

        // A user with the identifiers that the request gives, or null where it gives none.
        User? NewUser(IQueryCollection q)
        {
            if (q["user_phone"].Count + q["email"].Count + q["origin_user_id"].Count == 0)
            {
                return null;
            }

            var user = new User { Id = ++lastUserId, Phone = q["user_phone"], Email = q["email"], OriginUserId = q["origin_user_id"] };
            users.Add(user);
            return user;
        }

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

        // What the user may still get of a limited action; null where it has no limit. A buyer with no account
        // gets no limited action.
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

        object PromocodeView(Promocode p) => new { p.Number, p.Name };

        // Basket categories/add, products/add and products/edit: add, or edit by the same sku. The parent
        // (parent_sku of a category, category_sku of a product) must be a known category.
        IResult AddToBasket(Dictionary<string, BasketItem> items, IQueryCollection q, string parentName, bool editOnly)
        {
            string sku = q["sku"].ToString(), name = q["name"].ToString();
            string? parent = q[parentName];
            if (sku == "" || name == "")
            {
                return Error("name and sku must be provided");
            }

            if (editOnly && !items.ContainsKey(sku))
            {
                return Error($"Unknown sku: {sku}");
            }

            if (parent != null && !categories.ContainsKey(parent))
            {
                return Error($"Unknown {parentName}: {parent}");
            }

            items[sku] = new BasketItem(sku, name, parent);
            return Ok(new Dictionary<string, object?> { ["sku"] = sku, ["name"] = name, [parentName] = parent });
        }

        // The fields of users/add and users/update that the request gives.
        User Update(User user, IQueryCollection q)
        {
            user.FirstName = q["first_name"].FirstOrDefault() ?? user.FirstName;
            user.LastName = q["last_name"].FirstOrDefault() ?? user.LastName;
            user.MiddleName = q["middle_name"].FirstOrDefault() ?? user.MiddleName;
            user.BirthDate = q["birth_date"].FirstOrDefault() ?? user.BirthDate;
            user.Sex = int.TryParse(q["sex"], out var sex) ? sex : user.Sex;
            return user;
        }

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

        Get("/api/v2/users/add", q =>
        {
            if (FindUser(q) != null)
            {
                return Error("User is already registered");
            }

            return NewUser(q) is { } user
                ? Ok(UserView(Update(user, q), false))
                : Error("user_phone, email or origin_user_id must be provided");
        });

        GetForUser("/api/v2/users/info", (user, q) => Ok(UserView(user, q["history"] == "1")));

        GetForUser("/api/v2/users/update", (user, q) =>
        {
            user.Phone = q["new_phone"].FirstOrDefault() ?? user.Phone;
            user.Email = q["new_email"].FirstOrDefault() ?? user.Email;
            return Ok(UserView(Update(user, q), false));
        });

        Get("/api/v2/users/merge", q =>
        {
            if (FindUser(q, "from_") is not { } from || FindUser(q, "to_") is not { } to)
            {
                return Error("User not found");
            }

            to.Points += from.Points;
            to.Tags.AddRange(from.Tags.Except(to.Tags));
            foreach (var (name, value) in from.Vars)
            {
                to.Vars.TryAdd(name, value);
            }

            foreach (var (actionId, uses) in from.ActionUses)
            {
                to.ActionUses[actionId] = to.ActionUses.GetValueOrDefault(actionId) + uses;
            }

            to.History.AddRange(from.History);
            purchases.Where(p => p.User == from).ToList().ForEach(p => p.User = to);
            users.Remove(from);
            return Ok(UserView(to, false));
        });

        GetForUser("/api/v2/users/tags/add", (user, q) =>
        {
            foreach (var name in q["tags"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var tag = seed.Tags.FirstOrDefault(t => t.Name == name && !t.IsCategory);
                if (tag == null)
                {
                    tag = new Tag(seed.Tags.Max(t => t.Id) + 1, name, null, false);
                    seed.Tags.Add(tag);
                }

                if (!user.Tags.Contains(tag.Id))
                {
                    user.Tags.Add(tag.Id);
                }
            }

            return Ok(TagsView(user));
        });

        GetForUser("/api/v2/users/tags/delete", (user, q) =>
        {
            var names = q["tags"].ToString().Split(',', StringSplitOptions.TrimEntries);
            user.Tags.RemoveAll(id => seed.Tags.Any(t => t.Id == id && names.Contains(t.Name)));
            return Ok(TagsView(user));
        });

        GetForUser("/api/v2/users/tags/list", (user, q) =>
            Ok(TagsView(user, q["tags"].FirstOrDefault() is { } names ? JsonSerializer.Deserialize<List<string>>(names) : null)));

        Get("/api/v2/tags/tree/flat-categories-list", _ => Ok(new { Categories = seed.Tags.Where(t => t.IsCategory) }));

        Get("/api/v2/tags/tree/flat-list", q =>
        {
            var perPage = int.TryParse(q["per_page"], out var size) ? size : 20;
            var page = int.TryParse(q["page"], out var number) ? number : 1;
            var tags = seed.Tags.Where(t => t.ParentId.ToString() == q["parent_id"]).Skip((page - 1) * perPage).Take(perPage);
            return Ok(new { Tags = tags });
        });

        GetForUser("/api/v2/users/custom-vars/add", (user, q) =>
        {
            foreach (var (name, value) in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(q["vars"].ToString())!)
            {
                user.Vars[name] = value.ToString();
            }

            return Ok(new { user.Vars });
        });

        GetForUser("/api/v2/users/custom-vars/delete", (user, q) =>
            Ok(new { DeletedCount = user.Vars.Remove(q["name"].ToString()) ? 1 : 0 }));

        GetForUser("/api/v2/users/attributes/get-values-by-user", (user, _) =>
            Ok(new { Attributes = user.Phone != null && seed.Attributes.TryGetValue(user.Phone, out var values) ? values : new List<JsonElement>() }));

        GetForUser("/api/v2/marketing-actions/list", (user, _) =>
            Ok(new { Actions = seed.MarketingActions.Select(a => ActionView(a, user)) }));

        GetForUser("/api/v2/marketing-actions/balance", (user, _) =>
            Ok(new { Actions = seed.MarketingActions.Where(a => a.Limit != null).Select(a => ActionView(a, user)) }));

        Get("/api/v2/purchases/new", q =>
        {
            var orderNum = q["order_num"].ToString();
            if (orderNum == "" || purchases.Any(p => p.OrderNum == orderNum))
            {
                return Error($"order_num is empty or already used: {orderNum}");
            }

            var user = FindUser(q) ?? NewUser(q);

            var writeoff = int.TryParse(q["discount_points_writeoff"], out var points) ? points : 0;
            if (writeoff > (user?.Points ?? 0))
            {
                return Error("Not enough points to write off");
            }

            var (positions, applied) = Reckon(q["cart"].ToString(), user);
            var purchase = new Purchase
            {
                Id = ++lastPurchaseId,
                OrderNum = orderNum,
                User = user,
                Price = positions.Sum(p => p.NewPrice) - writeoff,
                PointsDelta = user == null ? 0 : positions.Sum(p => p.Points) - writeoff,
                Actions = applied
            };
            purchases.Add(purchase);
            if (user != null)
            {
                user.Points += purchase.PointsDelta;
                user.History.Add(new HistoryItem("purchase", purchase.PointsDelta, orderNum));
                applied.ForEach(a => user.ActionUses[a.Id] = user.ActionUses.GetValueOrDefault(a.Id) + 1);
            }

            return Ok(new { Purchase = purchase });
        });

        Get("/api/v1/purchases/delete", q =>
        {
            if (purchases.FirstOrDefault(p => p.OrderNum == q["order_num"]) is not { } purchase)
            {
                return Error($"Purchase not found: {q["order_num"]}");
            }

            purchases.Remove(purchase);
            if (purchase.User is { } user)
            {
                user.Points -= purchase.PointsDelta;
                user.History.Add(new HistoryItem("purchase_deleted", -purchase.PointsDelta, purchase.OrderNum));
                purchase.Actions.ForEach(a => user.ActionUses[a.Id]--);
            }

            return Ok(new { Purchase = purchase });
        });

        Get("/api/v2/marketing-actions/calc/light", q =>
        {
            var user = FindUser(q);
            var (positions, applied) = Reckon(q["cart"].ToString(), user);
            return Ok(new
            {
                Cart = new { Positions = positions, TotalPrice = positions.Sum(p => p.NewPrice), TotalPoints = positions.Sum(p => p.Points) },
                MarketingActionsApplied = applied.Select(a => ActionView(a, user))
            });
        });

        Get("/api/v2/promocodes/info", q => seed.Promocodes.FirstOrDefault(p => p.Number == q["number"]) is { } promocode
            ? Ok(new { Promocodes = new[] { PromocodeView(promocode) } })
            : Error($"Promocode not found: {q["number"]}"));

        Get("/api/v2/promocodes/search", q =>
        {
            var phone = FindUser(q)?.Phone;
            return Ok(new
            {
                Promocodes = seed.Promocodes
                    .Where(p => (q["number"].Count == 0 || p.Number == q["number"]) && (p.UserPhone == null || p.UserPhone == phone))
                    .Select(PromocodeView)
            });
        });

        GetForUser("/api/v2/promocodes/list-for-user", (user, q) => Ok(new
        {
            Promocodes = seed.Promocodes
                .Where(p => p.UserPhone == user.Phone && (q["number"].Count == 0 || p.Number == q["number"]))
                .Select(PromocodeView)
        }));

        Get("/api/v2/partners/departments/list", _ => Ok(new { seed.Departments }));

        Get("/api/v2/basket/categories/add", q => AddToBasket(categories, q, "parent_sku", false));

        Get("/api/v2/basket/products/add", q => AddToBasket(products, q, "category_sku", false));

        Get("/api/v2/basket/products/edit", q => AddToBasket(products, q, "category_sku", true));

        return app;
    }

    private sealed class Seed
    {
        public JsonElement Departments { get; set; }
        public List<Tag> Tags { get; set; } = new();
        public List<Promocode> Promocodes { get; set; } = new();
        public List<MarketingAction> MarketingActions { get; set; } = new();
        public Dictionary<string, List<JsonElement>> Attributes { get; set; } = new();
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
        public string OrderNum { get; init; } = "";
        [JsonIgnore]
        public User? User { get; set; }
        public decimal Price { get; init; }
        public int PointsDelta { get; init; }
        [JsonIgnore]
        public List<MarketingAction> Actions { get; init; } = new();
    }
}
