/*
 * Gives each test a fresh temporary working folder that holds sample recipe and OCD files,
 * registers an SE proxy under chosen configuration parameters, and posts requests to it through
 * the notification service. Construction saves the current directory, the global components config
 * and the error writer, subscribes to triggered events and sends Console.Error into an in-memory
 * log. Dispose restores these, resets MetroUnitUseNow to MetroUnitA and deletes the folder, so
 * tests that change Global settings are undone. Every variable carried by an event is stored by
 * name, and helpers read those values back as text or lists, or scan the log for the latest module
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;
using Cimetrix.Value;
using TALTALOR.Common.Base;
using Xunit;

namespace TALTALOR.PeripheralProxy.Tests
{
    /// <summary>
    /// Joins the proxy as example/EllipsometerHost does, in a folder of its own with Recipes/ and OCD/,
    /// keeps the last value of every variable the triggered events carry, and keeps the log.
    /// </summary>
    public abstract class ProxyHost : IDisposable
    {
        protected const string DeviceClassName = "EllipsometerDevice.SimEllipsometerDriver, EllipsometerDevice";

        /// <summary>
        /// Field initializers run before the constructor body changes these, so Dispose can put
        /// back the earlier values.
        /// </summary>
        private readonly string mPreviousDirectory = Directory.GetCurrentDirectory();
        private readonly ComponentsConfig mComponentsConfig = Global.ComponentsConfig;
        private readonly TextWriter mPreviousError = Console.Error;
        /// <summary>
        /// Receives everything written to Console.Error once the constructor redirects it;
        /// LastModuleState searches this text.
        /// </summary>
        private readonly StringWriter mLog = new StringWriter();

        /// <summary>
        /// A new GUID for each instance keeps tests from sharing a folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "EllipsometerProxyTests-" + Guid.NewGuid());
        /// <summary>
        /// Filled by OnEventTriggered; a later event with the same variable name overwrites the
        /// earlier value, so assertions see only the latest one.
        /// </summary>
        protected readonly Dictionary<string, object> Published = new Dictionary<string, object>();
        protected EllipsometerProxy Proxy;

        protected ProxyHost()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "Recipes"));
            Directory.CreateDirectory(Path.Combine(Folder, "OCD"));
            // The current directory is process-wide, so the relative paths below resolve inside
            // Folder, and Dispose has to restore the previous directory.
            Directory.SetCurrentDirectory(Folder);
            File.WriteAllText("Recipes/Oxide.SE", "Ambient Air\nLayer SiO2 100 1.46 0\nSubstrate Si 3.88 0.02\n");
            File.WriteAllText("Recipes/Stack.SR", "Ambient Air\nLayer Si3N4 50 2.02 0.01\nLayer SiO2 120 1.46 0\nSubstrate Si 3.88 0.02\n");
            File.WriteAllText("Recipes/Bare.SE", "Ambient Air\nSubstrate Si 3.88 0.02\n");
            File.WriteAllText("OCD/Grating.CDSE", "CD 45.5\nHeight 120\n");
            // Subscribed before any request so that events raised during Start are recorded;
            // Dispose detaches the handler from the located service again.
            ServiceLocator<IDataClientService, DataClientService>.Service.EventTriggered += OnEventTriggered;
            Console.SetError(mLog);
        }

        public void Dispose()
        {
            ServiceLocator<IDataClientService, DataClientService>.Service.EventTriggered -= OnEventTriggered;
            Global.ComponentsConfig = mComponentsConfig;
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;
            Directory.SetCurrentDirectory(mPreviousDirectory);
            Console.SetError(mPreviousError);
            // Deleted last, after the working directory has moved back out of the folder.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Sets the configuration parameters ("Name=Value", over the defaults) and adds a new SE component.
        /// </summary>
        protected void Start(string realClassName, string simClassName, params string[] settings)
        {
            // Settings are concatenated after these defaults and applied later, so a setting with
            // the same name wins; for example "ECS.SE.SimMode=REAL" overrides SIM.
            string[] defaults =
            {
                "ECS.SE.SimMode=SIM", "ECS.SE.IsDisplaySpectrum=false", "ECS.Alignment.DefaultMeasureTime=0.5",
                "ECS.SE.SEPostProcessBandPassFilterNum=9", "ECS.SE.SRPostProcessBandPassFilterNum=9"
            };
            // A split limit of 2 keeps any further '=' inside the value; every setting must
            // contain '=' or pair[1] does not exist.
            foreach (string[] pair in defaults.Concat(settings).Select(x => x.Split('=', 2)))
            {
                ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.SetParameterValue(pair[0], pair[1]);
            }

            // Each call creates and registers a new proxy named SE, so a test can call Start again
            // to restart under different settings.
            Proxy = new EllipsometerProxy("SE", realClassName, simClassName);
            Proxy.Register();
        }

        protected void StartInitialized(params string[] settings)
        {
            Start(DeviceClassName, DeviceClassName, settings);
            AssertComplete(Post("EllipsometerInitialize"));
        }

        /// <summary>
        /// Posts a request to the SE component with parameters given as name, value, name, value...
        /// </summary>
        protected Response Post(string service, params object[] parameters)
        {
            Dictionary<string, CxValue> values = new Dictionary<string, CxValue>();
            // Parameters are read in pairs, so the count must be even and each name a string; a
            // repeated name keeps its last value.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                values[(string)parameters[i]] = CxValue.Create(parameters[i + 1]);
            }

            return ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostRequest(new Request("SE", service, values));
        }

        protected static void AssertComplete(Response response)
        {
            // ErrorCode is checked first so that a failure reports its code rather than only the
            // response code.
            Assert.Equal(string.Empty, response.ErrorCode);
            Assert.Equal(ResponseCode.Complete, response.Code);
        }

        protected static void AssertFailed(string errorCode, Response response)
        {
            Assert.Equal(ResponseCode.Failed, response.Code);
            Assert.Equal(errorCode, response.ErrorCode);
        }

        /// <summary>
        /// A published name: the text in a byte buffer.
        /// </summary>
        protected string Text(string variable)
        {
            // The name arrives as a byte array padded with NUL characters; it is decoded with
            // Encoding.Default and the trailing '\0' characters are trimmed.
            return Encoding.Default.GetString((byte[])Published[variable]).TrimEnd('\0');
        }

        /// <summary>
        /// The module state the proxy logged last.
        /// </summary>
        protected string LastModuleState()
        {
            // Takes the last log line that contains "SetModuleState:" and returns the trimmed text
            // after its final colon, so "... SetModuleState: IDLE" gives "IDLE"; this throws if no
            // such line was logged.
            return mLog.ToString().Split('\n').Last(x => x.Contains("SetModuleState:")).Split(':').Last().Trim();
        }

        protected object[] List(string variable)
        {
            // Expects the published value to be a CxValue that holds an object array.
            return (object[])((CxValue)Published[variable]).GetValue();
        }

        private void OnEventTriggered(DataEvent dataEvent, Variable[] variables)
        {
            // A null variables array is treated as empty.
            foreach (Variable variable in variables ?? new Variable[0])
            {
                Published[variable.Name] = variable.Value;
            }
        }
    }
}
