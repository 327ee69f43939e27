/*
 * Carries the service's version as a string.
 */
using System;

namespace Fennedor.Client
{
    public class GetServiceStatusResponse
    {
        public virtual string Version { get; set; }
    }
}
