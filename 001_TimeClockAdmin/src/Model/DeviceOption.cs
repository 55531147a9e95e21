/*
 * Holds one device option as a name and value pair, built either from two separate strings or by
 * splitting a single "name=value" string.
 */
using System;
using System.Linq;

namespace TimeClockAdmin.Model
{
    public class DeviceOption
    {
        public DeviceOption(string optionName, string optionValue)
        {
            this.Name = optionName;
            this.Value = optionValue;
        }

        public static DeviceOption GetDoesNotExistOption(string optionName)
        {
            // This fixed marker value stands in for an option the device does not have.
            return new DeviceOption(optionName, "**DNE**");
        }

        public DeviceOption(string optionAndValue)
        {
            // Input with no '=' throws. For "a=", Split yields two parts, so the result is Name
            // "a" with an empty Value.
            if (optionAndValue.Split('=').Count() < 2)
            {
                throw new ArgumentException("Option value cannot be parsed");
            }

            // The split is at the first '=' only. Example: "a=b=c" gives Name "a" and Value "b=c".
            this.Name = optionAndValue.Substring(0, optionAndValue.IndexOf("="));
            this.Value = optionAndValue.Substring(optionAndValue.IndexOf("=") + 1, optionAndValue.Length - optionAndValue.IndexOf("=") - 1);
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
