/*
 * Exposes an ellipsometer as a framework equipment object. Remote callers reach it through named
 * notification services, and each handler runs a command, waits for it and posts one OK or FAILED
 * response. The hardware driver is created on demand by class name: the real class in REAL mode,
 * the simulated class in SIM mode. It is recreated whenever the simulation mode changes between
 * accesses. Measurement and analysis results are kept in DataVariable properties that are created
 * and registered with the data client service before the base class sets up its own variables.
 */
using System;
using Cimetrix.CimControlFramework.Common;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Notifications;
using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.ErrorHandling;
using TALTALOR.Common.Logging;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.Library;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        /// <summary>
        /// Fully qualified type name handed to ObjCreator when the proxy runs in REAL mode.
        /// </summary>
        private string mClassRealName { get; set; }
        /// <summary>
        /// Fully qualified type name handed to ObjCreator when the proxy runs in SIM mode.
        /// </summary>
        private string mClassSimName { get; set; }
        /// <summary>
        /// When true, the next Driver access builds a fresh driver object even if one is already
        /// cached. Driver clears it only after a creation call returns without throwing.
        /// </summary>
        private bool mCreateNewDriverObject { get; set; }

        /// <summary>
        /// Stores both driver class names and only arms the creation flag, so no driver object
        /// exists until Driver is first read.
        /// </summary>
        public EllipsometerProxy(string name, string classRealName, string classSimName)
            : base(name)
        {
            mClassRealName = classRealName;
            mClassSimName = classSimName;
            // Setting the flag here makes the first Driver access create the driver, whatever mode
            // is current at that moment.
            mCreateNewDriverObject = true;
        }

        /// <summary>
        /// Mode the cached driver was built for. Driver compares it with mSimMode on every access
        /// to detect a mode switch.
        /// </summary>
        private TALTALOR.Common.Base.SimModeEnum mEllipsometerSimMode = TALTALOR.Common.Base.SimModeEnum.SIM;

        /// <summary>
        /// Cached driver instance returned by Driver. It is replaced only when a mode change sets
        /// the flag or when it is still null.
        /// </summary>
        private EllipsometerDriverInterface mSEDriver;
        private bool mSaveSpectrumData;
        private bool mIsGettingProfile;

        /// <summary>
        /// Returns the driver that matches the current simulation mode, creating it lazily. For
        /// example, with a SIM driver cached and mSimMode now REAL, the flag is set, mClassRealName
        /// is chosen and a new object replaces the old one. Returns null after logging if creation
        /// or the cast throws, so callers must check the result.
        /// </summary>
        private EllipsometerDriverInterface Driver
        {
            get
            {
                // A switch between SIM and REAL forces a rebuild, because the cached object
                // belongs to the other class.
                if (mEllipsometerSimMode != mSimMode)
                {
                    mCreateNewDriverObject = true;
                }

                // The mode is recorded before creation is attempted. After a failed attempt the
                // flag stays true, so the next access still retries even though the modes now
                // match.
                mEllipsometerSimMode = mSimMode;

                try
                {
                    // Only REAL and SIM choose a class name. Any other mode value leaves the name
                    // empty.
                    string className = "";
                    if (mEllipsometerSimMode == SimModeEnum.REAL)
                    {
                        className = mClassRealName;
                    }
                    else if (mEllipsometerSimMode == SimModeEnum.SIM)
                    {
                        className = mClassSimName;
                    }

                    // The flag path covers the first access and mode switches. The flag is cleared
                    // only after CreateObject and the cast both succeed.
                    if (mCreateNewDriverObject)
                    {
                        // The cast throws if the created object does not implement
                        // EllipsometerDriverInterface. That exception lands in the catch below.
                        mSEDriver = (EllipsometerDriverInterface)TALTALOR.Common.Base.ObjCreator.CreateObject(className);
                        mCreateNewDriverObject = false;
                    }

                    else if (mSEDriver == null)
                    {
                        // Retries creation when an earlier flagged attempt cleared the flag but
                        // left the driver null.
                        mSEDriver = (EllipsometerDriverInterface)TALTALOR.Common.Base.ObjCreator.CreateObject(className);
                    }
                }
                catch (Exception driverException)
                {
                    // The exception message is appended directly with no separator, and the caller
                    // sees only the null return.
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "Create ellipsometer object failed." + driverException.Message);
                    return null;
                }

                return mSEDriver;
            }
        }

        /// <summary>
        /// Binds each service name, under this proxy's Name, to its handler. The third argument
        /// describes the expected parameter: "none" or "RecipeName" for LoadRecipe and RunRecipe.
        /// Registration happens before the base class registers its own services.
        /// </summary>
        protected override void RegisterNotificationServiceServices()
        {
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "ConnectServer", "none", "ConnectServer", ConnectServer);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DisconnectServer", "none", "DisconnectServer", DisconnectServer);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "ListRecipes", "none", "ListRecipes", ListRecipes);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "LoadRecipe", "RecipeName", "LoadRecipe", LoadRecipe);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "RunRecipe", "RecipeName", "RunRecipe", RunRecipe);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "Status", "none", "Status", Status);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "GetAlign", "none", "GetAlign", GetAlign);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "GetSERecipeInformation", "none", "GetSERecipeInformation", GetSERecipeInformation);

            // The services from here on all use "none" as the parameter description, whatever the
            // handler reads from the request.
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerInitialize", "none", "EllipsometerInitialize", EllipsometerInitialize);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerGetWavePixelSize", "none", "EllipsometerGetWavePixelSize", EllipsometerGetWavePixelSize);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerGetWavelength", "none", "EllipsometerGetWavelength", EllipsometerGetWavelength);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerGetRealTimeSpectrum", "none", "EllipsometerGetRealTimeSpectrum", EllipsometerGetRealTimeSpectrum);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerGetAverageIntensity", "none", "EllipsometerGetAverageIntensity", EllipsometerGetAverageIntensity);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerCalibrationIncidentAngle", "none", "EllipsometerCalibrationIncidentAngle", EllipsometerCalibrationIncidentAngle);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerSystemCalibration", "none", "EllipsometerSystemCalibration", EllipsometerSystemCalibration);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerGetMeasurementSpectrum", "none", "EllipsometerGetMeasurementSpectrum", EllipsometerGetMeasurementSpectrum);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerInstallProbe", "none", "EllipsometerInstallProbe", EllipsometerInstallProbe);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleProfile", "none", "DataAnalysisGetSampleProfile", DataAnalysisGetSampleProfile);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisSetSampleProfile", "none", "DataAnalysisSetSampleProfile", DataAnalysisSetSampleProfile);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleLayers", "none", "DataAnalysisGetSampleLayers", DataAnalysisGetSampleLayers);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleLayerThickness", "none", "DataAnalysisGetSampleLayerThickness", DataAnalysisGetSampleLayerThickness);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSimulateSpectrum", "none", "DataAnalysisGetSimulateSpectrum", DataAnalysisGetSimulateSpectrum);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleLayerMaterial", "none", "DataAnalysisGetSampleLayerMaterial", DataAnalysisGetSampleLayerMaterial);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleSubstrateMaterial", "none", "DataAnalysisGetSampleSubstrateMaterial", DataAnalysisGetSampleSubstrateMaterial);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetSampleAmbientMaterial", "none", "DataAnalysisGetSampleAmbientMaterial", DataAnalysisGetSampleAmbientMaterial);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "DataAnalysisGetLayerMaterialConstant", "none", "DataAnalysisGetLayerMaterialConstant", DataAnalysisGetLayerMaterialConstant);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "EllipsometerTerminate", "none", "EllipsometerTerminate", EllipsometerTerminate);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "OCDLibraryList", "none", "OCDLibraryList", OCDLibraryList);
            ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name, "LMGaussianCalc", "none", "LMGaussianCalc", LMGaussianCalc);

            // Called last, so the base class registrations are added after this proxy's services.
            base.RegisterNotificationServiceServices();
        }

        /// <summary>
        /// Connects to the server first, then initializes the ellipsometer. Only the initialization
        /// result is returned to the framework.
        /// </summary>
        protected override ICommandResult PerformInitialize()
        {
            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "PerformInitialize --->>>");
            // Connection must come before initialization, since the initialize step talks to the
            // instrument.
            PerformConnectServer();
            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "PerformInitialize ---<<<");

            return PerformEllipsometerInitialize();
        }

        /// <summary>
        /// Builds every DataVariable owned by this proxy's Name with its data type and description,
        /// and registers them with the data client service in one call. The lamp-hours value is
        /// seeded from configuration only after registration and base setup are done.
        /// </summary>
        protected override void CreateVariables()
        {
            // Each variable is a fresh object, so running CreateVariables again would replace the
            // references held by the properties.
            mPiPixelSize = new DataVariable(Name, "PiPixelSize", DataType.INT, "Number of wavelength points.");
            mPdarrWavelength = new DataVariable(Name, "PdarrWavelength", DataType.FLOAT, "The wavelength information.");
            mPdarrIntensity = new DataVariable(Name, "PdarrIntensity", DataType.FLOAT, "Light intensity values per time.");
            mPdAvgIntensity = new DataVariable(Name, "PdAvgIntensity", DataType.INT, "The average light intensity.");
            mPdMSEIncidentAngle = new DataVariable(Name, "PdMSEIncidentAngle", DataType.DOUBLE, "Adjust the optimal integration time or filter tap. root mean square error.");
            mPdMSE = new DataVariable(Name, "PdMSE", DataType.DOUBLE, "System calibration.root mean square error.");
            mPdarrPsi = new DataVariable(Name, "PdarrPsi", DataType.DOUBLE, "Array of elliptical spectrum psi.");
            mPdarrDelta = new DataVariable(Name, "PdarrDelta", DataType.DOUBLE, "The ellipsometric delta array.");
            mPdarrReflectivity = new DataVariable(Name, "PdarrReflectivity", DataType.DOUBLE, "The SR reflectivity array.");
            mPcarrProfilename = new DataVariable(Name, "PcarrProfilename", DataType.STRING, "Name of the current morphological file.");
            mPiProfilelayers = new DataVariable(Name, "PiProfilelayers", DataType.INT, "The number of layers of the current topographic structure.");
            mPdThickness = new DataVariable(Name, "PdThickness", DataType.DOUBLE, "The film thickness of a given layer.");
            mPdarrPsiSpectrum = new DataVariable(Name, "PdarrPsiSpectrum", DataType.DOUBLE, "The ellipsometric psi array.");
            mPdarrDeltaSpectrum = new DataVariable(Name, "PdarrDeltaSpectrum", DataType.DOUBLE, "The ellipsometric delta array.");
            mPdMSESpectrum = new DataVariable(Name, "PdMSESpectrum", DataType.DOUBLE, "Root mean square error.evaluating the fitting results.");
            mPstrLayerMaterialName = new DataVariable(Name, "PstrLayerMaterialName", DataType.STRING, "The name of the material for the given layer.");
            mPstrSubstrateMaterialName = new DataVariable(Name, "PstrSubstrateMaterialName", DataType.STRING, "Base material name.");
            mPstrAmbientMaterialName = new DataVariable(Name, "PstrAmbientMaterialName", DataType.STRING, "Environmental material name.");
            mPstrAmbientMaterialName = new DataVariable(Name, "PstrAmbientMaterialName", DataType.STRING, "Environmental material name.");
            mPstrAmbientMaterialName = new DataVariable(Name, "PstrAmbientMaterialName", DataType.STRING, "Environmental material name.");
            mPdarrNConstant = new DataVariable(Name, "PdarrNConstant", DataType.DOUBLE, "Array of layer material optical constants.");
            mPdarrKConstant = new DataVariable(Name, "PdarrKConstant", DataType.DOUBLE, "Array of layer material optical constants.");
            mLampUsed = new DataVariable(Name, "LampUsed", DataType.DOUBLE, "Lamp used(Hours).");
            mNxSize = new DataVariable(Name, "nxSize", DataType.INT, "x axis data count");
            mXName = new DataVariable(Name, "mXName", DataType.STRING, "x axis name");
            mFxValues = new DataVariable(Name, "mFxValues", DataType.FLOAT, "x data");
            mYNames = new DataVariable(Name, "mYNames", DataType.STRING, "y axis name");
            mYLineTypes = new DataVariable(Name, "mYLineTypes", DataType.STRING, "y axis line type");
            mYValueAxis = new DataVariable(Name, "mYValueAxis", DataType.STRING, "y axis type");
            mYValueSize = new DataVariable(Name, "mYValueSize", DataType.STRING, "y value size");
            mFyValues = new DataVariable(Name, "mFyValues", DataType.FLOAT, "Array of elliptical spectrum data");
            // Registration order follows the argument list, not the order of construction above,
            // for example mLampUsed sits before mPdMSESpectrum.
            ServiceLocator<IDataClientService, DataClientService>.Service.
                RegisterVariables(mPiPixelSize, mPdarrWavelength, mPdarrIntensity, mPdAvgIntensity, mPdMSEIncidentAngle,
                mPdMSE, mPdarrPsi, mPdarrDelta, mPdarrReflectivity, mPcarrProfilename, mPiProfilelayers, mPdThickness,
                mPdarrPsiSpectrum, mPdarrDeltaSpectrum, mLampUsed, mPdMSESpectrum, mPstrLayerMaterialName, mPstrSubstrateMaterialName, mPstrAmbientMaterialName, mPdarrNConstant, mPdarrKConstant,
                mNxSize, mXName, mFxValues, mYNames, mYLineTypes, mYValueAxis, mYValueSize, mFyValues); 
            // Base variables are created after this proxy's own are registered.
            base.CreateVariables();

            // Reads configuration parameter "ECS.SE.LampUsed" as a double and falls back to 0 when
            // it is absent. The result is the starting value of the lamp-hours variable.
            mLampUsed.Value = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.
                GetParameterValue<double>("ECS.SE.LampUsed", 0d);
        }

        /// <summary>
        /// The DataVariable properties below are publicly readable but assigned only in
        /// CreateVariables, so they are null until that method has run.
        /// </summary>
        public DataVariable mPiPixelSize { get; private set; }
        public DataVariable mPdarrWavelength { get; private set; }
        public DataVariable mPdarrIntensity { get; private set; }
        public DataVariable mPdAvgIntensity { get; private set; }
        public DataVariable mPdMSEIncidentAngle { get; private set; }
        public DataVariable mPdMSE { get; private set; }
        public DataVariable mPdarrPsi { get; private set; }
        public DataVariable mPdarrDelta { get; private set; }
        public DataVariable mPdarrReflectivity { get; private set; }
        public DataVariable mPcarrProfilename { get; private set; }
        public DataVariable mPiProfilelayers { get; private set; }
        public DataVariable mPdThickness { get; private set; }
        public DataVariable mPdarrPsiSpectrum { get; private set; }
        public DataVariable mPdarrDeltaSpectrum { get; private set; }
        public DataVariable mPdMSESpectrum { get; private set; }
        public DataVariable mPstrLayerMaterialName { get; private set; }
        public DataVariable mPstrSubstrateMaterialName { get; private set; }
        public DataVariable mPstrAmbientMaterialName { get; private set; }
        public DataVariable mPdarrNConstant { get; private set; }

        /// <summary>
        /// Holds lamp usage in hours, seeded from configuration in CreateVariables.
        /// </summary>
        public DataVariable mLampUsed { get; private set; }

        public DataVariable mPdarrKConstant { get; private set; }

        /// <summary>
        /// The properties from here to mFyValues describe a plotted spectrum: the x-axis count,
        /// name and values, and the names, line types, axis types, sizes and values of each y
        /// series.
        /// </summary>
        public DataVariable mNxSize { get; private set; }

        public DataVariable mXName { get; private set; }
        
        public DataVariable mFxValues { get; private set; }

        public DataVariable mYNames { get; private set; }
        
        public DataVariable mYLineTypes { get; private set; }

        public DataVariable mYValueAxis { get; private set; }

        public DataVariable mYValueSize { get; private set; }

        public DataVariable mFyValues { get; private set; }

        /// <summary>
        /// Publicly readable flag with a private setter. Nothing in this file assigns it, so it
        /// keeps its default of false unless set elsewhere in the class.
        /// </summary>
        public bool mIsDisplaySpectrum { get; private set; }

        #region NotificationServices

        /// <summary>
        /// Handles the EllipsometerInitialize service by running the framework Initialize command
        /// and blocking until it finishes. That command reaches PerformInitialize, which connects
        /// and then initializes. A failed result posts FAILED with the command's error code,
        /// success posts OK with an empty string, and an exception posts FAILED with an empty
        /// string.
        /// </summary>
        private void EllipsometerInitialize(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "EllipsometerInitialize --->>>");
            // Declared outside the try so the catch block can build its own response.
            Response response = null;
            Request request = e.Request;
            try
            {
                // WaitForCompletion blocks this notification thread until the whole
                // connect-and-initialize sequence ends.
                ICommandResult result = this.Initialize().WaitForCompletion();
                if (result.Failed)
                {
                    // The failure path returns early, so the exit log below is skipped. The
                    // "---<<<" marker in this error line closes the trace instead.
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "EllipsometerInitialize Failed,error code:{0}.---<<<", result.ErrorCode);
                    response = new Response(request, ResponseCode.FAILED, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                // OK responses carry an empty string in place of an error code.
                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (Exception exp)
            {
                // Only the exception message is logged, not the stack, and the response carries no
                // error code.
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "EllipsometerInitialize Failed.{0}---<<<", exp.Message);
                response = new Response(request, ResponseCode.FAILED, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "EllipsometerInitialize ---<<<");
        }

        /// <summary>
        /// Handles the EllipsometerGetWavePixelSize service by calling the parameterless overload
        /// of the same name. It waits for that command to finish and posts one response, in the
        /// same pattern as EllipsometerInitialize.
        /// </summary>
        private void EllipsometerGetWavePixelSize(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "EllipsometerGetWavePixelSize --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                // This call resolves to the overload that takes no arguments and returns a
                // command, not back to this event handler.
                ICommandResult result = this.EllipsometerGetWavePixelSize().WaitForCompletion();
                if (result.Failed)
                {
                    // As in EllipsometerInitialize, the early return skips the exit log, and the
                    // FAILED response carries the command's own error code.
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "EllipsometerGetWavePixelSize Failed,error code:{0}.---<<<", result.ErrorCode);
                    response = new Response(request, ResponseCode.FAILED, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                // On success only OK is posted. Any value the command produced is left for callers
                // to read from the data variables, not from this response.
                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (Exception exp)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "EllipsometerGetWavePixelSize Failed.{0}---<<<", exp.Message);
                // The exception path posts the string "1" as the error code, unlike
                // EllipsometerInitialize, which posts an empty string.
                response = new Response(request, ResponseCode.FAILED, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            // Reached after a success or after an exception, but never after the early return on a
            // failed result.
            Log.WriteIfEnabled(LogCategory.FUNCTION_IN_OUT, Name, "EllipsometerGetWavePixelSize ---<<<");
        }
        #endregion
    }
}
