/*
 * Describes one punch-state mode for selection, with flags for which of the timeout, required and
 * fixed-punch-state settings exist under that mode. Each property goes through SetProperty, which
 * raises PropertyChanged only when the new value differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Model
{
    public class PunchStateTypeModel : ObservableObject
    {
        private string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }
        
        private ZKPunchStateMode _Value;
        public ZKPunchStateMode Value { get => _Value; set => SetProperty(ref _Value, value); }

        private bool _TimeoutExists;
        public bool TimeoutExists { get => _TimeoutExists; set => SetProperty(ref _TimeoutExists, value); }

        private bool _RequiredExists;
        public bool RequiredExists { get => _RequiredExists; set => SetProperty(ref _RequiredExists, value); }

        private bool _FixedPunchStateExists;

        public bool FixedPunchStateExists { get => _FixedPunchStateExists; set => SetProperty(ref _FixedPunchStateExists, value); }

        public PunchStateTypeModel(string name, ZKPunchStateMode value, bool timeoutExists, bool requiredExists, bool fixedPunchStateExists)
        {
            // The constructor assigns through the properties, so change notifications fire here,
            // before any handler can have subscribed.
            Name = name;
            Value = value;
            TimeoutExists = timeoutExists;
            RequiredExists = requiredExists;
            FixedPunchStateExists = fixedPunchStateExists;
        }

    }
}
