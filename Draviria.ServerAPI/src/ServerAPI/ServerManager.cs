/*
 * Keeps a registry of server devices keyed by IP address, along with a session start time and a
 * Guid that identifies the manager. Callers add, look up, list and remove devices through the
 * registry and can ask the first registered device to scan an address range. Add and remove lock
 * the dictionary while they change it. Disposal disposes every stored device and then drops the
 * dictionary, so any use after Dispose finds it null.
 */
using Draviria.Storage;

using System;
using System.Collections.Generic;

namespace Draviria.ServerAPI
{
    /// <summary>
    /// Logs entry and exit for most calls through LoggerProxy, and reports failures with MessageID
    /// codes.
    /// </summary>
    public class ServerManager : IDisposable
    {
        #region <<Private Members>>

        /// <summary>
        /// Maps an IP address string to its device, one device per key. Disposal sets it to null,
        /// and only disposal and the debug dump check for that.
        /// </summary>
        private Dictionary<String, ServerDevice> serverDeviceDictionary;
        /// <summary>
        /// Set once by a constructor and exposed read-only through Identifier.
        /// </summary>
        private Guid identifier;
        /// <summary>
        /// Only DisposeManagedResources reads and sets this flag, so it blocks a second disposal on
        /// that path only.
        /// </summary>
        private bool isDisposed = false;
        /// <summary>
        /// Session start. The constructors and ResetSession overwrite it with the local time.
        /// </summary>
        private DateTime startTime;
        private static int retryCnt;
        private Boolean bReconnect;

        #endregion

        #region <<Constructor>>

        /// <summary>
        /// Uses the caller's Guid, so two managers can share an identifier if given the same value.
        /// </summary>
        public ServerManager(Guid guid)
        {
            identifier = guid;            
            this.serverDeviceDictionary = new Dictionary<String, ServerDevice>();
            startTime = DateTime.Now;
        }

        /// <summary>
        /// Makes a fresh random Guid, so each manager built this way has its own identifier.
        /// </summary>
        public ServerManager()
        {
            identifier = Guid.NewGuid();
            serverDeviceDictionary = new Dictionary<String, ServerDevice>();
            startTime = DateTime.Now;
        }

        #endregion
        
        #region <<Dispose Methods>>

