/*
 * Overloads that add a request parameter only when there is something to send, formatting each
 * value type in one place. The object overload picks the typed overload by runtime type, and the
 * enum-pair overload takes its parameter name from GetParamName.
 */
using Clients.SailPlay.Enums;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Clients.SailPlay.Extensions;

public static class RestRequestExtensions
{
    /// <summary>
    /// Dates keep only year, month and day; time of day and offset are dropped.
    /// </summary>
    private const string DateStringFormat = "yyyy-MM-dd";

    public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, string? value)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        return value == null
            ? request
            : request.AddParameter(name, value);
    }

    public static RestRequest AddParameterIfNotNull<TKey>(this RestRequest request,
        KeyValuePair<TKey, object?> valuePair) where TKey : System.Enum
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        var enumName = valuePair.Key.GetParamName();
        return request.AddParameterIfNotNull(enumName, valuePair.Value);
    }

    public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, object? value)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        switch (value)
        {
            case null:
                return request;
            // Strings are matched before the JSON fallback, which would wrap them in quotes; each
            // typed case calls the overload for its exact type, not this one again.
            case string s:
                return AddParameterIfNotNull(request, name, s);
            case DateTime dateTime:
                return AddParameterIfNotNull(request, name, dateTime);
            case DateTimeOffset dateTimeOffset:
                return AddParameterIfNotNull(request, name, dateTimeOffset);
            case Gender gender:
                return AddParameterIfNotNull(request, name, gender);
            default:
                // Other values go out as JSON text: 42 becomes "42", true becomes "true", an
                // object its JSON form.
                return AddParameterIfNotNull(request, name, JsonConvert.SerializeObject(value));
        }
    }

    /// <summary>
    /// Despite the name, a DateTime is always added, as a value type cannot be null.
    /// </summary>
    public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTime value)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        return request.AddParameter(name, value.ToString(DateStringFormat));
    }

    public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTimeOffset value)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        return request.AddParameter(name, value.ToString(DateStringFormat));
    }

    public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, Gender value)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // Gender.NotSelected is left out; any other member is sent as its numeric value.
        return value == Gender.NotSelected
            ? request
            : request.AddParameter(name, ((int) value).ToString());
    }
}
