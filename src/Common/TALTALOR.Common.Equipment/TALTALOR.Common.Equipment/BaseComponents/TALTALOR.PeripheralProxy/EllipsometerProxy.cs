/*
 * Runs ellipsometer commands for this proxy: each handler calls one driver method, treats a driver
 * return code of 0 as success, copies any output buffers into the proxy's framework variables, and
 * then raises the mOperateCompleted event through the data client service with those variables
 * attached. Failures are reported in a single way: a DeviceException becomes a failed result
 * carrying its exception code, any other exception becomes a failed result with text "1", and a
 * nonzero driver code becomes a failed result carrying that code. PerformSetTriggerMode is the
 * only handler that checks module state first and moves the module through InProcessing and back
 * to Ready. PerformLMGaussianCalc receives its result as a string instead of a return code.
 * PerformEllipsometerGetAllSpectrum runs only when a configuration switch allows it, and it
 * updates variables without raising the event.
 */
using System;

using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Configuration;
using TALTALOR.Common.Base;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Logging;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        #region Command

        ///<summary>
        ///SetTriggerMode
        ///</summary>
        protected ICommandResult PerformSetTriggerMode(bool bMultiTimesMode)
        {
            // Entry is logged at Info level with the requested mode, unlike the other handlers
            // here, which log entry at Debug level.
            Log.WriteIfEnabled(LogCategory.Info, Name, "PerformSetTriggerMode:{0} --->>>", bMultiTimesMode);

            // Holds the driver's return code. The checks after the try block turn any value other
            // than 0 into a failed result whose text is that number.
            int nReturn = -1;
            try
            {
                // State gate: if CheckState reports failure, its result is returned unchanged. The
                // module state has not been touched yet, so nothing needs to be restored.
                ICommandResult checkResult = CheckState();
                if (checkResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetTriggerMode Failed---<<<");
                    return checkResult;
                }

                // InProcessing is set only after the state check passes. Every path that follows
                // sets Ready again, whether the driver returns a code or either catch runs, so the
                // module is not left InProcessing.
                SetModuleState(CustomModuleState.InProcessing);
                nReturn = Driver.SetTriggerMode(bMultiTimesMode);
                
                // The completion event is raised only for a zero return code and carries no
                // variables. A nonzero code still falls through to set Ready and is turned into a
                // failure below.
                if (nReturn == 0) ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);

                SetModuleState(CustomModuleState.Ready);
            }
            
            catch (DeviceException ex)
            {
                // A DeviceException carries its own code. That code, not the message, becomes the
                // failure text, so callers see the device's error number.
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetTriggerMode Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.Ready);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                // Any other exception is reported with the fixed failure text "1", so it cannot be
                // told apart from other generic failures by the result alone.
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetTriggerMode Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.Ready);
                return CommandResults.Failed((1).ToString());
            }
            // Reached only when no exception was thrown. For example, a driver code of 5 produces
            // Failed("5"), and 0 produces Succeeded.
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformSetTriggerMode ---<<<");
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }



        ///<summary>
        ///Ellipsometer_GetMeasurementSpectrum
        ///</summary>
        protected ICommandResult PerformEllipsometerGetMeasurementSpectrum()
        {
            // Unlike trigger mode, this handler neither checks nor changes module state, so it can
            // run whatever state the module is in.
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerGetMeasurementSpectrum --->>>");

            int nReturn = -1;
            try
            {
                // Each buffer holds 2048 doubles. The driver gets a ref to element 0 and writes
                // consecutive values from there, so these lengths set the limit on what it can
                // return.
                double[] dArrayPsi = new double[2048];
                double[] dArrayDelta = new double[2048];
                double[] dArrayReflectivity = new double[2048];
                // Psi, delta and reflectivity are filled in one call. A zero result means all
                // three buffers are valid together.
                nReturn = Driver.EllipsometerGetMeasurementSpectrumSuper(ref dArrayPsi[0], ref dArrayDelta[0], ref dArrayReflectivity[0]);
                if (nReturn == 0)
                {
                    // The shared variables are replaced only on success. After a nonzero code they
                    // still hold the values from the last successful read.
                    mPdarrPsi.Value = dArrayPsi;
                    mPdarrDelta.Value = dArrayDelta;
                    mPdarrReflectivity.Value = dArrayReflectivity;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PdarrPsi:{0}, PdarrDelta:{1}, PdarrReflectivity:{2}", dArrayPsi, dArrayDelta, dArrayReflectivity));
                    // The event carries all three spectrum variables, so a subscriber receives the
                    // new arrays together with the completion notice.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                     {
                        mPdarrPsi,
                        mPdarrDelta,
                        mPdarrReflectivity
                     });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                // Same mapping as the other handlers: the device code becomes the failure text,
                // and other exceptions become "1".
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerGetMeasurementSpectrum ---<<<");
            // A nonzero driver code reaches this check without an exception and is returned as the
            // failure text. No event was raised in that case.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }


        ///<summary>
        ///Ellipsometer_InstallProbe
        ///</summary>
        protected ICommandResult PerformEllipsometerInstallProbe(bool bInstall)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerInstallProbe --->>>");
            int nReturn = -1;
            try
            {
                // The install flag goes straight to the driver. There is no state check and no
                // completion event, so the caller learns the outcome only from the returned
                // result.
                nReturn = Driver.EllipsometerInstallProbeSuper(bInstall);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerInstallProbe ---<<<");
            // The result depends only on the driver code: 0 succeeds and any other value becomes
            // Failed with that number as text.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }



        ///<summary>
        ///DataAnalysis_GetSampleProfile
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleProfile()
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleProfile --->>>");

            int nReturn = -1;
            try
            {
                // Fixed 100-byte buffer for the profile name. The driver writes bytes from element
                // 0, and unused bytes stay zero.
                byte[] cArrayProfilename = new byte[100];
                nReturn = Driver.DataAnalysisGetSampleProfileSuper(ref cArrayProfilename[0]);
                if (nReturn == 0)
                {
                    // The raw bytes are stored as they are, including trailing zero bytes.
                    // Consumers of the variable must handle the padding themselves.
                    mPcarrProfilename.Value = cArrayProfilename;
                    // Only the log line decodes the bytes, using the system default encoding, and
                    // trims the NUL padding so the name reads cleanly. The stored variable is not
                    // changed.
                    Log.WriteIfEnabled(LogCategory.Info, Name, string.Format("PcarrProfilename:{0}", System.Text.Encoding.Default.GetString(cArrayProfilename).Trim('\0')));
                    // The event carries just the profile-name variable.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                    {
                        mPcarrProfilename
                    });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                // Exceptions from the driver call or from the event trigger are reported here with
                // the same code mapping as the other handlers.
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleProfile ---<<<");
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }


        ///<summary>
        ///DataAnalysis_SetSampleProfile
        ///</summary>
        protected ICommandResult PerformDataAnalysisSetSampleProfile(string pcarrProfilename)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisSetSampleProfile --->>>");
            int nReturn = -1;
            try
            {
                // The profile name string goes to the driver unchanged. No validation happens
                // here, so empty or null handling is up to the driver.
                nReturn = Driver.DataAnalysisSetSampleProfileSuper(pcarrProfilename);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisSetSampleProfile ---<<<");
            // There is no completion event for this setter. Success or failure is visible only
            // through the returned result.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }




        ///<summary>
        ///DataAnalysis_GetSampleLayers
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleLayers()
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayers --->>>");

            int nReturn = -1;
            try
            {
                // Starts at 0 and is overwritten by the driver through the ref argument. It is
                // published only when the return code is 0.
                int nProfilelayers = 0;
                nReturn = Driver.DataAnalysisGetSampleLayersSuper(ref nProfilelayers);
                if (nReturn == 0)
                {
                    // The layer count is stored as an integer variable. Callers can use it to
                    // choose valid layer indexes for the thickness and material queries.
                    mPiProfilelayers.Value = nProfilelayers;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PiProfilelayers:{0}", nProfilelayers));
                    // The event carries the layer-count variable alone.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                    {
                        mPiProfilelayers
                    });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            // Exit is logged before the return code is checked, so this line appears for both
            // success and nonzero codes.
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayers ---<<<");
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }



        ///<summary>
        ///DataAnalysis_GetSampleLayerThickness
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleLayerThickness(int iLayer)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayerThickness --->>>");

            int nReturn = -1;
            try
            {
                double dThickness = 0.0;
                // The layer index is passed through without a range check here. An out-of-range
                // index is left to the driver, which reports it through its return code or an
                // exception.
                nReturn = Driver.DataAnalysisGetSampleLayerThicknessSuper(iLayer, ref dThickness);
                if (nReturn == 0)
                {
                    // The thickness is published only on a zero code. Otherwise the variable keeps
                    // its earlier value.
                    mPdThickness.Value = dThickness;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PdThickness:{0}", dThickness));
                    // The event carries only the thickness variable.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                    {
                        mPdThickness
                    });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayerThickness ---<<<");
            // A nonzero code from the thickness query becomes the failure text.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }


        ///<summary>
        ///LM_GaussianCalc
        ///</summary>
        protected ICommandResult PerformLMGaussianCalc(double[] vXdata, double[] vYdata,int vPoints)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformLMGaussianCalc --->>>");
            try
            {
                string sCalcData = "0";
                // This driver call returns its result as text rather than a status code, so
                // success is decided only by whether an exception occurs.
                sCalcData = Driver.LMGaussianCalc(vXdata, vYdata, vPoints);
                // double.Parse uses the current culture. A null or non-numeric string throws, the
                // general catch below handles it, and the command fails with "1" without raising
                // the event.
                mCalcResult.Value = double.Parse(sCalcData);
                Log.WriteIfEnabled(LogCategory.Debug, Name, "LMCalcData:" + sCalcData);
                // The event carries the parsed value in mCalcResult.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Cimetrix.CimControlFramework.Data.Variable[] { mCalcResult });
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformLMGaussianCalc ---<<<");

            // Reaching this point means the driver call, the parse and the event all completed, so
            // the result is always Succeeded.
            return CommandResults.Succeeded;
        }


        /// <summary>
        /// DataAnalysis_GetSimulateSpectrum
        /// </summary>
        protected ICommandResult PerformDataAnalysisGetSimulateSpectrum()
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSimulateSpectrum --->>>");
            int nReturn = -1;
            try
            {
                double dMSESpectrum = 0.0;
                // Each spectrum buffer holds 2048 doubles, and the driver fills them from element
                // 0. The MSE and wavelength values are single doubles returned by ref.
                double[] dArrayPsiSpectrum = new double[2048];
                double[] dArrayDeltaSpectrum = new double[2048];
                double[] dArrayMeasSpectrum = new double[2048];
                double dWavelengths = 0.0;

                // All five outputs come back in one driver call. A zero code is what marks them as
                // usable.
                nReturn = Driver.DataAnalysisGetSimulateSpectrumSuper( ref dArrayPsiSpectrum[0], ref dArrayDeltaSpectrum[0], ref dArrayMeasSpectrum[0], ref dMSESpectrum, ref dWavelengths);
                if (nReturn == 0)
                {
                    // Only psi, delta and the MSE value are copied into variables and sent with
                    // the event.
                    mPdarrPsiSpectrum.Value = dArrayPsiSpectrum;
                    mPdarrDeltaSpectrum.Value = dArrayDeltaSpectrum;
                    mPdMSESpectrum.Value = dMSESpectrum;
                    Log.WriteIfEnabled(LogCategory.Info, Name, string.Format("PdarrPsiSpectrum:{0}, PdarrDeltaSpectrum:{1}, PdMSESpectrum:{2}", dArrayPsiSpectrum, dArrayDeltaSpectrum, dMSESpectrum));
                    // The event carries the two simulated spectra and the MSE, in that order.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                     {
                        mPdarrPsiSpectrum,
                        mPdarrDeltaSpectrum,
                        mPdMSESpectrum
                     });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSimulateSpectrum ---<<<");
            // A nonzero driver code becomes the failure text, and the variables keep their
            // previous contents.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }


        /// <summary>
        /// Ellipsometer_GetAllSpectrum
        /// </summary>
        protected ICommandResult PerformEllipsometerGetAllSpectrum()
        {
            // The switch is read from configuration on every call and defaults to false when the
            // parameter is absent. When it is false, the handler returns Succeeded at once without
            // calling the driver or writing any log.
            mIsDisplaySpectrum = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<bool>("ECS.SE.IsDisplaySpectrum", false);
            if (!mIsDisplaySpectrum)
            {
                return CommandResults.Succeeded;
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerGetAllSpectrum --->>>");
            int nReturn = -1;
            try
            {
                // The driver sets the X point count through this ref. It is published so consumers
                // know how many entries of the X array are meaningful.
                int nXSize = 0;
                byte[] cArrayXName = new byte[64];
                // The float arrays are passed by ref as whole arrays, while the byte buffers are
                // passed through a ref to their first element. The driver may therefore write into
                // or replace the float arrays, and it writes only into the byte arrays.
                float[] FxValues = new float[2050];
                byte[] cArrayYNames = new byte[256];
                byte[] cArrayYLineTypes = new byte[256];
                byte[] cArrayYValueAxis = new byte[256];
                byte[] cArrayYValueSize = new byte[256];
                float[] FyValues = new float[8200];
                // A single driver call returns the X axis, the Y series names, line types, axes,
                // sizes and values. A zero code means all of them were filled together.
                nReturn = Driver.EllipsometerGetAllSpectrum(ref nXSize, ref cArrayXName[0], ref FxValues, ref cArrayYNames[0], ref cArrayYLineTypes[0], ref cArrayYValueAxis[0], ref cArrayYValueSize[0], ref FyValues);
                if (nReturn == 0)
                {
                    // All eight variables are updated from the same call, so they stay consistent
                    // with one another. No completion event is raised, so consumers must read
                    // these variables directly.
                    mNxSize.Value = nXSize;
                    mXName.Value = cArrayXName;
                    mFxValues.Value = FxValues;
                    mYNames.Value = cArrayYNames;
                    mYLineTypes.Value = cArrayYLineTypes;
                    mYValueAxis.Value = cArrayYValueAxis;
                    mYValueSize.Value = cArrayYValueSize;
                    mFyValues.Value = FyValues;
                    Log.WriteIfEnabled(LogCategory.Info, Name, "EllipsometerGetAllSpectrum Success");
                }
            }
            catch (DeviceException ex)
            {
                // Unlike most handlers here, the error log names this command. The code mapping is
                // still the same: device code, or "1" for other exceptions.
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAllSpectrum Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAllSpectrum Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformEllipsometerGetAllSpectrum ---<<<");
            // A nonzero code leaves all spectrum variables untouched and is returned as the
            // failure text.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }

        ///<summary>
        ///DataAnalysis_GetSampleLayerMaterial
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleLayerMaterial(int iLayer)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayerMaterial --->>>");

            int nReturn = -1;
            try
            {
                // Fixed 100-byte buffer for the material name of the layer at iLayer. The driver
                // writes bytes from element 0, and the remainder stays zero.
                byte[] cArrayLayerMaterialName = new byte[100];
                nReturn = Driver.DataAnalysisGetSampleLayerMaterialSuper(iLayer, ref cArrayLayerMaterialName[0]);
                if (nReturn == 0)
                {
                    // The raw bytes, including zero padding, are stored in the material-name
                    // variable.
                    mPstrLayerMaterialName.Value = cArrayLayerMaterialName;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PstrLayerMaterialName:{0}", cArrayLayerMaterialName));
                    // The event carries the layer material variable only.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                     {
                        mPstrLayerMaterialName
                     });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleLayerMaterial ---<<<");
            // A nonzero code from the material query becomes the failure text, and the variable
            // keeps its prior value.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }



        ///<summary>
        ///DataAnalysis_GetSampleSubstrateMaterial
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleSubstrateMaterial()
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleSubstrateMaterial --->>>");

            int nReturn = -1;
            try
            {
                // Same 100-byte buffer layout as the layer material query, but no layer index is
                // needed because there is only one substrate.
                byte[] cArraySubstrateMaterialName = new byte[100];
                nReturn = Driver.DataAnalysisGetSampleSubstrateMaterialSuper(ref cArraySubstrateMaterialName[0]);
                if (nReturn == 0)
                {
                    // The bytes are stored as they are, and the event below publishes them.
                    mPstrSubstrateMaterialName.Value = cArraySubstrateMaterialName;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PstrSubstrateMaterialName:{0}", cArraySubstrateMaterialName));
                    // The event carries only the substrate material variable.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                     {
                        mPstrSubstrateMaterialName
                     });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleSubstrateMaterial ---<<<");
            // The substrate query's return code decides the result in the same way: 0 succeeds,
            // and any other value is returned as text.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }



        ///<summary>
        ///DataAnalysis_GetSampleAmbientMaterial
        ///</summary>
        protected ICommandResult PerformDataAnalysisGetSampleAmbientMaterial()
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleAmbientMaterial --->>>");
            int nReturn = -1;
            try
            {
                // Same 100-byte layout for the ambient medium's material name, filled by the
                // driver from element 0.
                byte[] cArrayAmbientMaterialName = new byte[100];

                nReturn = Driver.DataAnalysisGetSampleAmbientMaterialSuper(ref cArrayAmbientMaterialName[0]);
                if (nReturn == 0)
                {
                    // The ambient name variable changes only when the driver reports 0.
                    mPstrAmbientMaterialName.Value = cArrayAmbientMaterialName;
                    Log.WriteIfEnabled(LogCategory.Debug, Name, string.Format("PstrAmbientMaterialName:{0}", cArrayAmbientMaterialName));
                    // The event carries the ambient material variable alone.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                    new Cimetrix.CimControlFramework.Data.Variable[]
                     {
                        mPstrAmbientMaterialName
                     });
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.Debug, Name, "PerformDataAnalysisGetSampleAmbientMaterial ---<<<");
            // A nonzero ambient query code becomes the failure text, and no event is raised in
            // that case.
            if (nReturn != 0)
            {
                return CommandResults.Failed(nReturn.ToString());
            }
            return CommandResults.Succeeded;
        }

        #endregion
    }
}
