/*
 * Stores firmware details for a blade: the BMC address, the version string and the manufacturer
 * data. It is a plain property bag with no validation.
 */
using System;

namespace Draviria.ServerAPI
{
    /// <summary>
    /// Details regarding the firmware on the specified blade
    /// </summary>
    public class FirmwareInfo
    {
        #region Member Variable
        /// <summary>
        /// The BMC address is an unparsed string, so malformed or empty addresses are accepted as
        /// they are.
        /// </summary>
        String bmcIPAddress;
        String version;
        String mfgIANAname;
        /// <summary>
        /// Board and manufacturer ids are Int32 values and read as 0 until they are assigned.
        /// </summary>
        Int32 boardId;
        Int32 mfgId;
        #endregion

        #region Public API
        public String BmcIPAddress
        {
            get { return bmcIPAddress; }
            set { bmcIPAddress = value; }
        }
        public String Version
        {
            get { return version; }
            set { version = value; }
        }
        public String MfgIANAname
        {
            get { return mfgIANAname; }
            set { mfgIANAname = value; }
        }
        public Int32 BoardId
        {
            get { return boardId; }
            set { boardId = value; }
        }
        public Int32 MfgId
        {
            get { return mfgId; }
            set { mfgId = value; }
        }
        #endregion
    }
}
