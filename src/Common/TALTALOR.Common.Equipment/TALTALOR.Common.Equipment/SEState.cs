namespace TALTALOR.Common.Equipment
{
    /// <summary>
    /// The state an ellipsometer driver reports.
    /// </summary>
    public enum SEState
    {
        Connected,
        Ready
    }
}
