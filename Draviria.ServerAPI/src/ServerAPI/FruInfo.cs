/*
 * Holds the inventory data of one field-replaceable unit on a blade: its device type, vendor,
 * product, part, serial and asset identifiers. Each property passes its value through to its field
 * unchanged.
 */
using System;

namespace Draviria.ServerAPI
{
    public class FruInfo
    {
        #region Member Variables
        /// <summary>
        /// Like CPUInfo and SensorInfo, this record points to its blade by a string id.
        /// </summary>
        String bladeId;
        /// <summary>
        /// The FRU id is a double, unlike the integer ids elsewhere, so comparing ids for equality
        /// is subject to floating-point representation.
        /// </summary>
        double fruId;
        String fruDeviceType;
        String version;
        String vendor;
        String serialNumber;
        String productType;
        String productName;
        String partNumber;
        /// <summary>
        /// The asset tag is stored and returned as given, and a tag that was never assigned reads
        /// back as null.
        /// </summary>
        String assetTag;
        #endregion

        #region Public API
        /// <summary>
        /// The device type is free text, and this class neither restricts nor interprets its
        /// values.
        /// </summary>
        public String FRUDeviceType
        {
            get { return fruDeviceType; }
            set { fruDeviceType = value; }
        }
        public String Version
        {
            get { return version; }
            set { version = value; }
        }
        public String Vendor
        {
            get { return vendor; }
            set { vendor = value; }
        }

        public String SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }
        public double FRUId
        {
            get { return fruId; }
            set { fruId = value; }
        }
        public String BladeId
        {
            get { return bladeId; }
            set { bladeId = value; }
        }
        public String ProductType
        {
            get { return productType; }
            set { productType = value; }
        }
        public String AssetTag
        {
            get { return assetTag; }
            set { assetTag = value; }
        }
        public String ProductName
        {
            get { return productName; }
            set { productName = value; }
        }
        public String PartNumber
        {
            get { return partNumber; }
            set { partNumber = value; }
        }
        #endregion
    }
}
