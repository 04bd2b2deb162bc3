/*
 * Defines the calls an ellipsometer driver must provide: connecting and status, recipes,
 * alignment, calibration, spectra, layer analysis, filters and OCD libraries. Most calls return an
 * int code and hand results back through ref parameters; a few return text, lists or nothing.
 */
using System.Collections.Generic;

namespace TALTALOR.Common.Equipment
{
    /// <summary>
    /// The driver of an ellipsometer (SE, SR and SWE heads). A ref to an array's first element
    /// receives the whole result from that element on.
    /// </summary>
    public interface EllipsometerDriverInterface
    {
        /// <summary>
        /// Set-only, so callers can change the default measure time but cannot read it back.
        /// </summary>
        double DefaultMeasureTime { set; }

        void ConnectServer();
        void DisconnectServer();
        /// <summary>
        /// Reports one of SEState's two values, Connected or Ready.
        /// </summary>
        SEState Status();
        int EllipsometerInitializeSuper();
        int EllipsometerTerminateSuper();
        int EllipsometerInstallProbeSuper(bool bInstall);

        /// <summary>
        /// Recipe lists, alignment and a few calls below return their result directly instead of
        /// through ref arguments and an int code.
        /// </summary>
        IList<string> ListRecipes();
        void LoadRecipe(string recipeName);
        int RunRecipe(string recipeName);

        string GetAlign(bool bInMeasurement);
        void GetOptimizeIntensity();
        int EllipsometerGetWavePixelSizeSuper(ref int nWavePixelSize);
        int EllipsometerGetWavelengthSuper(ref float fWavelength);
        int EllipsometerGetRealTimeSpectrumSuper(ref float fIntensity);
        int EllipsometerGetAverageIntensitySuper(ref double dAvgIntensity);

        int EllipsometerCalibrationIncidentAngleSuper(ref double dMSEIncidentAngle);
        int EllipsometerSystemCalibrationSuper(ref double dMSE);
        string SingleRotate_SystemCalibration();
        int FilmThicknessDarkSampleCalibrationSuper();
        int FilmThicknessStandardSampleCalibrationSuper();
        int MeasureStandardSample(int i30nmor100nm);

        int GetMeasurementSpectrum();
        int EllipsometerGetMeasurementSpectrumSuper(ref double dPsi, ref double dDelta, ref double dReflectivity);
        /// <summary>
        /// The float[] arguments pass the array reference, which the driver may replace, while each
        /// ref byte points at the first element of a byte buffer under the rule above.
        /// </summary>
        int EllipsometerGetAllSpectrum(ref int nXSize, ref byte cXName, ref float[] fxValues, ref byte cYNames, ref byte cYLineTypes, ref byte cYValueAxis, ref byte cYValueSize, ref float[] fyValues);
        int SaveSpectrumFile(double dRotation, double dGOF, string sSpectrumFileName);

        string GetSampleThickness();
        int GetSampleLayersOriginal(ref int iLayers);
        string GetSampleLayerThickAndMaterialOriginal(int iLayer, ref double dThickness);
        int GetLayerMaterialConstantForSingleWave(int iLayer, double dWaveLength, ref double dNConstant, ref double dKConstant);
        int DataAnalysis_GetProfileReportparamSuper(ref byte cReportParam);

        int DataAnalysisGetSampleProfileSuper(ref byte cProfilename);
        int DataAnalysisSetSampleProfileSuper(string pcarrProfilename);
        int DataAnalysisGetSampleLayersSuper(ref int nProfilelayers);
        int DataAnalysisGetSampleLayerThicknessSuper(int iLayer, ref double dThickness);
        int DataAnalysisGetSampleLayerMaterialSuper(int iLayer, ref byte cLayerMaterialName);
        int DataAnalysisGetSampleSubstrateMaterialSuper(ref byte cSubstrateMaterialName);
        int DataAnalysisGetSampleAmbientMaterialSuper(ref byte cAmbientMaterialName);
        int DataAnalysisGetLayerMaterialConstantSuper(int iLayer, ref double dNConstant, ref double dKConstant, ref double dSubIndex);
        int DataAnalysisGetSimulateSpectrumSuper(ref double dPsiSpectrum, ref double dDeltaSpectrum, ref double dMeasSpectrum, ref double dMSESpectrum, ref double dWavelengths);
        int DataAnalysisGetProfileParamStatusSuper(int nType, ref bool bEnabled, ref double dInfo);
        /// <summary>
        /// Takes the point count apart from the two arrays and returns its result as text.
        /// </summary>
        string LMGaussianCalc(double[] vXdata, double[] vYdata, int vPoints);

        int EllipsometerSetMeasureType(int nMeasureType);
        int SetFliterControlLevel(int nFilterIndex, int iNum);
        int GetFliterControlLevel(int nFilterIndex);
        int SetMeasureTime(double dMeasureTime);
        int SetTriggerMode(bool bMultiTimesMode);

        int LoadOCLibrary(string libraryName);
        /// <summary>
        /// These two return no status code, so a failure can only reach the caller as an exception.
        /// </summary>
        void OCDSimulateSpectrum(double azimuthAngle, ref double dMSE, ref double dGOF);
        /// <summary>
        /// The lists are passed by ref, so the driver may replace them rather than fill the
        /// caller's.
        /// </summary>
        void GetOCDValue(double dAzimuthAngle, string sSpectrumFileName, ref double dMSE, ref double dGOF, ref List<string> parameterNames, ref List<double> parameterValues);
        int BeginGetSimulate(int nSEType, double dAzmuthAngle);
    }
}
