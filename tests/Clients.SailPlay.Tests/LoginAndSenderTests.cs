/*
 * Tests for login, SMS code sending, per-request monitoring, config validation and request
 * parameter helpers, run against the local SailPlay server that ServerFixture starts once for the
 * collection. Each test builds its own Caller, so its cache and its Monitoring queue start empty.
 * That is why request counts and item lists only hold what that one test sent.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using RestSharp;
using Xunit;

namespace Clients.SailPlay.Tests;

/// <summary>
/// Joins the xUnit collection whose single ServerFixture is started before these tests and stopped
/// after them; tests in one collection don't run in parallel.
/// </summary>
[Collection(nameof(ServerFixture))]
public class LoginAndSenderTests(ServerFixture server)
{
    [Fact]
    public void Login_AnswersToken()
    {
        var login = new Caller(server.Config()).Login.Login();

        Assert.True(login.IsSuccessful);
        // The token is expected to be exactly 40 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{40}$", login.Data!.Token);
    }

    [Fact]
    public void SendSmsCode_AnswersCodeOfDigits()
    {
        // No explicit login is made here; the monitoring test below shows SendSmsCode logs in
        // first by itself.
        var response = new Caller(server.Config()).Sender.SendSmsCode("79990000001");

        Assert.True(response.IsSuccessful, response.ErrorMessage);
        Assert.Matches("^[0-9]{4}$", response.Data!.SmsCode);
    }

    [Fact]
    public void Monitoring_ReceivesEachRequestWithHostPathMethodTimesAndStatus()
    {
        var caller = new Caller(server.Config());
        caller.Sender.SendSmsCode("79990000001");

        var items = caller.Monitoring.Items.ToList();
        // A fresh Caller has sent nothing before, so the queue holds exactly two items in enqueue
        // order: the login POST, then the sms-code GET.
        Assert.Equal(["/api/v2/login/", "/api/v2/sender/messages/send/sms-code"], items.Select(item => item.RequestPath));
        Assert.Equal(["POST", "GET"], items.Select(item => item.RequestMethod));
        Assert.All(items, item =>
        {
            Assert.Equal("127.0.0.1", item.Host);
            // The status is recorded by name, "OK", not as the number 200.
            Assert.Equal("OK", item.ResponseStatusCode);
            Assert.True(item.ResponseDate >= item.RequestDate);
            Assert.Null(item.ResponseExceptionType);
        });
    }

    [Fact]
    public void Login_FailedIsNotCached_SucceededIsCached()
    {
        // Overriding the pin with "0000" makes the server refuse the login.
        var wrongPin = new Caller(server.Config(pinCode: "0000"));
        var failed = wrongPin.Login.Login();
        wrongPin.Login.Login();

        Assert.Equal(ResponceStatus.Error, failed.Data!.Status);
        Assert.Contains("No department found", failed.Data.Message);
        // Sent trims trailing slashes, so "/api/v2/login/" counts; two requests show the refusal
        // was not cached.
        Assert.Equal(2, wrongPin.Sent("/api/v2/login"));

        var caller = new Caller(server.Config());
        caller.Login.Login();
        caller.Login.Login();
        // The cached token answers the second login without a request; this Caller's cache is
        // separate from wrongPin's.
        Assert.Equal(1, caller.Sent("/api/v2/login"));
    }

    [Fact]
    public void Unconfigured_LoginAnswersNotConfigured_SendSmsCodeSendsNothing()
    {
        // Department id "0" and a blank key fail IsValid, as IsValid_RefusesBlankAndZeroValues
        // shows.
        var caller = new Caller(new SailPlayConfig { Server = server.Url, StoreDepartmentId = "0", StoreDepartmentKey = " ", PinCode = "1" });

        Assert.Equal("Plugin is not configured", caller.Login.Login().ErrorMessage);
        var sms = caller.Sender.SendSmsCode("79990000001");
        Assert.Null(sms.Data);
        Assert.Null(sms.ErrorException);
        // An empty queue proves neither call reached the network.
        Assert.Empty(caller.Monitoring.Items);
    }

    [Fact]
    public void SailPlayRefusal_IsFailedResponseWithItsMessage_AndMonitoredAsSuch()
    {
        var caller = new Caller(server.Config());
        var response = caller.Sender.SendSmsCode("not-a-phone");

        Assert.False(response.IsSuccessful);
        Assert.IsType<SailPlayResponseException>(response.ErrorException);
        Assert.Equal("Invalid phone number: not-a-phone", response.ErrorMessage);
        // Last, because the login item comes first.
        var item = caller.Monitoring.Items.Last();
        Assert.Equal(response.ErrorMessage, item.ResponseExceptionMessage);
        Assert.Equal(nameof(SailPlayResponseException), item.ResponseExceptionType);
    }

    [Fact]
    public void IsValid_RefusesBlankAndZeroValues()
    {
        var config = new SailPlayConfig { StoreDepartmentId = "1", StoreDepartmentKey = "key", PinCode = "1" };
        Assert.True(config.IsValid());
        Assert.False(new SailPlayConfig { StoreDepartmentId = "0", StoreDepartmentKey = "key", PinCode = "1" }.IsValid());
        Assert.False(new SailPlayConfig { StoreDepartmentId = "1", StoreDepartmentKey = " ", PinCode = "1" }.IsValid());
        // Each refused config differs from the valid one in a single field: id "0", a whitespace
        // key, no pin.
        Assert.False(new SailPlayConfig { StoreDepartmentId = "1", StoreDepartmentKey = "key" }.IsValid());
    }

    [Fact]
    public void GetParamName_IsEnumMemberValue_OrNullWithoutIt()
    {
        Assert.Equal("user_phone", UserIdParam.UserPhone.GetParamName());
        Assert.Null(Gender.Male.GetParamName());
    }

    [Fact]
    public void AddParameterIfNotNull_WritesDatesAndGenderAndJson_SkipsNotSelected()
    {
        // The object casts pick the object-valued overload. The 13:30 time is dropped, giving
        // "1990-05-01". Gender.NotSelected adds nothing, Female is written as "2" under the name
        // "sex", and the list becomes a JSON array.
        var request = new RestRequest()
            .AddParameterIfNotNull("birth_date", (object)new DateTime(1990, 5, 1, 13, 30, 0))
            .AddParameterIfNotNull("sex", (object)Gender.NotSelected)
            .AddParameterIfNotNull(new KeyValuePair<CreateUserParam, object?>(CreateUserParam.Sex, Gender.Female))
            .AddParameterIfNotNull("tags", new List<string> { "VIP", "Tea lover" });

        Assert.Equal(
            ["birth_date=1990-05-01", "sex=2", "tags=[\"VIP\",\"Tea lover\"]"],
            request.Parameters.Select(parameter => $"{parameter.Name}={parameter.Value}"));
    }
}
