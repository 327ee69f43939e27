/*
 * The registration PIN and token returned after registering an address.
 */
namespace Fennedor.Client
{
    public class RegisterAddressResponse
    {
        public virtual string RegistrationPin { get; set; }
        public virtual string RegistrationToken { get; set; }
    }
}
