// Stand-in for Cimetrix CIMControlFramework: data variables, events and the data client service.
using System;

namespace Cimetrix.CimControlFramework.Data
{
    public enum DataType
    {
        INT,
        FLOAT,
        DOUBLE,
        STRING,
        BOOL,
        LIST
    }

    public class Variable
    {
        public Variable(string component, string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }

    public class DataVariable : Variable
    {
        public DataVariable(string component, string name, DataType dataType, string description)
            : base(component, name)
        {
            switch (dataType)
            {
                case DataType.INT:
                    Value = 0;
                    break;
                case DataType.FLOAT:
                    Value = 0f;
                    break;
                case DataType.DOUBLE:
                    Value = 0d;
                    break;
                case DataType.STRING:
                    Value = string.Empty;
                    break;
                case DataType.BOOL:
                    Value = false;
                    break;
            }
        }
    }

    public class DataEvent
    {
        public DataEvent(string component, string name, string description)
        {
            Component = component;
            Name = name;
        }

        public string Component { get; private set; }
        public string Name { get; private set; }
    }

    public interface IDataClientService
    {
        /// <summary>
        /// Raised for every triggered event, with the variables it carries (null when it carries none).
        /// </summary>
        event Action<DataEvent, Variable[]> EventTriggered;

        void RegisterVariables(params Variable[] variables);
        void SetVariable(Variable variable, object value);
        void TriggerEvent(DataEvent dataEvent, params Variable[] variables);
    }

    public class DataClientService : IDataClientService
    {
        public event Action<DataEvent, Variable[]> EventTriggered;

        /// <summary>
        /// The stand-in's clients reach variables through the component or the events: there is nothing to keep.
        /// </summary>
        public void RegisterVariables(params Variable[] variables)
        {
        }

        public void SetVariable(Variable variable, object value)
        {
            variable.Value = value;
        }

        public void TriggerEvent(DataEvent dataEvent, params Variable[] variables)
        {
            EventTriggered?.Invoke(dataEvent, variables);
        }
    }
}
