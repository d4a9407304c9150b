/*
 * Tests for the user client against the shared local server: registration, update, merging, tags,
 * tag categories, custom variables, marketing actions and attributes. Users are mostly made with
 * fresh phones through Caller.NewUser, so no test sees another's points, tags or variables. The
 * seeded phone is used only where the server's seed data holds the expected values. Each test gets
 * its own Caller, so request counts cover only its own calls.
 */
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Xunit;
using static Clients.SailPlay.Tests.Caller;

namespace Clients.SailPlay.Tests;

[Collection(nameof(ServerFixture))]
public class UserClientTests(ServerFixture server)
{
    /// <summary>
    /// xUnit makes a new instance per test, giving each test its own cache and monitoring queue.
    /// </summary>
    private readonly Caller _caller = new(server.Config());

    [Fact]
    public void CreateUser_AnswersTheNewUser_TakenIdentifierIsRefused()
    {
        var phone = NewPhone();
        var ids = new Dictionary<UserIdParam, object> { [UserIdParam.UserPhone] = phone };
        // The birth date and gender go out as a date-only string and an enum number, as
        // AddParameterIfNotNull writes them.
        var created = _caller.Users.CreateUser(ids, new Dictionary<CreateUserParam, object>
        {
            [CreateUserParam.FirstName] = "Anna",
            [CreateUserParam.BirthDate] = new DateTime(1990, 5, 1),
            [CreateUserParam.Sex] = Gender.Female
        });

        Assert.True(created.IsSuccessful, created.ErrorMessage);
        Assert.NotNull(created.Data!.Id);
        // Comparing tuples checks phone, name, birth date and gender in one assertion.
        Assert.Equal((phone, "Anna", new DateTime(1990, 5, 1), Gender.Female),
            (created.Data.Phone, created.Data.FirstName, created.Data.BirthDate, created.Data.Sex));

        // Registering the same phone again, even without attributes, is refused with that exact
        // message.
        var again = _caller.Users.CreateUser(ids);
        Assert.False(again.IsSuccessful);
        Assert.Equal("User is already registered", again.ErrorMessage);
    }

    [Fact]
    public void UpdateUser_InfoShowsTheNewNameAndPhone_UnknownUserIsRefused()
    {
        var phone = _caller.NewUser();
        var newPhone = NewPhone();

        var updated = _caller.Users.UpdateUser(Phone(phone), new Dictionary<UpdateUserParam, object>
        {
            [UpdateUserParam.NewPhone] = newPhone,
            [UpdateUserParam.FirstName] = "Boris"
        });
        // Info is looked up by the new phone, since the update moved the user to it.
        var info = _caller.Users.GetUserInfo(Phone(newPhone));

        Assert.True(updated.IsSuccessful, updated.ErrorMessage);
        Assert.Equal("Boris", info.Data!.FirstName);
        Assert.NotNull(info.Data.History);
        // The old phone no longer finds anyone after the update.
        var unknown = _caller.Users.GetUserInfo(Phone(phone));
        Assert.False(unknown.IsSuccessful);
        Assert.Equal("User not found", unknown.ErrorMessage);
    }

    [Fact]
    public void MergeUsers_SecondGetsPointsTagsAndVariables_FirstIsGone()
    {
        var (from, to) = (_caller.NewUser(), _caller.NewUser());
        // A MILK purchase at 200 gives the first user points, expected to show as 20 after the
        // merge.
        _caller.Purchases.CreatePurchase(new Dictionary<CreatePurchaseParam, object>
        {
            [CreatePurchaseParam.OrderNum] = Guid.NewGuid().ToString(),
            [CreatePurchaseParam.Cart] = new[] { new { sku = "MILK", price = 200, quantity = 1 } }
        }, Phone(from));
        _caller.Users.AddUserTags(Phone(from), new AddTagsParams(), ["VIP"]);
        _caller.Users.AddCustomVar(Phone(from), "card", "gold");

        // The first user is merged into the second, which should then hold the first user's
        // points, variables and tags.
        var merged = _caller.Users.MergeUsers(new(FromUserParam.FromUserPhone, from), new(ToUserParam.ToUserPhone, to));

        Assert.Equal(20, merged.Data!.Points!.Confirmed);
        Assert.Equal("gold", merged.Data.Vars!["card"]);
        // GetUserTags takes the plain phone string here, without a UserIdParam pair.
        Assert.Equal(["VIP"], _caller.Users.GetUserTags(to).Data!.Tags!.Select(tag => tag.Name));
        Assert.Equal("User not found", _caller.Users.GetUserInfo(Phone(from)).ErrorMessage);
    }

