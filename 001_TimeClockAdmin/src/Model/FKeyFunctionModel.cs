/*
 * Describes one choice for a function key: its display name, the device key function, and flags
 * telling whether a punch-state value and a name exist for it.
 */
using Galderex.Devices.ZK;

namespace TimeClockAdmin.Model
{
    public class FKeyFunctionModel
    {
        public FKeyFunctionModel(string name, ZKFKeyFunction functionType, bool punchStateValueExists, bool nameExists)
        {
            Name = name;
            KeyFunction = functionType;
            PunchStateValueExists = punchStateValueExists;
            NameExists = nameExists;
        }

        public string Name { get; set; }
        public ZKFKeyFunction KeyFunction { get; set; }

        public bool PunchStateValueExists { get; set; }
        public bool NameExists { get; set; }
    }
}
