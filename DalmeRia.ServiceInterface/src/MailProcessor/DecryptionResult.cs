namespace DalmeRia.ServiceInterface.MailProcessor
{
  /// <summary>
  /// The signature check of a decrypted mail; its names match SignatureInfo of the service model.
  /// </summary>
  public class DecryptionResult
  {
    public bool HasSignature { get; set; }

    public bool SignatureIsValid { get; set; }

    public string SignerUserId { get; set; }

    public string SignerKeyId { get; set; }
  }
}
