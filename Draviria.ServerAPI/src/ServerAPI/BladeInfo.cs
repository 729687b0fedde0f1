/*
 * Holds one blade's identifying strings and the CPUInfo records that belong to it. Every property
 * is a plain get/set over its own field with no validation, so a new instance has null for all of
 * them until a caller assigns values.
 */
using System.Collections.Generic;

namespace Draviria.ServerAPI
{
    public class BladeInfo
    {
        #region Member Variables
        string bladeVendor;
        string modelName;
        string productName;
        string serialNumber;
        string bladeId;
        /// <summary>
        /// The class never creates this list itself, so CPUList returns null until a list is
        /// assigned, and callers must check for null before they enumerate it.
        /// </summary>
        IList<CPUInfo> cpuList;
        #endregion
        #region Public API
        public string BladeVendor
        {
            get { return bladeVendor; }
            set { bladeVendor = value; }
        }
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        /// <summary>
        /// The property is named BladeModelName but it reads and writes the modelName field.
        /// </summary>
        public string BladeModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }
        public string BladeId
        {
            get { return bladeId; }
            set { bladeId = value; }
        }
        public IList<CPUInfo> CPUList
        {
            get { return cpuList; }
            set { cpuList = value; }
        }
        #endregion
    }
}
