/*
 * Selects which file name fields of EncryptMailResult an encryption fills.
 */
namespace DalmeRia.ServiceModel
{
    public enum EncryptMailOutputType
    {
        TransportMail,
        RawFiles
    }
}
