// Stand-in for Cimetrix CIMControlFramework: configuration parameters, set by the host as text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Cimetrix.CimControlFramework.Configuration
{
    public interface IConfigurationClientService
    {
        T GetParameterValue<T>(string name, T defaultValue);
        void SetParameterValue(string name, string value);
    }

    public class ConfigurationClientService : IConfigurationClientService
    {
        private readonly Dictionary<string, string> mParameters = new Dictionary<string, string>();

        public T GetParameterValue<T>(string name, T defaultValue)
        {
            string text;
            if (!mParameters.TryGetValue(name, out text))
            {
                return defaultValue;
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), text, true);
            }

            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetParameterValue(string name, string value)
        {
            mParameters[name] = value;
        }
    }
}
