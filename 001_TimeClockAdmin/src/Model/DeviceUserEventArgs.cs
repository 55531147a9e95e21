/*
 * Carries an optional card number along with cancelable event data.
 */
using System.ComponentModel;

namespace TimeClockAdmin.Model
{
    public class DeviceUserEventArgs : CancelEventArgs
    {
        public long? CardNumber { get; set; }
    }
}
