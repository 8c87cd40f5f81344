using System.Web;

namespace EmailEncoder.Core.SessionHandler
{
    /// <summary>
    /// <para>Interface representing the concept of a SESSION object.</para>
    /// </summary>
    public interface ISessionHandler
    {
        /// <summary>
        /// <para>The indexer for the <see cref="ISessionHandler" /> that will function as a SESSIONS object.</para>
        /// </summary>
        object this[string key] { get; set; }
    }

    
}
