using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace EmailEncoder.Core.SessionHandler
{
    /// <summary>
    /// Hands out the session of a page, which the page keeps after the request has released it, or
    /// else the request's session; null for a handler without session state.
    /// </summary>
    public class SessionHandlerBroker : ISessionHandlerBroker
    {
        public ISessionHandler GetSessionHandler(IHttpHandler handler)
        {
            HttpSessionState session = null;
            try
            {
                var page = handler as Page;
                session = page != null ? page.Session : HttpContext.Current.Session;
            }
            catch (HttpException)
            {
                // The page has no session state.
            }
            return session == null ? null : new SessionHandlerWrapper(session);
        }
    }
}
