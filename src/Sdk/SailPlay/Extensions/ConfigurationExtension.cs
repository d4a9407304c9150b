/*
 * Reports whether the store department id, department key and PIN code are all set, which Login
 * checks before sending any request.
 */
using Clients.SailPlay.Models;

namespace Clients.SailPlay.Extensions;

public static class ConfigurationExtension
{
    /// <summary>
    /// Заполнен ли конфигурцаионный файл
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public static bool IsValid(this SailPlayConfig config)
    {
        // A value counts as set when it is neither null, blank nor exactly "0"; the comparison is
        // exact, so " 0" or "00" pass.
        var isValidDepartmentId =
            !string.IsNullOrWhiteSpace(config.StoreDepartmentId) &&
            !config.StoreDepartmentId?.Equals("0") == true;
        var isValidDepartmentKey = !string.IsNullOrWhiteSpace(config.StoreDepartmentKey) &&
            !config.StoreDepartmentKey?.Equals("0") == true; 
        var isValidPinCode =
            !string.IsNullOrWhiteSpace(config.PinCode) &&
            !config.PinCode?.Equals("0") == true;

        return
            isValidDepartmentId &&
            isValidDepartmentKey &&
            isValidPinCode;
    }
}
