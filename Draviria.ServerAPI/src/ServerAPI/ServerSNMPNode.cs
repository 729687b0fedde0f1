/*
 * Holds one SNMP value read from a blade: the blade's IP address, the OID, a description and the
 * value. All four are strings stored as given.
 */
using System;

namespace Draviria.ServerAPI
{
    public class ServerSNMPNode
    {
        #region Member Variable
        String bladeIPAddress;
        /// <summary>
        /// The OID is kept as text and is not parsed or validated.
        /// </summary>
        String snmpOid;
        String snmpDesc;
        /// <summary>
        /// The value is text whatever its SNMP type, so callers must parse numeric values
        /// themselves.
        /// </summary>
        String snmpVal;
        #endregion

        #region Public API
        public String BladeIPAddress
        {
            get { return bladeIPAddress; }
            set { bladeIPAddress = value; }
        }

        public String SNMPOid
        {
            get { return snmpOid; }
            set { snmpOid = value; }
        }

        public String SNMPDesc
        {
            get { return snmpDesc; }
            set { snmpDesc = value; }
        }

        public String SNMPVal
        {
            get { return snmpVal; }
            set { snmpVal = value; }
        }
        #endregion
    }
}
