/*
 * Runs a console host for one ellipsometer component named SE. Name=Value arguments go into the
 * configuration service, each event the data service raises is printed, and the component is then
 * created and registered. Each non-blank line of standard input becomes a request: its first word
 * is the service and the rest are Param=Value parameters, posted through the notification service.
 * The response code, error code and parameters are printed, or the exception message if anything
 * throws. Arguments are applied before registration so that anything read from configuration while
 * registering sees them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;
using Cimetrix.Value;
using TALTALOR.PeripheralProxy;

namespace EllipsometerHost
{
    /// <summary>
    /// The host's part: sets the configuration parameters given as Name=Value arguments, adds the SE component
    /// to the framework, prints every event it triggers, and posts each request line read from standard input,
    /// "Service [Param=Value ...]", to it, printing the response.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// An assembly-qualified name, type then assembly, in the form that ObjCreator.CreateObject
        /// resolves through Type.GetType.
        /// </summary>
        private const string DeviceClassName = "EllipsometerDevice.SimEllipsometerDriver, EllipsometerDevice";

        public static void Main(string[] args)
        {
            // Splits at the first '=' only, so "A=x=y" sets A to "x=y"; an argument without '='
            // has no pair[1] and throws before the component exists.
            foreach (string[] pair in args.Select(x => x.Split('=', 2)))
            {
                ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.SetParameterValue(pair[0], pair[1]);
            }

            // Subscribed before Register so events raised during registration print too; a null
            // variable list prints as nothing, and one variable gives e.g. "event
            // SE.OperateCompleted: GOF=0.98".
            ServiceLocator<IDataClientService, DataClientService>.Service.EventTriggered += (dataEvent, variables) =>
                Console.WriteLine("event {0}.{1}:{2}", dataEvent.Component, dataEvent.Name,
                    string.Concat((variables ?? new Variable[0]).Select(x => " " + x.Name + "=" + Text(x.Value))));

            EllipsometerProxy proxy = new EllipsometerProxy("SE", DeviceClassName, DeviceClassName);
            proxy.Register();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Runs of spaces count as one separator, so a blank line yields no words and is
                // skipped.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                try
                {
                    // Words after the service become parameters, e.g. "LoadRecipe
                    // recipeName=Oxide" sends recipeName as the text "Oxide"; a word without '='
                    // or a repeated name throws and is printed by the catch.
                    Dictionary<string, CxValue> parameters = words.Skip(1).Select(x => x.Split('=', 2))
                        .ToDictionary(x => x[0], x => CxValue.Create(Parse(x[1])));
                    Response response = ServiceLocator<INotificationClientService, NotificationClientService>.Service
                        .PostRequest(new Request(proxy.Name, words[0], parameters));
                    Console.WriteLine("response {0}: {1} {2}{3}", words[0], response.Code, response.ErrorCode,
                        string.Concat(response.Parameters.Select(x => " " + x.Key + "=" + x.Value)));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("response {0}: {1}", words[0], ex.Message);
                }
            }
        }

        /// <summary>
        /// A parameter's value: int, comma list of doubles, double, true/false, else text.
        /// </summary>
        private static object Parse(string text)
        {
            int number;
            double real;
            bool flag;
            // Tried in this order: "5" is an int, "1.5,2" a double array, "1e3" the double 1000,
            // "true" or "True" a bool, and anything else stays text, e.g. "1,a".
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }

            string[] parts = text.Split(',');
            if (parts.Length > 1 && parts.All(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                return parts.Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }

            if (bool.TryParse(text, out flag))
            {
                return flag;
            }

            return text;
        }

        /// <summary>
        /// A variable's value as text: arrays and lists joined by commas, byte arrays as text.
        /// </summary>
        private static string Text(object value)
        {
            if (value is byte[])
            {
                // Tested before IEnumerable, which a byte array also is, so bytes print as decoded
                // text with trailing NUL characters dropped rather than as numbers.
                return Encoding.Default.GetString((byte[])value).TrimEnd('\0');
            }

            if (value is CxValue)
            {
                return Text(((CxValue)value).GetValue());
            }

            if (value is IEnumerable && !(value is string))
            {
                return string.Join(",", ((IEnumerable)value).Cast<object>().Select(Text));
            }

            // A null value gives an empty string.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
