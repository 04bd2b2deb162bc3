/*
 * Forms the abstract base of ellipsometer components on the control framework. CreateVariables
 * builds the OperateCompleted event and thirty-one data variables under the component's name,
 * registers the variables with the data service, calls the base hook and reads the simulation mode
 * from configuration. Derived classes implement the abstract command methods, each returning a
 * command proxy. They can use CheckState to refuse work while SetModuleState has left the module
 * in NOT_INIT or ERROR.
 */
using Cimetrix.CimControlFramework.Common;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using TALTALOR.Common.Base;
using TALTALOR.Common.Logging;

namespace TALTALOR.Common.Equipment
{
    /// <summary>
    /// Base of the ellipsometer (SE/SR/SWE) components: their data variables, the OperateCompleted event,
    /// the module state and the commands every ellipsometer offers.
    /// </summary>
    public abstract class BaseSE : ControlComponent
    {
        /// <summary>
        /// Sent as the text "13001" in the failed result CheckState returns.
        /// </summary>
        private const int ModuleNotReadyErrorCode = 13001;

        /// <summary>
        /// Starts as NOT_INIT, so every CheckState fails until derived code calls SetModuleState
        /// with IDLE or BUSY.
        /// </summary>
        private CustomModuleState mModuleState = CustomModuleState.NOT_INIT;

