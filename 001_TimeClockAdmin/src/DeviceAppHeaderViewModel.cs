/*
 * Declares a header view model that adds nothing to ObservableRecipient.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace TimeClockAdmin
{
    public class DeviceAppHeaderViewModel : ObservableRecipient
    {
        public DeviceAppHeaderViewModel()
        {
        }
    }
}
