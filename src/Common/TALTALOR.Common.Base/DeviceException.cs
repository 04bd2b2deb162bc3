using System;

namespace TALTALOR.Common.Base
{
    /// <summary>
    /// An error reported by a device, with the device's own error code.
    /// </summary>
    public class DeviceException : Exception
    {
        public int mExceptionCode;

        public DeviceException(int exceptionCode, string message)
            : base(message)
        {
            mExceptionCode = exceptionCode;
        }
    }
}
