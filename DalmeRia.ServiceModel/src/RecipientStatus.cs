/*
 * Recipient address with a flag for whether it has a key, listed in ShowEncryptionDialog.
 */
namespace DalmeRia.ServiceModel
{
    public class RecipientStatus
    {
        public string Address { get; set; }
        public bool HasKey { get; set; }
    }
}
