/*
 * Wraps calls to NativeConvert so HiStor native string pointers come back as managed strings. Each
 * overload picks the conversion by the pointer's string type.
 */
using System;
using Draviria.HiStor;

namespace Draviria.Common
{
    internal class CUtil
    {
        /// <summary>
        /// The constructor is private and every member is static, so callers use CUtil.Convert
        /// directly and never create an instance.
        /// </summary>
        private CUtil() { }

        // HiStor specific converters
        public static unsafe String Convert(hwstring* @string)
        {
            // The result of NativeConvert.Convert16To8 goes straight into the String constructor,
            // and the managed string is built from whatever that call returns.
            return new String(NativeConvert.Convert16To8(@string));
        }

        public static unsafe String Convert(hmbstring* @string)
        {
            // The narrow-string overload is the mirror case: the pointer goes through
            // NativeConvert.Convert8To16 before the String constructor.
            return new String(NativeConvert.Convert8To16(@string));
        }

        public static unsafe String FailureReason(IHiStorErrorDetails* errorDetails)
        {
            return String.Empty;
        }
    }
}
