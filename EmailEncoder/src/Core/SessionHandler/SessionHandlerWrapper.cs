/*
 * Adapts an HttpSessionState to ISessionHandler. Reads and writes through the indexer go straight
 * to the wrapped session, so values last as long as that session.
 */
using System.Web.SessionState;

namespace EmailEncoder.Core.SessionHandler
{
    public class SessionHandlerWrapper : ISessionHandler    
    {
        private readonly HttpSessionState _session;

        public object this[string key]
        {
            get { return _session[key];}
            set { _session[key] = value;}
        }

        public SessionHandlerWrapper(HttpSessionState session)
        {
            _session = session;
        }
    }
}
