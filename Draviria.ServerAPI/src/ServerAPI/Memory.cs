/*
 * Describes one memory module: its SPD-style geometry, its manufacturer data, and the slot, index
 * and presence flag that locate it. Some properties are read-only here, while identity values such
 * as the part and serial numbers, slot, index, size, label, model and speed can be set.
 */
using System;
using System.Runtime.InteropServices;
using Draviria.HiStor;
using Draviria.HiStor.Block;
using MSG = Draviria.HiStor.Interop.Message;
using Draviria.Common;

namespace Draviria.ServerAPI
{
    public class Memory
    {
        /// <summary>
        /// ModuleCapacity, SpdSize, Columns, Rows, DensityPerBank, ManufactureDate, ModuleBank,
        /// Parity and Revision have getters only, and this class offers no way to assign their
        /// fields, so they read as 0 or null.
        /// </summary>
        private Int32 moduleCapacity;
        private Int32 spdsize;
        private Int32 columns;
        private Int32 rows;
        private Int32 densityPerBank;
        private String manufactureDate;
        private String manufacturerId;
        private Int32 moduleBank;
        private String parity;
        private String partNumber;
        private String revision;
        private String serialNumber;
        private String model;
        private String speed;
        private String label;
        /// <summary>
        /// Size is text rather than a number, so a unit suffix or any other formatting passes
        /// through untouched.
        /// </summary>
        private string size;
        /// <summary>
        /// Slot and index are held unsigned, but the properties expose them as Int32.
        /// </summary>
        private UInt32 slot;
        private UInt32 index;
        private bool isPresent;

        public Int32 ModuleCapacity
        {
            get { return moduleCapacity; }
        }
        public Int32 SpdSize
        {
            get { return spdsize; }
        }
        public Int32 Columns
        {
            get { return columns; }
        }

        public Int32 Rows
        {
            get { return rows; }
        }
        public Int32 DensityPerBank
        {
            get { return densityPerBank; }
        }
        public String ManufactureDate
        {
            get { return manufactureDate; }
        }
        public String ManufacturerId
        {
            get { return manufacturerId; }
            set { manufacturerId = value; }
        }
        public Int32 ModuleBank
        {
            get { return moduleBank; }
        }
        public String Parity
        {
            get { return parity; }
        }
        public String PartNumber
        {
            get { return partNumber; }
            set { partNumber = value; }
        }
        public String Revision
        {
            get { return revision; }
        }
        public String SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public Int32 Slot
        {
            get { return (Int32)slot; }
            // In an unchecked context, setting -1 stores 4294967295, and the getter casts it back
            // to -1, while a stored value above Int32.MaxValue would read back negative.
            set { slot = (UInt32)value; }
        }

        public Int32 Index
        {
            get { return (Int32)index; }
            // Index uses the same signed-to-unsigned round trip as Slot.
            set { index = (UInt32)value; }
        }
        public bool IsPresent
        {
            // MarshalAs U1 makes the bool cross an interop boundary as a single byte instead of
            // the default four-byte form, on the getter's return and the setter's parameter alike.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return isPresent; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { isPresent = value; }
        }
        public String Size
        {
            get { return size; }
            set { size = value; }
        }
        public String Label
        {
            get { return label; }
            set { label = value; }
        }
        public String Model
        {
            get { return model; }
            set { model = value; }
        }
        public String Speed
        {
            get { return speed; }
            set { speed = value; }
        }
    }
}
