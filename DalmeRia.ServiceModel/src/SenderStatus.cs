/*
 * Sender address paired with a flag telling whether it has a key.
 */
namespace DalmeRia.ServiceModel
{
    public class SenderStatus
    {
        public string Address { get; set; }
        public bool HasKey { get; set; }
    }
}
