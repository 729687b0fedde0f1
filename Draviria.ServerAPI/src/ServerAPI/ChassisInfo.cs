/*
 * Describes one chassis and the BladeInfo records of the blades it contains. Each property stores
 * or returns its field unchanged, so the object simply carries data between whatever code fills it
 * and whatever code reads it.
 */
using System.Collections.Generic;

namespace Draviria.ServerAPI
{
    public class ChassisInfo
    {
        #region Member Variables
        /// <summary>
        /// The class does not allocate this list, so Blades stays null until a caller sets it.
        /// </summary>
        IList<BladeInfo> blades;
        string chassisVendor;
        string firmwareVersion;
        string productId;
        /// <summary>
        /// The chassis id is an int, while blade ids are strings, and it defaults to 0 when never
        /// set.
        /// </summary>
        int chassisId;
        #endregion
        #region Public API
        public IList<BladeInfo> Blades
        {
            get { return blades; }
            set { blades = value; }
        }
        public string ChassisVendor
        {
            get { return chassisVendor; }
            set { chassisVendor = value; }
        }
        /// <summary>
        /// ChassisFirmwareVersion and ChassisProductId map to the shorter fields firmwareVersion
        /// and productId.
        /// </summary>
        public string ChassisFirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }
        public string ChassisProductId
        {
            get { return productId; }
            set { productId = value; }
        }
        public int ChassisId
        {
            get { return chassisId; }
            set { chassisId = value; }
        }
        #endregion
    }
}
