namespace Solterix.Client.Base
{
    /// <summary>
    /// Kind of secret a client is created with.
    /// </summary>
    public enum AuthSecretType
    {
        Password
    }
}
