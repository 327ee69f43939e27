// Stand-in for ServiceStack's host configuration, written from this project's callers (the HostConfig
// that AppHost.Configure sets): not ServiceStack's own code.
using System;

namespace ServiceStack
{
    [Flags]
    public enum Feature
    {
        Metadata = 1 << 0,
        All = ~0,
    }

    public static class FeatureExtensions
    {
        /// <summary>The features without the removed ones.</summary>
        public static Feature Remove(this Feature features, Feature removed) => features & ~removed;
    }

    public class HostConfig
    {
        /// <summary>Answers are JSON; other content types are not served by this host.</summary>
        public string DefaultContentType { get; set; }

        /// <summary>Kept for the caller; this host redirects nothing (unmatched paths go to the next middleware).</summary>
        public string DefaultRedirectPath { get; set; }

        /// <summary>When false, an error answer carries only its status code, no body.</summary>
        public bool WriteErrorsToResponse { get; set; } = true;

        /// <summary>When true, the session cookie is sent with SameSite=Strict.</summary>
        public bool UseSameSiteCookies { get; set; }

        /// <summary>When true, JSON answers use camelCase property names.</summary>
        public bool UseCamelCase { get; set; }

        /// <summary>Kept for the caller; this host serves no metadata pages either way.</summary>
        public Feature EnableFeatures { get; set; }
    }
}
