/*
 * Three bell choices: internal, external, or both together.
 */
namespace TimeClockAdmin.Model
{
    public enum BellType
    {
        Internal,
        External,
        InternalAndExternal
    }
}
