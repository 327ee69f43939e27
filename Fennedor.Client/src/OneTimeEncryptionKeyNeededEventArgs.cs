/*
 * Event data through which a subscriber hands back a one-time encryption key.
 */
using System;

namespace Fennedor.Client
{
    public class OneTimeEncryptionKeyNeededEventArgs : EventArgs
    {
        public string OneTimeEncryptionKey { get; set; }
    }
}
