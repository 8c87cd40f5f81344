/*
 * Declares a broker that returns a session handler for a given HTTP handler.
 */
using System.Web;

namespace EmailEncoder.Core.SessionHandler
{
    public interface ISessionHandlerBroker
    {
        ISessionHandler GetSessionHandler(IHttpHandler handler);
    }
}
