/*
 * Sends an SMS code to a phone and returns SailPlay's parsed answer.
 */
using Clients.SailPlay.ResponceContent;
using RestSharp;

namespace Clients.SailPlay.Interfaces;

public interface ISenderClient
{
    RestResponse<SmsCodeResponceContent> SendSmsCode(string phone);
}