    [Fact]
    public void UserTags_AddedAreListedByPhoneAndById_RemovedAreGone()
    {
        var phone = _caller.NewUser();
        // The user id from GetUserInfo is used, so adding by id and listing by phone must reach
        // the same user.
        var id = new KeyValuePair<UserIdParam, object>(UserIdParam.UserId, _caller.Users.GetUserInfo(Phone(phone)).Data!.Id!);

        Assert.True(_caller.Users.AddUserTags(id, new AddTagsParams(), ["Tea lover", "Night owl"]).IsSuccessful);
        // Tags are expected back in the order they were added.
        Assert.Equal(["Tea lover", "Night owl"], _caller.Users.GetUserTags(phone).Data!.Tags!.Select(tag => tag.Name));

        Assert.True(_caller.Users.RemoveUserTags(Phone(phone), ["Tea lover"]).IsSuccessful);
        Assert.Equal(["Night owl"], _caller.Users.GetUserTags(id).Data!.Tags!.Select(tag => tag.Name));
        // Filtering by the removed tag's name answers an empty list.
        Assert.Empty(_caller.Users.GetUserTags(id, ["Tea lover"]).Data!.Tags!);
    }

    [Fact]
    public void CategoriesList_IsCachedForTwoCalls_CategoryListsItsTags()
    {
        var categories = _caller.Users.GetCategoriesList();
        _caller.Users.GetCategoriesList();
        var interests = categories.Data!.Categories!.Single(category => category.Name == "Interests");

        // The second call is served from this Caller's cache, so only one request reaches the
        // server.
        Assert.Equal(1, _caller.Sent("/api/v2/tags/tree/flat-categories-list"));
        // Tags are read by the category id taken from the cached list.
        Assert.Equal(["Coffee lover", "Tea lover"],
            _caller.Users.GetCategoryTags(interests.Id!).Data!.Tags!.Select(tag => tag.Name));
    }

    [Fact]
    public void CustomVar_AddedIsShown_DeletedIsGone()
    {
        var user = Phone(_caller.NewUser());

        Assert.True(_caller.Users.AddCustomVar(user, "size", "M").IsSuccessful);
        Assert.Equal("M", _caller.Users.GetUserInfo(user).Data!.Vars!["size"]);
        Assert.True(_caller.Users.DeleteCustomVar(user, "size").IsSuccessful);
        // After deleting its only variable the user has an empty Vars map.
        Assert.Empty(_caller.Users.GetUserInfo(user).Data!.Vars!);
    }

    [Fact]
    public void MarketingActions_ListsAll_BalanceShowsWhatIsLeftOfLimited()
    {
        var user = Phone(_caller.NewUser());

        Assert.Equal(["Croissant -50%", "Coffee beans -10%"],
            _caller.Users.GetMarketingActions(user).Data!.Actions!.Select(action => action.Name));
        // Only the limited action appears in the balance, with 2 uses left for a fresh user.
        var limited = Assert.Single(_caller.Users.GetUserActionsBalance(user).Data!.Actions!);
        Assert.Equal(("Croissant -50%", 2), (limited.Name, limited.Left));
    }

    [Fact]
    public void GetUserAttributes_AnswersTheUsersValues()
    {
        // Registers the seeded phone; a refusal because it already exists is ignored.
        _caller.NewUser(SeededPhone);

        var attributes = _caller.Users.GetUserAttributes(Phone(SeededPhone)).Data!.Attributes!;

        // Codes and values are expected in the seeded order.
        Assert.Equal(["favorite_store=Tverskaya 12", "visits=14"], attributes.Select(a => $"{a.Code}={a.Value}"));
    }
}
