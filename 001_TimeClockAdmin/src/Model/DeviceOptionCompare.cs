using System;
using Galderex.Devices.ZK;
using System.ComponentModel.DataAnnotations;

namespace TimeClockAdmin.Model
{
    public class DeviceOptionCompare
    {
        public DeviceOptionCompare(DeviceOption option1, DeviceOption option2)
        {
            // The name and non-null rules are checked only here; the public setters do not
            // re-check them.
            Option1 = option1;
            Option2 = option2;

            if (option1 == null && option2 == null)
            {
                throw new ArgumentException("Both options cannot be null");
            }

            if (option1 != null && option2 != null && option1.Name != option2.Name)
            {
                throw new ArgumentException("Both options must have the same name");
            }
        }

        [Display(AutoGenerateField = false)]
        public DeviceOption Option1 { get; set; }
        [Display(AutoGenerateField = false)]
        public DeviceOption Option2 { get; set; }

        [Display(Name = "Option Name")]
        public string OptionName
        {
            get
            {
                // Option2 is non-null whenever Option1 is null, as the constructor requires at
                // construction.
                if (Option1 != null)
                {
                    return Option1.Name;
                }
                else
                {
                    return Option2.Name;
                }
            }
        }

        [Display(Name = "Device 1 Value")]
        public string Option1Value
        {
            get
            {
                if (Option1 == null)
                {
                    return "**DNE**";
                }
                else
                {
                    return Option1.Value;
                }
            }
        }

        [Display(Name = "Device 2 Value")]
        public string Option2Value
        {
            get
            {
                if (Option2 == null)
                {
                    return "**DNE**";
                }
                else
                {
                    return Option2.Value;
                }
            }
        }

        [Display(Name = "Match")]
        public bool ValueMatch
        {
            get
            {
                // A missing side always reports no match; otherwise the values compare with
                // ordinal string equality, so "1" and "01" differ.
                if (Option1 == null || Option2 == null)
                {
                    return false;
                }
                else
                {
                    return Option1.Value == Option2.Value;
                }
            }
        }
    }
}
