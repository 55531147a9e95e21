/*
 * Card reader choices; Unknown and None are separate from the three reader kinds.
 */
namespace TimeClockAdmin.Model
{
    public enum CardReaderType
    {
        Unknown,
        None,
        RFID,
        HID,
        MIFARE
    }
}
