/*
 * Response to DecryptMail and DecryptMailWithoutDialog: the path of the decrypted output plus the
 * signature check details.
 */
using ServiceStack;

namespace DalmeRia.ServiceModel
{

    public class DecryptMailResult 
    {
        [ApiMember(Description = "File name of the decrypted mail")]
        public string Filename { get; set; }

        [ApiMember(Description = "Info about the signature")]
        public SignatureInfo SignatureInfo { get; set; }
    }
    
}
