using Cimetrix.CimControlFramework.Common;

namespace TALTALOR.Common.Equipment
{
    /// <summary>
    /// The module states of a component; the mixed-case names are aliases of the four states.
    /// </summary>
    public enum CustomModuleState
    {
        NOT_INIT = 0,
        IDLE = ModuleState.IDLE,
        BUSY = ModuleState.EXECUTING,
        ERROR,
        Idle = IDLE,
        Standby = IDLE,
        Ready = IDLE,
        Busy = BUSY,
        Running = BUSY,
        Processing = BUSY,
        InProcessing = BUSY
    }
}
