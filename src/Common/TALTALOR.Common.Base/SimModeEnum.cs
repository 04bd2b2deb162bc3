/*
 * Simulation modes read from configuration; BaseSE defaults to SIM.
 */
namespace TALTALOR.Common.Base
{
    public enum SimModeEnum
    {
        REAL,
        SIM,
        PROCESS
    }
}
