/*
 * Wraps an ellipsometer driver as command handlers. It covers OCD fitting and simulation, library
 * loading, structure-picture lookup, raw spectrum reads, SR dark/standard calibration,
 * measure-type selection and band-pass filter setup. Most handlers follow one pattern. They call
 * the driver inside a try block, copy any results into the proxy's data items, raise the shared
 * mOperateCompleted event carrying those items, and map driver codes or exceptions to an
 * ICommandResult. The state-checked handlers call CheckState first, switch the module to Busy
 * around the driver call and return it to Standby on every path after that check, including
 * failures.
 */
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using Cimetrix.Value;
using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        /// <summary>
        /// Filter level that means "disabled". Both configuration lookups fall back to it, and a
        /// level equal to it skips the driver call for that spectrum.
        /// </summary>
        private const int BandPassFilterOff = 9;
        /// <summary>
        /// Spectrum type code handed to PerformSetFliterControlLevel when setting the SE filter.
        /// </summary>
        private const int SeSpectrumType = 2;
        /// <summary>
        /// Spectrum type code handed to PerformSetFliterControlLevel when setting the SR filter.
        /// </summary>
        private const int SrSpectrumType = 3;

        /// <summary>
        /// dGOF is only forwarded to SaveSpectrumFile. The fitness stored in mGOF comes back from
        /// the driver through dGoldenFitness.
        /// </summary>
        protected ICommandResult PerformGetOCDValue(double dAzimuthAngle, double dGOF, string sSpectrumFileName)
        {
            double dGoldenFitness = 0;
            double dMeanSquareError = 0;

            // The lists are passed by ref, so the driver may fill these instances or replace them.
            // Either way, the code below reads whatever the variables hold afterwards.
            List<string> parameterNameList = new List<string>();
            List<double> parameterValueList = new List<double>();

            Log.WriteIfEnabled(LogCategory.ECS, this.Name, "PerformGetOCDValue --->>>");
            try
            {
                ICommandResult result = this.CheckState();
                // A failed state check returns before the module is marked Busy, so the state is
                // left untouched.
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformGetOCDValue Failed---<<<");
                    return result;
                }
                this.SetModuleState(CustomModuleState.Busy);
                Driver.GetOCDValue(dAzimuthAngle, sSpectrumFileName, ref dMeanSquareError, ref dGoldenFitness, ref parameterNameList, ref parameterValueList);
                this.mGOF.Value = dGoldenFitness;
                this.mMSE.Value = dMeanSquareError;
                // The spectrum is saved before any result is published. If saving throws, the
                // catch blocks return a failure and no completion event is raised, even though
                // mGOF and mMSE were already updated.
                if (mSaveSpectrumData)
                {
                    Driver.SaveSpectrumFile(dAzimuthAngle, dGOF, sSpectrumFileName);
                }
                this.mParameterCount.Value = parameterNameList.Count();
                Log.WriteIfEnabled(LogCategory.General, this.Name, $"Parameter count: {this.mParameterCount.Value}");

                // Each name and value is wrapped as a CxValue inside an LValue so the list can
                // travel as a single data item in the event. An empty list from the driver yields
                // an empty LValue and a count of 0.
                mParameterNames.Value = new LValue(from x in parameterNameList
                                                   select CxValue.Create(x));
                Log.WriteIfEnabled(LogCategory.General, base.Name, $"Parameter names: {string.Join(",", parameterNameList)}");

                mParameterValues.Value = new LValue(from x in parameterValueList
                                                    select CxValue.Create(x));
                Log.WriteIfEnabled(LogCategory.General, base.Name, $"Parameter values: {string.Join(",", parameterValueList)}");

                // One event carries the count, names, values, MSE and GOF together, so a
                // subscriber sees a consistent set from one call.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mParameterCount, mParameterNames, mParameterValues, mMSE, mGOF);

                this.SetModuleState(CustomModuleState.Standby);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformGetOCDValue Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformGetOCDValue Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.ECS, this.Name, "PerformGetOCDValue ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Runs the driver's spectrum simulation and publishes the returned MSE and GOF. Unlike the
        /// state-checked handlers, it neither calls CheckState nor changes the module state.
        /// </summary>
        private ICommandResult PerformSimulateOCDSpectrum(double azimuthAngle)
        {
            ICommandResult commandResult = CommandResults.Succeeded;

            try
            {
                double rGOF = 0;
                double rMSE = 0;

                Driver.OCDSimulateSpectrum(azimuthAngle, ref rMSE, ref rGOF);
                mGOF.Value = rGOF;
                mMSE.Value = rMSE;

                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mMSE, mGOF);
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Simulate spectrum failed: " + ex.Message);
                return CommandResults.Failed((1).ToString());
            }

            return commandResult;
        }

        /// <summary>
        /// The driver returns 0 for success. Any other value becomes the failure code text, for
        /// example 5 gives Failed("5"). An exception gives "1".
        /// </summary>
        private ICommandResult PerformLoadLibrary(string libraryName)
        {
            ICommandResult commandResult = null;

            try
            {
                int result = Driver.LoadOCLibrary(libraryName);
                commandResult = result == 0 ? CommandResults.Succeeded : CommandResults.Failed(result.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Failed loading library" + ex.Message);
                return CommandResults.Failed((1).ToString());
            }

            return commandResult;
        }

        /// <summary>
        /// Looks for an image file whose base name matches the library. For "C:\libs\Grating.lib",
        /// GetFileNameWithoutExtension yields "Grating", and the search pattern becomes
        /// "Grating.*", so any extension matches.
        /// </summary>
        private ICommandResult PerformStructurePicture(string libraryName)
        {
            ICommandResult commandResult = null;

            try
            {
                // get structure picture file path
                Log.WriteIfEnabled(LogCategory.General, Name, "Getting proxy structure picture: " + libraryName);
                // Relative path, resolved against the process's current working directory. If the
                // directory is missing, GetFiles throws and the method returns Failed("1").
                string libraryPath = @".\SE\OCD\Image";
                var libraryimageName = Path.GetFileNameWithoutExtension(libraryName);
                DirectoryInfo info = new DirectoryInfo(libraryPath);
                // Only the top directory is searched, and the first entry returned is taken when
                // several extensions match.
                FileInfo file = info.GetFiles(libraryimageName + ".*", SearchOption.TopDirectoryOnly)
                    .FirstOrDefault();
                // With no match, mStructurePicture keeps its previous value and no event is
                // raised, yet the command still reports success.
                if (file != null && file.FullName != null)
                {
                    mStructurePicture.Value = file?.FullName;
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mStructurePicture);
                }

                Log.WriteIfEnabled(LogCategory.General, Name, $"Structure picture finished. value: {this.mStructurePicture.Value} ");

                commandResult = CommandResults.Succeeded;
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Proxy structure picture failed: " + ex.Message);
                return CommandResults.Failed((1).ToString());
            }

            return commandResult;
        }

        /// <summary>
        /// Only the driver's error code decides the outcome: 0 maps to success, anything else to a
        /// failure carrying that code.
        /// </summary>
        private ICommandResult PerformEllipsometerGetMeasurementSpectrumSuper()
        {
            ICommandResult commandResult = null;

            try
            {
                double spectrum_wavelength = 0;
                double spectrum_T = spectrum_wavelength;
                double spectrum_R = spectrum_wavelength;

                int errorCode = Driver.EllipsometerGetMeasurementSpectrumSuper(ref spectrum_R, ref spectrum_T, ref spectrum_wavelength);

                commandResult = errorCode == 0 ? CommandResults.Succeeded : CommandResults.Failed(errorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Get measurement super failed " + ex.Message);
                return CommandResults.Failed((1).ToString());
            }

            return commandResult;
        }

        protected ICommandResult PerformMeasureSRDarkSample()
        {

            Log.WriteIfEnabled(LogCategory.General, this.Name, "PerformMeasureSRDarkSample --->>>");
            // Starts at -1 so that the code is non-zero unless the driver call actually ran and
            // returned 0. The exception paths return before this value is read.
            int errorCode = -1;
            try
            {
                ICommandResult result = this.CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRDarkSample Failed---<<<");
                    return result;
                }
                this.SetModuleState(CustomModuleState.Busy);

                errorCode = this.Driver.FilmThicknessDarkSampleCalibrationSuper();

                // The completion event is raised with no data items, whatever code the calibration
                // returned. Success or failure is reported only through the command result below.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(this.mOperateCompleted, null);
                this.SetModuleState(CustomModuleState.Standby);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRDarkSample Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRDarkSample Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.ECS, this.Name, "PerformMeasureSRDarkSample ---<<<");

            // A non-zero driver code is reported after the module is already back in Standby, so
            // the caller sees the failure with the module idle.
            if (errorCode != 0)
            {
                return CommandResults.Failed(errorCode.ToString());
            }
            else
            {
                return CommandResults.Succeeded;
            }
        }


        protected ICommandResult PerformMeasureSRStandardSample()
        {

            Log.WriteIfEnabled(LogCategory.General, this.Name, "PerformMeasureSRStandardSample --->>>");
            // Same -1 starting value and flow as the dark-sample calibration. Only the driver
            // method differs.
            int errorCode = -1;
            try
            {
                ICommandResult result = this.CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRStandardSample Failed---<<<");
                    return result;
                }
                this.SetModuleState(CustomModuleState.Busy);

                errorCode = this.Driver.FilmThicknessStandardSampleCalibrationSuper();

                // Raised without data items, independent of the calibration's return code.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(this.mOperateCompleted, null);
                this.SetModuleState(CustomModuleState.Standby);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRStandardSample Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformMeasureSRStandardSample Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.ECS, this.Name, "PerformMeasureSRStandardSample ---<<<");

            // Driver code 0 is the only success. Any other value is passed through as the failure
            // code.
            if (errorCode != 0)
            {
                return CommandResults.Failed(errorCode.ToString());
            }
            else
            {
                return CommandResults.Succeeded;
            }
        }


        /// <summary>
        /// The requested type is stored in mMeasureType and published only when the driver accepts
        /// it with 0. On a non-zero code, mMeasureType keeps its old value and no event is raised.
        /// </summary>
        protected ICommandResult PerformSetMeasureType(int Measuretype)
        {

            Log.WriteIfEnabled(LogCategory.General, this.Name, "PerformSetMeasureType --->>>");
            int errorCode = -1;
            try
            {
                ICommandResult result = this.CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformSetMeasureType Failed---<<<");
                    return result;
                }
                this.SetModuleState(CustomModuleState.Busy);

                errorCode = Driver.EllipsometerSetMeasureType(Measuretype);
                if (errorCode == 0)
                {
                    mMeasureType.Value = Measuretype;
                    Log.WriteIfEnabled(LogCategory.General, Name, $"Set MeasureType(0SE1SR):{Measuretype}");

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mMeasureType);
                }
                this.SetModuleState(CustomModuleState.Standby);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformSetMeasureType Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, this.Name, "PerformSetMeasureType Failed.{0}---<<<", ex.Message);
                this.SetModuleState(CustomModuleState.Standby);
                return CommandResults.Failed((1).ToString());
            }
            Log.WriteIfEnabled(LogCategory.ECS, this.Name, "PerformSetMeasureType ---<<<");
            if (errorCode != 0)
            {
                return CommandResults.Failed(errorCode.ToString());
            }
            else
            {
                return CommandResults.Succeeded;
            }
        }

        /// <summary>
        /// Reads an SE and an SR filter level from configuration and applies each one that differs
        /// from BandPassFilterOff. SE is applied before SR. SR is still attempted when SE fails.
        /// </summary>
        public ICommandResult SetPreProcessBandPassFilter()
        {
            int setSRKnobLevel = BandPassFilterOff;
            int setSEKnobLevel = BandPassFilterOff;

            // A missing parameter falls back to BandPassFilterOff, so that spectrum's filter call
            // is skipped.
            setSRKnobLevel = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service
                .GetParameterValue("ECS.SE.SRPostProcessBandPassFilterNum", BandPassFilterOff);

            setSEKnobLevel = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service
                .GetParameterValue("ECS.SE.SEPostProcessBandPassFilterNum", BandPassFilterOff);

            ICommandResult returnResult = CommandResults.Succeeded;
            //                     Pre-Process Filter for SR and SE

            if (setSEKnobLevel != BandPassFilterOff)
            {
                Log.WriteIfEnabled(LogCategory.General, Name, $"Begin Set SE Pre-Process Bandpass Filter:{setSEKnobLevel}");
                returnResult = PerformSetFliterControlLevel(SeSpectrumType, setSEKnobLevel);
            }

            // returnResult is still the initial success when SE is disabled, so this branch only
            // fails after a real SE call failed.
            if (returnResult.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Set SE Pre-Process Bandpass Filter Failed: value{0}", setSEKnobLevel);
            }
            else
            {
                if (setSEKnobLevel != BandPassFilterOff)
                {
                    Log.WriteIfEnabled(LogCategory.Warning, Name, "Set SE Pre-Process Bandpass Filter Finished:{0}", setSEKnobLevel);
                }
                else
                {
                    Log.WriteIfEnabled(LogCategory.General, Name, "Set SE Pre-Process Bandpass Filter Disabled: {0}", setSEKnobLevel);
                }
            }

            // The SE outcome is kept here because returnResult is overwritten by the SR call when
            // SR is enabled.
            ICommandResult seResult = returnResult;
            if (setSRKnobLevel != BandPassFilterOff)
            {
                Log.WriteIfEnabled(LogCategory.General, Name, $"Begin Set SR Pre-Process Bandpass Filter:{setSRKnobLevel}");
                returnResult = PerformSetFliterControlLevel(SrSpectrumType, setSRKnobLevel);
            }

            // When SR is disabled, returnResult still holds the SE outcome, so this check mirrors
            // the SE result rather than an SR call.
            if (returnResult.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Set SR Pre-Process Bandpass Filter Failed: value{0}", setSRKnobLevel);
            }
            else
            {
                if (setSRKnobLevel != BandPassFilterOff)
                {
                    Log.WriteIfEnabled(LogCategory.Warning, Name, "Set SR Pre-Process Bandpass Filter Finished:{0}", setSRKnobLevel);
                }
                else
                {
                    Log.WriteIfEnabled(LogCategory.General, Name, "Set SR Pre-Process Bandpass Filter Disabled: {0}", setSRKnobLevel);
                }
            }

            // An SE failure takes priority over the SR outcome. For example, SE level 4 failing
            // with SR level 5 succeeding returns the SE failure. With SE at 9 (off) and SR level 5
            // failing, seResult is a success, so the SR failure is returned.
            return seResult.Failed ? seResult : returnResult;
        }


    }
}
