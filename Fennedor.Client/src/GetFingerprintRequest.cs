/*
 * Parameterless GET that returns a KeyFingerprint from the account fingerprint route.
 */
using ServiceStack;

namespace Fennedor.Client
{
    [Route("/account/fingerprint", "GET")]
    public class GetFingerprintRequest : IReturn<KeyFingerprint>
    {
    }

}
