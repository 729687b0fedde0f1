using System;
using System.Collections.Generic;

using Draviria.Common;
using Draviria.HiStor;
using Draviria.HiStor.Server;
using Draviria.Storage;

namespace Draviria.ServerAPI
{
    /// <summary>
    /// How much HiStor traces.
    /// </summary>
    public enum LOGLEVEL
    {
        LOG_NONE,
        LOG_ERROR,
        LOG_ALL
    }

    /// <summary>
    /// Starts HiStor once and keeps one ServerManager per session GUID, made on first use; the
    /// devices it creates are added to the manager of their session.
    /// </summary>
    public static unsafe class ServerFactory
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<Guid, ServerManager> managers = new Dictionary<Guid, ServerManager>();
        private static bool initialized;

        public static bool IsInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// Starts HiStor on the base path, where it finds its BMCs.
        /// </summary>
        public static void Initialize(LOGLEVEL logLevel, string basePath)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("logLevel", logLevel);
            LoggerProxy.Instance.WriteParam("basePath", basePath);
            lock (sync)
            {
                HiStorServer.Start(basePath);
                initialized = true;
            }
            LoggerProxy.Instance.WriteExit();
        }

        /// <summary>
        /// Connects to the BMC at ipAddress with the credentials and adds the device to the
        /// session's manager. Where the session already holds a device at that address, the
        /// connection only checks the credentials and the device already held is returned.
        /// </summary>
        public static ServerDevice CreateServerDeviceEx(string sessionId, string ipAddress, string userName, string password)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("sessionId", sessionId);
            LoggerProxy.Instance.WriteParam("ipAddress", ipAddress);
            try
            {
                Guid session;
                if (!Guid.TryParse(sessionId, out session))
                {
                    ExceptionHelper<ServerAgentException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_INVALID_SESSION_1, sessionId);
                }
                ServerManager manager;
                lock (sync)
                {
                    if (!managers.TryGetValue(session, out manager))
                    {
                        manager = new ServerManager(session);
                        managers.Add(session, manager);
                    }
                }

                IHiStorErrorDetails* error;
                IServerDevice* native = HiStorServer.CreateServerDevice(ipAddress, userName, password, &error);
                if (native == null)
                {
                    string reason = CUtil.Convert(error->message);
                    HiStorServer.FreeError(error);
                    ExceptionHelper<ServerAgentException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_CONNECT_SERVER_2, ipAddress, reason);
                }

                ServerDevice device;
                try
                {
                    device = new ServerDevice(native, ipAddress, userName, password);
                }
                catch
                {
                    HiStorServer.ReleaseServerDevice(native);
                    throw;
                }

                ServerDevice held = manager.GetServerDevice(ipAddress);
                if (held != null)
                {
                    device.Dispose();
                    return held;
                }
                return manager.AddServerDevice(ipAddress, device);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// The manager of the session; null for a session that has none or is not a GUID.
        /// </summary>
        public static ServerManager GetInstanceWithGuid(string sessionId)
        {
            Guid session;
            ServerManager manager = null;
            if (Guid.TryParse(sessionId, out session))
            {
                lock (sync)
                {
                    managers.TryGetValue(session, out manager);
                }
            }
            return manager;
        }
    }
}
