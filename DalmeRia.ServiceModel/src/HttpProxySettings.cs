/*
 * Proxy configuration used as a base by SetProxySettings and CheckProxyConnection and returned by
 * GetProxySettings.
 */
using System;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    public class HttpProxySettings
    {
        public HttpProxySettingsType Type { get; set; }
        public string Host { get; set; } = "";
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

    }

    public enum HttpProxySettingsType
    {
        /// <summary>
        /// First member, so this is the Type value whenever none is set.
        /// </summary>
        SystemDefault,
        NoProxy,
        CustomProxy
    }

}