        protected BaseSE(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Set at the end of CreateVariables; before that it holds REAL, the enum's zero value, not
        /// the configured default SIM.
        /// </summary>
        protected SimModeEnum mSimMode;
        protected double mIntensityValue;

        /// <summary>
        /// Null until CreateVariables runs; it is not passed to RegisterVariables, unlike the
        /// variables below.
        /// </summary>
        public DataEvent mOperateCompleted { get; private set; }

        /// <summary>
        /// All of these are assigned only in CreateVariables, so they are null before it runs and
        /// only this class can replace them.
        /// </summary>
        public DataVariable mGOF { get; private set; }
        public DataVariable mMSE { get; private set; }
        public DataVariable mParameterCount { get; private set; }
        public DataVariable mParameterNames { get; private set; }
        public DataVariable mParameterValues { get; private set; }
        public DataVariable mStructurePicture { get; private set; }
        public DataVariable mMeasureType { get; private set; }
        public DataVariable mRecipeList { get; private set; }
        /// <summary>
        /// Status and STATUS are two distinct variables whose names differ only in case: one holds
        /// the state as an int, the other as text.
        /// </summary>
        public DataVariable mStatus { get; private set; }
        public DataVariable mSTATUS { get; private set; }
        public DataVariable mSEIntensity { get; private set; }
        public DataVariable mSRIntensity { get; private set; }
        public DataVariable mSWEIntensity { get; private set; }
        public DataVariable mIsConnected { get; private set; }
        public DataVariable mFilterWheelOneStatus { get; private set; }
        public DataVariable mOCDEnabled { get; private set; }
        public DataVariable mLibraryList { get; private set; }
        public DataVariable mLayers { get; private set; }
        public DataVariable mLayerMaterialName { get; private set; }
        public DataVariable mThicknessOriginal { get; private set; }
        public DataVariable mThickness { get; private set; }
        public DataVariable mResult { get; private set; }
        public DataVariable mDarrN { get; private set; }
        public DataVariable mDarrK { get; private set; }
        public DataVariable mNKRef { get; private set; }
        public DataVariable mNKWavelength { get; private set; }
        public DataVariable mLayerAOI { get; private set; }
        public DataVariable mNKCount { get; private set; }
        public DataVariable mFliterControlLevel { get; private set; }
        public DataVariable mSystemCalMSE { get; private set; }
        public DataVariable mCalcResult { get; private set; }

        protected override void CreateVariables()
        {
            // Every variable and the event take this component's Name as their component.
            mOperateCompleted = new DataEvent(Name, "OperateCompleted", "An operation of the ellipsometer completed.");
            mGOF = new DataVariable(Name, "GOF", DataType.DOUBLE, "Goodness of fit.");
            mMSE = new DataVariable(Name, "MSE", DataType.DOUBLE, "Mean square error of the fit.");
            mParameterCount = new DataVariable(Name, "ParameterCount", DataType.INT, "Number of OCD parameters.");
            mParameterNames = new DataVariable(Name, "ParameterNames", DataType.LIST, "OCD parameter names.");
            mParameterValues = new DataVariable(Name, "ParameterValues", DataType.LIST, "OCD parameter values.");
            mStructurePicture = new DataVariable(Name, "StructurePicture", DataType.STRING, "Structure picture file of the OCD library.");
            mMeasureType = new DataVariable(Name, "MeasureType", DataType.INT, "Measure type: 0 SE, 1 SR, 2 SWE.");
            mRecipeList = new DataVariable(Name, "RecipeList", DataType.LIST, "Recipe names.");
            mStatus = new DataVariable(Name, "Status", DataType.INT, "Ellipsometer state.");
            mSTATUS = new DataVariable(Name, "STATUS", DataType.STRING, "Ellipsometer state name.");
            mSEIntensity = new DataVariable(Name, "SEIntensity", DataType.DOUBLE, "SE align intensity.");
            mSRIntensity = new DataVariable(Name, "SRIntensity", DataType.DOUBLE, "SR align intensity.");
            mSWEIntensity = new DataVariable(Name, "SWEIntensity", DataType.DOUBLE, "SWE align intensity.");
            mIsConnected = new DataVariable(Name, "IsConnected", DataType.BOOL, "Connected to the ellipsometer server.");
            mFilterWheelOneStatus = new DataVariable(Name, "FilterWheelOneStatus", DataType.BOOL, "Filter wheel one enabled.");
            mOCDEnabled = new DataVariable(Name, "OCDEnabled", DataType.BOOL, "OCD enabled.");
            mLibraryList = new DataVariable(Name, "LibraryList", DataType.LIST, "OCD library names.");
            mLayers = new DataVariable(Name, "Layers", DataType.INT, "Number of layers of the sample.");
            mLayerMaterialName = new DataVariable(Name, "LayerMaterialName", DataType.STRING, "Material of a layer.");
            mThicknessOriginal = new DataVariable(Name, "ThicknessOriginal", DataType.DOUBLE, "Thickness of a layer in the recipe.");
            mThickness = new DataVariable(Name, "Thickness", DataType.STRING, "Measured GOF=MSE=thicknesses.");
            mResult = new DataVariable(Name, "Result", DataType.STRING, "Measurement result.");
            mDarrN = new DataVariable(Name, "DarrN", DataType.DOUBLE, "Refractive index n of a layer.");
            mDarrK = new DataVariable(Name, "DarrK", DataType.DOUBLE, "Extinction coefficient k of a layer.");
            mNKRef = new DataVariable(Name, "NKRef", DataType.STRING, "Report entry kinds.");
            mNKWavelength = new DataVariable(Name, "NKWavelength", DataType.STRING, "Report wavelengths.");
            mLayerAOI = new DataVariable(Name, "LayerAOI", DataType.STRING, "Report angles of incidence.");
            mNKCount = new DataVariable(Name, "NKCount", DataType.INT, "Number of report entries.");
            mFliterControlLevel = new DataVariable(Name, "FliterControlLevel", DataType.INT, "Filter control level.");
            mSystemCalMSE = new DataVariable(Name, "SystemCalMSE", DataType.DOUBLE, "Single-rotate system calibration MSE.");
            mCalcResult = new DataVariable(Name, "CalcResult", DataType.DOUBLE, "Centre of the fitted Gaussian.");
            // Registers all thirty-one variables in one call; a variable added above must also be
            // listed here.
            ServiceLocator<IDataClientService, DataClientService>.Service.
                RegisterVariables(mGOF, mMSE, mParameterCount, mParameterNames, mParameterValues, mStructurePicture, mMeasureType,
                mRecipeList, mStatus, mSTATUS, mSEIntensity, mSRIntensity, mSWEIntensity, mIsConnected, mFilterWheelOneStatus,
                mOCDEnabled, mLibraryList, mLayers, mLayerMaterialName, mThicknessOriginal, mThickness, mResult, mDarrN, mDarrK,
                mNKRef, mNKWavelength, mLayerAOI, mNKCount, mFliterControlLevel, mSystemCalMSE, mCalcResult);
            base.CreateVariables();

            // The key is fixed rather than built from Name, so every component of this class reads
            // the same ECS.SE.SimMode; with the parameter unset the mode is SIM.
            mSimMode = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.
                GetParameterValue<SimModeEnum>("ECS.SE.SimMode", SimModeEnum.SIM);
        }

        /// <summary>
        /// Fails while the module is not initialized or in error.
        /// </summary>
        protected ICommandResult CheckState()
        {
            // Only these two states fail: BUSY and IDLE, with all their aliases such as Running or
            // Ready, pass, so a busy module is not refused here.
            if (mModuleState == CustomModuleState.NOT_INIT || mModuleState == CustomModuleState.ERROR)
            {
                Log.WriteIfEnabled(LogCategory.Warning, Name, "CheckState Failed, module state:{0}", mModuleState);
                return CommandResults.Failed(ModuleNotReadyErrorCode.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Accepts any state with no transition check; the new state is logged before it is stored.
        /// </summary>
        protected void SetModuleState(CustomModuleState state)
        {
            Log.WriteIfEnabled(LogCategory.General, Name, "SetModuleState:{0}", state);
            mModuleState = state;
        }

        /// <summary>
        /// Each command returns a proxy whose WaitForCompletion gives the result; derived classes
        /// decide how each runs and can start it with CheckState to refuse work while the module is
        /// not ready.
        /// </summary>
        public abstract ICommandProxy ConnectServer();
        public abstract ICommandProxy DisconnectServer();
        public abstract ICommandProxy SetRetryParameter();
        public abstract ICommandProxy Status();
        public abstract ICommandProxy ListRecipes();
        /// <summary>
        /// LoadRecipe on the driver returns nothing, while RunRecipe returns an int status.
        /// </summary>
        public abstract ICommandProxy LoadRecipe(string recipeName);
        public abstract ICommandProxy RunRecipe(string recipeName);
        public abstract ICommandProxy GetAlign(bool bInMeasurement);
        public abstract ICommandProxy GetOptimizeIntensity();
        public abstract ICommandProxy EllipsometerGetWavePixelSize();
        public abstract ICommandProxy SingleRotate_SystemCalibration();
        public abstract ICommandProxy MeasureSRDarkSample();
        public abstract ICommandProxy MeasureSRStandardSample();
        public abstract ICommandProxy MeasureStandardSample(int i30nmor100nm);
        /// <summary>
        /// The driver's GetMeasurementSpectrum takes no save flag.
        /// </summary>
        public abstract ICommandProxy GetMeasurementSpectrum(bool bSaveSpectrumData);
        public abstract ICommandProxy SaveSpectrumFile(double dRotation, double dGOF, string sSpectrumFileName);
        /// <summary>
        /// Takes angle, GOF and spectrum file, while the driver's GetSampleThickness takes none;
        /// how these arguments reach the driver is up to the derived class.
        /// </summary>
        public abstract ICommandProxy GetSampleThickness(double dAzmuthAngle, double dGOF, string sSpectrumFileName);
        public abstract ICommandProxy GetSampleLayersOriginal();
        public abstract ICommandProxy GetSampleLayerThickAndMaterialOriginal(int iLayer);
        public abstract ICommandProxy GetLayerMaterialConstantForSingleWave(int iLayer, double dWaveLength);
        public abstract ICommandProxy GetLayerMaterialWave();
        public abstract ICommandProxy LMGaussianCalc(double[] vXdata, double[] vYdata, int vPoints);
        public abstract ICommandProxy GetProfileParamStatus(int nType);
        public abstract ICommandProxy SetMeasureType(int MeasureType);
        /// <summary>
        /// The driver's GetFliterControlLevel returns the level as an int, matching the INT
        /// variable FliterControlLevel.
        /// </summary>
        public abstract ICommandProxy SetFliterControlLevel(int nFilterIndex, int iNum);
        public abstract ICommandProxy GetFliterControlLevel(int nFilterIndex);
        public abstract ICommandProxy SetMeasureTime(double dMeasureTime);
        public abstract ICommandProxy SetTriggerMode(bool bMultiTimesMode);
        public abstract ICommandProxy EnableOCD();
        public abstract ICommandProxy OCDLibraryList();
        public abstract ICommandProxy LoadOCDLibrary(string libraryName);
        public abstract ICommandProxy StructurePicture(string libraryName);
        public abstract ICommandProxy SimulateOCDSpectrum(double azimuthAngle);
        /// <summary>
        /// The driver's GetOCDValue takes no GOF argument and instead returns MSE, GOF and the OCD
        /// parameter names and values by ref.
        /// </summary>
        public abstract ICommandProxy GetOCDValue(double dAzmuthAngle, double dGOF, string sSpectrumFileName);
        public abstract ICommandProxy BeginGetSimulate(int nSEType, double dAzmuthAngle);
    }
}
