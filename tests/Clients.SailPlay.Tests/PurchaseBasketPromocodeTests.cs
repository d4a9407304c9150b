/*
 * Tests for purchase calculation and creation, the basket catalog, departments and promocodes
 * against the shared local server. They rely on its seeded data: the "Croissant -50%" action on
 * CR-01, two departments, the WELCOME10 and BDAY500 codes and the seeded phone. Purchases use
 * fresh phones and random order numbers, so state left by other tests can't change the expected
 * points.
 */
using Clients.SailPlay.Params;
using Xunit;
using static Clients.SailPlay.Tests.Caller;

namespace Clients.SailPlay.Tests;

[Collection(nameof(ServerFixture))]
public class PurchaseBasketPromocodeTests(ServerFixture server)
{
    /// <summary>
    /// xUnit creates a new class instance per test, so each test gets a fresh Caller with empty
    /// monitoring and cache.
    /// </summary>
    private readonly Caller _caller = new(server.Config());

    /// <summary>
    /// Each cart position becomes an anonymous object with lowercase sku, price and quantity 1. The
    /// result is a lazy Select, typed object so it fits the parameter dictionaries.
    /// </summary>
    private static object Cart(params (string Sku, decimal Price)[] positions) =>
        positions.Select(position => new { sku = position.Sku, price = position.Price, quantity = 1 });

    [Fact]
    public void Calc_AppliesSeededActionToMatchingSkuOnly_NullParametersThrow()
    {
        var calc = _caller.Purchases.Calc(
            new Dictionary<CalcParam, object> { [CalcParam.Cart] = Cart(("CR-01", 100), ("MILK", 80)) },
            Phone(_caller.NewUser()));

        Assert.True(calc.IsSuccessful, calc.ErrorMessage);
        // CR-01 at 100 drops to 50 under the seeded action while MILK stays 80; the "0" format
        // drops decimals from NewPrice.
        Assert.Equal(["CR-01:50", "MILK:80"], calc.Data!.Cart!.Positions!.Select(p => $"{p.Sku}:{p.NewPrice:0}"));
        Assert.Equal("Croissant -50%", Assert.Single(calc.Data.MarketingActionsApplied!).Name);
        // A null parameter dictionary throws instead of returning a failed response.
        Assert.Throws<ArgumentNullException>(() => _caller.Purchases.Calc(null!));
    }

    [Fact]
    public void CreatePurchase_EarnsPointsShownInInfo_DeleteTakesThemBack_RepeatedOrderNumIsRefused()
    {
        var user = Phone(_caller.NewUser());
        var purchase = new Dictionary<CreatePurchaseParam, object>
        {
            [CreatePurchaseParam.OrderNum] = Guid.NewGuid().ToString(),
            [CreatePurchaseParam.Cart] = Cart(("BEANS-1", 1000))
        };

        var created = _caller.Purchases.CreatePurchase(purchase, user);
        // Buying BEANS-1 at 1000 is expected to cost 900 and earn 90 points.
        Assert.Equal((900m, 90), (created.Data!.Purchase!.Price, created.Data.Purchase.PointsDelta));
        var info = _caller.Users.GetUserInfo(user).Data!;
        Assert.Equal(90, info.Points!.Confirmed);
        Assert.Equal(("purchase", 90), (info.History![0].Action, info.History[0].PointsDelta));

        // Sending the same dictionary repeats its OrderNum, which the server refuses.
        Assert.False(_caller.Purchases.CreatePurchase(purchase, user).IsSuccessful);

        Assert.True(_caller.Purchases.DeletePurchase((string)purchase[CreatePurchaseParam.OrderNum]).IsSuccessful);
        // Deleting by order number takes the 90 points back to 0.
        Assert.Equal(0, _caller.Users.GetUserInfo(user).Data!.Points!.Confirmed);
    }

    [Fact]
    public void Basket_ProductAddedToCategoryAndEditedShowsNewName_UnknownSkuIsRefused()
    {
        var sku = Guid.NewGuid().ToString();

        Assert.True(_caller.Basket.AddCategory("Bakery", "bakery").IsSuccessful);
        Assert.True(_caller.Basket.AddProduct("Bun", sku, "bakery").IsSuccessful);
        var edited = _caller.Basket.EditProduct("Sweet bun", sku);

        Assert.True(edited.IsSuccessful, edited.ErrorMessage);
        Assert.Contains("\"name\":\"Sweet bun\"", edited.Content);
        var unknown = _caller.Basket.EditProduct("Roll", Guid.NewGuid().ToString());
        Assert.False(unknown.IsSuccessful);
        // An edit of a sku never added is refused with a message beginning "Unknown sku".
        Assert.StartsWith("Unknown sku", unknown.ErrorMessage);
    }

    [Fact]
    public void GetDepartments_ListsSeededDepartments()
    {
        var departments = _caller.Basket.GetDepartments();

        Assert.Equal(["Tverskaya 12", "Nevsky 30"], departments.Data!.Departments!.Select(d => d.Name));
    }

    [Fact]
    public async Task GetDepartments_WithServerStopped_FailsAfterEachAttemptIsMonitored()
    {
        // A second server on its own free port; it is stopped after login so the later call fails
        // on connection.
        var stopped = SailPlayServer.Create(["--urls", "http://127.0.0.1:0"]);
        await stopped.StartAsync();
        var caller = new Caller(server.Config(stopped.Urls.First()));
        // Logs in while the server is still up, so the later failure comes from departments/list.
        caller.Login.Login();
        await stopped.StopAsync();

        var departments = caller.Basket.GetDepartments();

        // The connection failure comes back in ErrorException rather than being thrown.
        Assert.IsType<HttpRequestException>(departments.ErrorException);
        var attempts = caller.Monitoring.Items.Where(item => item.RequestPath.EndsWith("departments/list")).ToList();
        // More than one monitored attempt means the call was retried, and each failed attempt
        // carries its exception message.
        Assert.True(attempts.Count > 1);
        Assert.All(attempts, item => Assert.NotNull(item.ResponseExceptionMessage));
    }

    [Fact]
    public void GetPromocodeInfo_AnswersTheCode()
    {
        Assert.Equal("10% on the first order", _caller.Promocodes.GetPromocodeInfo("WELCOME10").Data!.Promocodes![0].Name);
    }

    [Fact]
    public void SearchPromocode_FindsOnlyWhatTheUserMayUse()
    {
        // Registers the seeded phone; if an earlier test already did, the refusal is ignored since
        // the result is unchecked.
        _caller.NewUser(SeededPhone);

        // A fresh user finds nothing for BDAY500 while the seeded user finds it once.
        Assert.Empty(_caller.Promocodes.SearchPromocode("BDAY500", Phone(_caller.NewUser())).Data!.Promocodes!);
        Assert.Single(_caller.Promocodes.SearchPromocode("BDAY500", Phone(SeededPhone)).Data!.Promocodes!);
    }

    [Fact]
    public void GetPromocodesForUser_ListsTheUsersOwn()
    {
        _caller.NewUser(SeededPhone);

        var own = _caller.Promocodes.GetPromocodesForUser(Phone(SeededPhone), null);

        Assert.Equal(["BDAY500"], own.Data!.Promocodes!.Select(p => p.Number));
    }
}
