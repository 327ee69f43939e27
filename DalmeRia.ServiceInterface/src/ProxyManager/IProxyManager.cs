/*
 * Tests and applies HTTP proxy settings for a target URL. After a failed CheckConnection,
 * LastErrorMessage supplies the text for the error.
 */
using System;
using System.Threading.Tasks;
using DalmeRia.ServiceInterface.Settings;

namespace DalmeRia.ServiceInterface.ProxyManager;

public interface IProxyManager
{
    string LastErrorMessage { get; }

    void ApplyProxySettings(HttpProxySettings settings, String url);

    Task<ConnectionStatus> CheckConnection(HttpProxySettings settings, String url);
}
