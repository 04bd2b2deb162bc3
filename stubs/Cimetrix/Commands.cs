// Stand-in for Cimetrix CIMControlFramework: commands and their results.
namespace Cimetrix.CimControlFramework.Common.Commands
{
    public delegate ICommandResult SimpleCommandDelegate();

    public interface ICommandResult
    {
        bool Succeeded { get; }
        bool Failed { get; }
        string ErrorCode { get; }
    }

    public interface ICommandProxy
    {
        ICommandResult WaitForCompletion();
    }

    public static class CommandResults
    {
        public static ICommandResult Succeeded
        {
            get { return new CommandResult(string.Empty, true); }
        }

        public static ICommandResult Failed(string errorCode)
        {
            return new CommandResult(errorCode, false);
        }

        private class CommandResult : ICommandResult
        {
            public CommandResult(string errorCode, bool succeeded)
            {
                ErrorCode = errorCode;
                Succeeded = succeeded;
            }

            public bool Succeeded { get; private set; }
            public bool Failed { get { return !Succeeded; } }
            public string ErrorCode { get; private set; }
        }
    }
}
