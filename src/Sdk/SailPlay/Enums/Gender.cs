namespace Clients.SailPlay.Enums;

/// <summary>
/// Пол пользователя, как его передаёт параметр sex
/// </summary>
public enum Gender
{
    NotSelected = 0,
    Male = 1,
    Female = 2
}
