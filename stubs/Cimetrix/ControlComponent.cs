// Stand-in for Cimetrix CIMControlFramework: the component base, which runs its commands one at a time, in order.
using Cimetrix.CimControlFramework.Common.Commands;

namespace Cimetrix.CimControlFramework.Common
{
    public enum ModuleState
    {
        IDLE = 1,
        EXECUTING = 2
    }

    public abstract class ControlComponent
    {
        private readonly object mCommandLock = new object();

        protected ControlComponent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Called once by the host when it adds the component: creates its variables and registers its services.
        /// </summary>
        public void Register()
        {
            CreateVariables();
            RegisterNotificationServiceServices();
        }

        public ICommandProxy Initialize()
        {
            return EnqueueCommand(PerformInitialize, "Initialize");
        }

        protected abstract ICommandResult PerformInitialize();

        protected virtual void CreateVariables()
        {
        }

        protected virtual void RegisterNotificationServiceServices()
        {
        }

        protected ICommandProxy EnqueueCommand(SimpleCommandDelegate command, string commandName)
        {
            lock (mCommandLock)
            {
                return new CommandProxy(command());
            }
        }

        private class CommandProxy : ICommandProxy
        {
            private readonly ICommandResult mResult;

            public CommandProxy(ICommandResult result)
            {
                mResult = result;
            }

            public ICommandResult WaitForCompletion()
            {
                return mResult;
            }
        }
    }
}
