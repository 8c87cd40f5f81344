/*
 * Finds a session handler for an HTTP handler by asking broker objects in turn. The static
 * constructor runs once, on first use, and scans each assembly loaded at that moment. It creates
 * one instance of every type assignable to ISessionHandlerBroker through its parameterless
 * constructor. A type or assembly that fails is logged and skipped, so lookup goes on with the
 * brokers that did load. GetSessionHandler returns the first non-null answer in scan order.
 */
using System;
using System.Collections.Generic;
using System.Web;
using log4net;
using Se.AlteTec.Reflection;

namespace EmailEncoder.Core.SessionHandler
{
    /// <summary>
    /// This class locates a ISessionHandler that matches
    /// the specified HttpContext
    /// </summary>
    public static class SessionHandlerFactory
    {
        internal static readonly ILog Log = LogManager.GetLogger(typeof (SessionHandlerFactory));
        private static readonly List<ISessionHandlerBroker> SessionHandlerBrokers;

        static SessionHandlerFactory()
        {
            SessionHandlerBrokers = new List<ISessionHandlerBroker>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var brokerType = typeof (ISessionHandlerBroker);

            foreach (var assembly in assemblies)
            {
                try
                {
                    var types = ReflectionUtil.GetTypes(assembly);
                    foreach (var type in types)
                    {
                        try
                        {
                            // The interface is assignable to itself, so without this skip
                            // CreateInstance would be tried on it and logged as an error.
                            if(type == brokerType) continue; // Skip; it's the interface.
                            if(brokerType.IsAssignableFrom(type))
                            {
                                var broker = (ISessionHandlerBroker) Activator.CreateInstance(type);
                                SessionHandlerBrokers.Add(broker);
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error("Unable to load/create instace of type " + type.FullName + ". " + e.Message, e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Unable to load/parse assembly " + assembly.FullName + ". " + e.Message, e);
                }
            }
            Log.Debug("Parsing assemblies for ISessionHandlerBrokers done. Found " + SessionHandlerBrokers.Count + " instances.");
            foreach (var sessionHandlerBroker in SessionHandlerBrokers)
            {
                Log.Debug(sessionHandlerBroker.GetType().FullName);
            }
        }

        /// <summary>
        /// Find a matching ISessionHandler for the supplied HttpContext
        /// </summary>
        /// <param name="handler">HttpHandler</param>
        /// <returns>Returns an ISessionHandler matching the supplied context, otherwise null if not found.</returns>
        public static ISessionHandler GetSessionHandler(IHttpHandler handler)
        {
            if(handler == null) return null;
            foreach (var broker in SessionHandlerBrokers)
            {
                // A broker that returns null is passed over, and the first non-null result wins.
                // With several matching brokers, the choice depends on the order of assemblies and
                // types.
                var sessionHandler = broker.GetSessionHandler(handler);
                if (sessionHandler != null)
                    return sessionHandler; // Lets return the first we find... There should not be many brokers anyways.
            }
            return null;
        }
    }
}