        /// <summary>
        /// Runs object cleanup at most once and then marks the object disposed.
        /// </summary>
        private void DisposeManagedResources()
        {
            if (!this.isDisposed)
            {
                DisposeObjectResources();

                //Mark the disposed object
                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Failures here are logged and swallowed, so disposal never throws to the caller.
        /// </summary>
        private void DisposeObjectResources()
        {
            try
            {
                if (serverDeviceDictionary != null)
                {
                    LoggerProxy.Instance.WriteDebug("Deleting ServerDeviceDictionary");

                    foreach (KeyValuePair<String, ServerDevice> pair in serverDeviceDictionary)
                    {
                        ServerDevice device = pair.Value;
                        // The 'as' cast gives null for a device that is not IDisposable, and
                        // 'using' skips null. Only disposable devices are disposed, and the rest
                        // are left alone.
                        using (device as IDisposable) { }
                    }

                    using (serverDeviceDictionary as IDisposable) { }

                    // Once this is null, a later call to this method skips the cleanup block.
                    serverDeviceDictionary = null;
                }
            }
            catch (Exception e)
            {
                LoggerProxy.Instance.WriteExceptionError(e, MessageID.ERR_DeleteServerObject);
            }
        }

        #endregion

        #region <<Public Methods>>

        #region <<Properties>>

        public Guid Identifier
        {
            get
            {
                return identifier;
            }
        }

        #endregion

        /// <summary>
        /// Returns the time set by the constructor or by the last ResetSession call.
        /// </summary>
        public DateTime getSessionStart()
        {
            return this.startTime;
        }

        /// <summary>
        /// Starts a new session by restamping startTime. The identifier and the registered devices
        /// stay as they were.
        /// </summary>
        public void ResetSession()
        {
            LoggerProxy.Instance.WriteEnter();
            //Set Current time as startTime, this serves as the session start for the server.
            this.startTime = DateTime.Now;
            LoggerProxy.Instance.WriteDebug("startTime: [{0}].", this.startTime);
            LoggerProxy.Instance.WriteExit();
        }

        /// <summary>
        /// Passes the scan to the first device the dictionary yields and returns its result. For
        /// example, with devices at two addresses, only the first one enumerated runs the scan.
        /// With no devices it returns an empty list.
        /// </summary>
        public System.Collections.Generic.IList<String> DiscoverServers(String startIpAddress, String endIpAddress)
        {
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (serverDeviceDictionary.Values.Count > 0)
                {
                    foreach (ServerDevice dev in serverDeviceDictionary.Values)
                    {
                        return dev.DiscoverServers(startIpAddress, endIpAddress);
                    }
                }
                return new List<String>();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }

        #region <<Server Management>>

        /// <summary>
        /// Copies the current devices into a new list. Adding to or removing from the result leaves
        /// the registry unchanged.
        /// </summary>
        public System.Collections.Generic.IList<ServerDevice> GetServerDevices()
        {
            LoggerProxy.Instance.WriteEnter();
            List<ServerDevice> lstDevice = new List<ServerDevice>();
            try
            {
                foreach(ServerDevice sd in serverDeviceDictionary.Values)
                {
                    lstDevice.Add(sd);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
           finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return lstDevice;

        }

        /// <summary>
        /// Returns null when no device is stored under ipAddress. A lookup failure is logged as
        /// ERR_GetServerDevice and rethrown.
        /// </summary>
        public ServerDevice GetServerDevice(String ipAddress)
        {
            ServerDevice device = null;
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("ipAddress", ipAddress);

            try
            {
                // The ContainsKey check comes first, so a missing address falls through to the
                // null return instead of the not-found exception below.
                if (serverDeviceDictionary.ContainsKey(ipAddress))
                {
                  if (!serverDeviceDictionary.TryGetValue(ipAddress, out device))
                  {
                    ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_SERVER_NOT_FOUND);
                  }
                }
            }
            catch (Exception e)
            {
                LoggerProxy.Instance.WriteExceptionError(
                      e, MessageID.ERR_GetServerDevice);
                throw e;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return device;
        }

        /// <summary>
        /// Stores idevice only if the address is new, and returns the argument either way. For
        /// example, if A is already under an address and B is added under it, the call returns B
        /// while A stays stored.
        /// </summary>
        public ServerDevice AddServerDevice(String ipAddress,
                                            ServerDevice idevice)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("ipAddress", ipAddress);
            LoggerProxy.Instance.WriteParam("idevice", idevice);
            try
            {
                // Add and Remove both lock this dictionary instance. The lookup and listing
                // methods read it without taking the lock.
                lock (serverDeviceDictionary)
                {
                    if (!serverDeviceDictionary.ContainsKey(ipAddress))
                    {
                        this.serverDeviceDictionary.Add(ipAddress, idevice);
                    }
                    else
                    {
                        LoggerProxy.Instance.WriteDebug("Server Device with ip Address " + ipAddress + " already added to ServerManager.");
                    }
                }
                return idevice;
            }
            catch (Exception e)
            {
                LoggerProxy.Instance.WriteExceptionError(
                      e, MessageID.ERR_AddServerDevice);
                throw e;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// Disposes and unregisters the device at ipAddress. An unknown address is a no-op with no
        /// error.
        /// </summary>
        public void RemoveServerDevice(String ipAddress)
        {
            ServerDevice device = null;
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("ipAddress", ipAddress);
            try
            {
                lock (serverDeviceDictionary)
                {
                    if (serverDeviceDictionary.ContainsKey(ipAddress))
                    {
                        LoggerProxy.Instance.WriteDebug("Number of members in serverDeviceDictionary: " + serverDeviceDictionary.Count);

                        if (serverDeviceDictionary.TryGetValue(ipAddress, out device))
                        {
                            // The device is disposed while it is still in the dictionary and
                            // removed on the next line.
                            using (device as IDisposable) { }

                            serverDeviceDictionary.Remove(ipAddress);

                            LoggerProxy.Instance.WriteDebug("Number of members in serverDeviceDictionary after delete: " + serverDeviceDictionary.Count);
                        }
                        else
                        {
                            throw new Exception("Server device not found.");
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LoggerProxy.Instance.WriteExceptionError(
                      e, MessageID.ERR_GetServerDevice);
                throw e;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }
        #endregion

        #region "Debug methods"

        /// <summary>
        /// Logs each address with the device's hash code, which tells apart distinct device objects
        /// stored under different addresses.
        /// </summary>
        public void DumpStorageDeviceRegistration()
        {
            LoggerProxy.Instance.WriteEnter();

            try
            {
                if (null != serverDeviceDictionary)
                {
                    foreach (KeyValuePair<String, ServerDevice> pair in serverDeviceDictionary)
                    {
                        LoggerProxy.Instance.WriteDebug("IPAddress: [{0}], Server device object: [{1}].", pair.Key, pair.Value.GetHashCode());
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the exception is not rethrown, so the dump never
                // fails its caller.
                LoggerProxy.Instance.WriteDebug("Exception: [{0}].", e.Message);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }


        #endregion

        #endregion

        #region IDisposable Members

        /// <summary>
        /// With disposing true, cleanup goes through the guarded path that sets isDisposed. With
        /// false, it runs the same cleanup directly without setting the flag.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(Boolean disposing)
        {
            // If disposing equals true, dispose all managed 
            // and unmanaged resources.
            if (disposing)
            {
                // Call the DisposeManagedResources method.
                DisposeManagedResources();
            }
            else
            {
                // Call the DisposeObjectResources method.
                DisposeObjectResources();
            }
        }

        /// <summary>
        /// Suppresses finalization once cleanup has run through the guarded path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
