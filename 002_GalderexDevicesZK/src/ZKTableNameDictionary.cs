/*
 * Holds a table name as a compile-time constant, so changing it requires recompiling the callers.
 */
namespace Galderex.Devices.ZK;

public static class ZKTableNameDictionary {
    public const string BioData = "Pers_Biotemplate";
}
