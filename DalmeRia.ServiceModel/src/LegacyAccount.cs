/*
 * Username and password pair for one account within LegacySettings.
 */
namespace DalmeRia.ServiceModel
{
    public class LegacyAccount
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
