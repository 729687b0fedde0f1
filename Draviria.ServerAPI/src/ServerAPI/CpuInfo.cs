/*
 * Carries the details of one CPU: its index, its slot, the blade it belongs to, and its vendor,
 * speed and version as text. All properties are unvalidated get/set pairs.
 */
namespace Draviria.ServerAPI
{
    public class CPUInfo
    {

        #region Member Variables
        int cpuIndex;
        int slot;
        /// <summary>
        /// The blade is referenced by a string id, the same type as BladeInfo.BladeId, and nothing
        /// in this class ties the two together.
        /// </summary>
        string bladeId;
        string cpuVendor;
        /// <summary>
        /// Speed is kept as text, so any unit or format stays as the producer wrote it, and no
        /// numeric comparison is possible without parsing it.
        /// </summary>
        string speed;
        string version;
        #endregion

        #region Public API
    
        public int CPUIndex
        {
                get { return cpuIndex; }
            set { cpuIndex = value; }
        }
        public int Slot
        {
            get { return slot; }
            set { slot = value; }
        }    
        public string BladeId
        {
            get { return bladeId; }
            set { bladeId = value; }
        }
        public string CPUVendor
        {
            get { return cpuVendor; }
            set { cpuVendor = value; }
        }
        public string CPUSpeed
        {
            get { return speed; }
            set { speed = value; }
        }
        public string CPUVersion
        {
            get { return version; }
            set { version = value; }
        }
        #endregion
    }
}
