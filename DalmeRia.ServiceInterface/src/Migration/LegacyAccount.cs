namespace DalmeRia.ServiceInterface.Migration;

/// <summary>
/// An account entry of the legacy accounts.json.
/// </summary>
public class LegacyAccount
{
    public string Username { get; set; }

    public string Password { get; set; }

    public string GetPassword()
    {
        return Password;
    }
}
