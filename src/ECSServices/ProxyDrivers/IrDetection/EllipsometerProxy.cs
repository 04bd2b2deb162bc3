/*
 * Exposes ellipsometer operations of an SE module as commands and carries out the matching device
 * work through Driver. Each public method wraps a Perform call in a parameterless delegate and
 * passes it, with a text label, to EnqueueCommand, so the device work runs only when that delegate
 * is invoked. The Perform methods here map outcomes the same way: a DeviceException yields its
 * mExceptionCode, any other exception yields code 1, and where a driver code is checked, 0 means
 * success and any other value becomes a failed result carrying that value. Successful reads are
 * copied into data variables and published through the mOperateCompleted event. The
 * measurement-style commands check state first and move the module to Running and back to Idle
 * around the driver call.
 */
using System;

using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;

using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Logging;

namespace TALTALOR.PeripheralProxy
{
    /// <summary>
    /// Implementation of ellipsometer proxy.
    /// </summary>
    public partial class EllipsometerProxy : TALTALOR.Common.Equipment.BaseSE
    {
        #region public

        /// <summary>
        /// the EllipsometerTerminate command
        /// </summary>
        /// <returns></returns>
        public ICommandProxy EllipsometerTerminate()
        {
            // The label passed with this command is "PerformEllipsometerTerminate", not the public
            // method's name, so that text is what accompanies this command in the queue.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformEllipsometerTerminate();
            }, "PerformEllipsometerTerminate");
        }

        /// <summary>
        /// the ListRecipes command
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy ListRecipes()
        {
            // Returns at once with the proxy from EnqueueCommand; PerformListRecipes is not called
            // here, only when the queued delegate is invoked.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformListRecipes();
            }, "ListRecipes");
        }

        /// <summary>
        /// the LoadRecipe command
        /// </summary>
        /// <param name="recipeName"></param>
        /// <returns></returns>
        public override ICommandProxy LoadRecipe(string recipeName)
        {
            // recipeName is captured by the anonymous delegate and never reassigned, so
            // PerformLoadRecipe receives exactly the name passed in, whenever the delegate runs.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformLoadRecipe(recipeName);
            }, "LoadRecipe");
        }

        /// <summary>
        /// the Status command
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy Status()
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformStatus();
            }, "Status");
        }

        /// <summary>
        /// RunRecipe command
        /// </summary>
        /// <param name="recipeName"></param>
        /// <returns></returns>
        public override ICommandProxy RunRecipe(string recipeName)
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                // As with LoadRecipe, the captured recipeName is handed through unchanged when the
                // delegate runs.
                return this.PerformRunRecipe(recipeName);
            }, "RunRecipe");
        }

        /// <summary>
        /// the GetAlign command
        /// </summary>
        /// <param name="bInMeasurement"></param>
        /// <returns></returns>
        public override ICommandProxy GetAlign(bool bInMeasurement)
        {
            // bInMeasurement is captured by the delegate and forwarded unchanged to
            // PerformGetAlign.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformGetAlign(bInMeasurement);
            }, "GetAlign");
        }

        /// <summary>
        /// ConnectServer
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy ConnectServer()
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformConnectServer();
            }, "ConnectServer");
        }

        /// <summary>
        /// DisconnectServer
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy DisconnectServer()
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformDisconnectServer();
            }, "DisconnectServer");
        }

        /// <summary>
        /// SetRetryParameter
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy SetRetryParameter()
        {
            // The label here is "RetryParameter", shorter than the method name, so that text
            // identifies this command in the queue.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformSetRetryParameter();
            }, "RetryParameter");
        }

        /// <summary>
        /// GetProfileParamStatus
        /// </summary>
        /// <param name="nType"></param>
        /// <returns></returns>
        public override ICommandProxy GetProfileParamStatus(int nType)
        {
            // nType is captured and passed unchanged; this wrapper does no range checking of its
            // own.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformGetProfileParamStatus(nType);
            }, "GetProfileParamStatus");
        }


        #region OCD

        /// <summary>
        /// EnableOCD
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy EnableOCD()
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformEnableOCD();
            }, "EnableOCD");
        }

        /// <summary>
        /// SimulateOCDSpectrum
        /// </summary>
        /// <param name="azimuthAngle"></param>
        /// <returns></returns>
        public override ICommandProxy SimulateOCDSpectrum(double azimuthAngle)
        {
            // azimuthAngle is captured and forwarded as is; no unit conversion or range check
            // happens in this wrapper.
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformSimulateOCDSpectrum(azimuthAngle);
            }, "SimulateOCDSpectrum");
        }

        /// <summary>
        /// StructurePicture
        /// </summary>
        /// <param name="libraryName"></param>
        /// <returns></returns>
        public override ICommandProxy StructurePicture(string libraryName)
        {
            return this.EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return this.PerformStructurePicture(libraryName);
            }, "StructurePicture");
        }

        /// <summary>
        /// LoadOCDLibrary
        /// </summary>
        /// <param name="libraryName"></param>
        /// <returns></returns>
        public override ICommandProxy LoadOCDLibrary(string libraryName)
        {
            // The public name carries the OCD prefix while the work is done by PerformLoadLibrary;
            // the label keeps the public name "LoadOCDLibrary".
            return EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return PerformLoadLibrary(libraryName);
            }, "LoadOCDLibrary");
        }

        /// <summary>
        /// OCDLibraryList
        /// </summary>
        /// <returns></returns>
        public override ICommandProxy OCDLibraryList()
        {
            // Work is done by PerformLibraryList, while the label keeps the public name
            // "OCDLibraryList".
            return EnqueueCommand((SimpleCommandDelegate)delegate
            {
                return PerformLibraryList();
            }, "OCDLibraryList");
        }

        #endregion

        #endregion

        #region protected

        #region Command

        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerInitialize()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerInitialize --->>>");
            // nResult receives the driver's return code; 0 is success and is what gates the
            // band-pass filter and the recipe listing further down.
            int nResult = -1;

            ICommandResult cmdResult = CommandResults.Succeeded;

            try
            {
                IConfigurationClientService config = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service;
                // The measure time comes from configuration key ECS.Alignment.DefaultMeasureTime,
                // falling back to 0.5 when no value is supplied.
                double dDefaultMeasureTime = config.GetParameterValue<double>("ECS.Alignment.DefaultMeasureTime", 0.5);

                // Assigned before EllipsometerInitializeSuper is called, so the value is already
                // on the driver when initialization runs.
                Driver.DefaultMeasureTime = dDefaultMeasureTime;

                nResult = Driver.EllipsometerInitializeSuper();
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerInitialize Failed.{0}---<<<", ex.Message);
                // A DeviceException reports its own code, for example mExceptionCode 12 becomes
                // Failed("12"); the module state is not touched on this path.
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerInitialize Failed.{0}---<<<", ex.Message);
                // Any other exception maps to the fixed code 1, and the module state is again left
                // as it was.
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            // Reached only when initialization threw nothing, and Idle is set whatever nResult is,
            // so a nonzero code still leaves the module Idle before the failed result is returned
            // below.
            SetModuleState(CustomModuleState.Idle);

            try
            {
                // The band-pass filter is applied only after a successful initialization; if it
                // throws, this method returns that failure even though the driver is already
                // initialized and the module already Idle.
                if (nResult == 0)
                {
                    SetPreProcessBandPassFilter();
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformSetEllipsometerPreProcessBandPassFilter Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformSetEllipsometerPreProcessBandPassFilter Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            if ( 0 == nResult )
            {
                // The recipe list is refreshed by a direct call to PerformListRecipes, not through
                // EnqueueCommand; its returned result is not examined, so it does not affect this
                // command's outcome.
                PerformListRecipes();
            }


            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformSetEllipsometerPreProcessBandPassFilter ---<<<");
            // Worked case: EllipsometerInitializeSuper returns 3 and nothing throws; the module
            // goes Idle, filter and recipe listing are skipped, and Failed("3") is returned.
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// EllipsometerGetWavePixelSize
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerGetWavePixelSize()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetWavePixelSize --->>>");
            // Starts at -1 and is replaced by the driver's return code; only 0 lets the value be
            // published.
            int nResult = -1;

            try
            {
                int nWavePixelSize = 0;
                // The pixel size is written back through the ref argument; it is used only when
                // the return code is 0.
                nResult = this.Driver.EllipsometerGetWavePixelSizeSuper(ref nWavePixelSize);
                if (nResult == 0)
                {
                    // The variable is updated before the event fires, so the array passed with
                    // mOperateCompleted already carries the new value.
                    mPiPixelSize.Value = nWavePixelSize;

                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PiPixelSize:{0}", nWavePixelSize));

                    // mOperateCompleted is raised by several Perform methods in this file, each
                    // passing its own variable array or null.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPiPixelSize });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetWavePixelSize Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerInitialize Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetWavePixelSize ---<<<");
            if (0 != nResult)
            {
                // A nonzero driver code skips the publish step above, leaves mPiPixelSize
                // unchanged, and returns that code, for example 4 gives Failed("4").
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// EllipsometerGetWavelength
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerGetWavelength()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetWavelength --->>>");
            int nResult = -1;

            try
            {
                // A buffer of 2048 floats is allocated; the driver receives a reference to its
                // element 0.
                float[] fWavelength = new float[2048];

                nResult = this.Driver.EllipsometerGetWavelengthSuper(ref fWavelength[0]);
                if (nResult == 0)
                {
                    // Only element 0 of the buffer is copied into mPdarrWavelength and logged.
                    mPdarrWavelength.Value = fWavelength[0];

                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PdarrWavelength:{0}", fWavelength[0]));

                    // Raised only on a 0 return code, carrying mPdarrWavelength as its single
                    // variable.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPdarrWavelength });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetWavelength Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetWavelength Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetWavelength ---<<<");
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// EllipsometerGetRealTimeSpectrum
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerGetRealTimeSpectrum()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetRealTimeSpectrum --->>>");
            int nResult = -1;

            try
            {
                // Same layout as the wavelength read: a 2048-float buffer whose element 0 is
                // passed by reference.
                float[] fIntensity = new float[2048];

                nResult = this.Driver.EllipsometerGetRealTimeSpectrumSuper(ref fIntensity[0]);
                if (nResult == 0)
                {
                    // Only element 0 is stored in mPdarrIntensity, logged and sent with the event.
                    mPdarrIntensity.Value = fIntensity[0];
                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PdarrIntensity:{0}", fIntensity[0]));

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPdarrIntensity });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetRealTimeSpectrum Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetRealTimeSpectrum Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetRealTimeSpectrum ---<<<");
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// EllipsometerGetAverageIntensity
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerGetAverageIntensity()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetAverageIntensity --->>>");
            int nResult = -1;

            try
            {
                double dAvgIntensity = 0;

                // The average intensity comes back through the ref argument and is published only
                // when the driver returns 0.
                nResult = this.Driver.EllipsometerGetAverageIntensitySuper(ref dAvgIntensity);
                if (nResult == 0)
                {
                    // Assigned before TriggerEvent so the event carries the new value; on a
                    // nonzero code mPdAvgIntensity keeps its previous value.
                    mPdAvgIntensity.Value = dAvgIntensity;
                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PdAvgIntensity:{0}", dAvgIntensity));

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPdAvgIntensity });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerGetAverageIntensity ---<<<");
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// EllipsometerCalibrationIncidentAngle
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerCalibrationIncidentAngle()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerCalibrationIncidentAngle --->>>");
            int nResult = -1;

            try
            {
                double dMSEIncidentAngle = 0;

                // The value written to dMSEIncidentAngle is stored in mPdMSEIncidentAngle and
                // published only when the driver returns 0.
                nResult = this.Driver.EllipsometerCalibrationIncidentAngleSuper(ref dMSEIncidentAngle);
                if (nResult == 0)
                {
                    mPdMSEIncidentAngle.Value = dMSEIncidentAngle;
                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PdMSEIncidentAngle:{0}", dMSEIncidentAngle));

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPdMSEIncidentAngle });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                // Exception paths in these read commands do not change module state, because none
                // of them set Running beforehand.
                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerCalibrationIncidentAngle ---<<<");
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }
        
        /// <summary>
        /// EllipsometerSystemCalibration
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformEllipsometerSystemCalibration()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerSystemCalibration --->>>");
            int nResult = -1;

            try
            {
                double dMSE = 0;
                // The value returned in dMSE is stored in mPdMSE and published only on a 0 return
                // code; otherwise mPdMSE keeps its previous value.
                nResult = this.Driver.EllipsometerSystemCalibrationSuper(ref dMSE);
                if (nResult == 0)
                {
                    mPdMSE.Value = dMSE;
                    Log.WriteIfEnabled(LogCategory.CommandMethod, Name, string.Format("PdMSE:{0}", dMSE));

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mPdMSE });
                }
            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformEllipsometerSystemCalibration ---<<<");
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }
        
        /// <summary>
        /// GetOptimizeIntensity
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformGetOptimizeIntensity()
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformGetOptimizeIntensity --->>>");



            try
            {
                // CheckState runs first; if it fails, its own result is returned as is and the
                // module state is left untouched, since Running is set only after this check.
                ICommandResult cmdResult = this.CheckState();

                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformGetOptimizeIntensity Failed---<<<");

                    return cmdResult;
                }

                // Running covers the driver call and the event; every later exit, normal or by
                // exception, sets Idle again.
                SetModuleState(CustomModuleState.Running);

                // No return code is checked here, so the command succeeds whenever the driver call
                // and the event raise complete without throwing.
                this.Driver.GetOptimizeIntensity();

                // The event is raised with a null variable array, so handlers receive no data with
                // it.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);

                SetModuleState(CustomModuleState.Idle);
                

            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                // Resets the module to Idle before returning the device code, so a failed call
                // does not leave it Running.
                SetModuleState(CustomModuleState.Idle);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                // The same Idle reset applies to any other exception, which is reported as code 1.
                SetModuleState(CustomModuleState.Idle);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformGetOptimizeIntensity ---<<<");
           

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// GetMeasurementSpectrum
        /// </summary>
        /// <param name="bSaveSpectrumData">bool : true : save spectrum data</param>
        /// <returns></returns>
        protected ICommandResult PerformGetMeasurementSpectrum(bool bSaveSpectrumData)
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformGetMeasurementSpectrum --->>>");
            int nResult = -1;
            // The flag is stored before CheckState, so it is updated even when the state check
            // then rejects the command.
            mSaveSpectrumData = bSaveSpectrumData;

            try
            {
                ICommandResult cmdResult = this.CheckState();

                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformGetMeasurementSpectrum Failed---<<<");

                    return cmdResult;
                }

                SetModuleState(CustomModuleState.Running);

                // The driver's return code is kept for the check after the try block rather than
                // tested here.
                nResult = this.Driver.GetMeasurementSpectrum();

                // Raised before the return code is examined, so the completion event fires even
                // when the driver reports a nonzero code.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);

                SetModuleState(CustomModuleState.Idle);


            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                // Idle is restored on the exception path as well, matching the normal path's reset
                // after the event.
                SetModuleState(CustomModuleState.Idle);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.Idle);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformGetMeasurementSpectrum ---<<<");

            if ( 0 != nResult )
            {
                // Worked case: GetMeasurementSpectrum returns 7; the event still fires, the module
                // returns to Idle, and Failed("7") is returned.
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// BeginGetSimulate
        /// OCD Get Simulate Data command
        /// </summary>
        /// <param name="nSEType">int : SE type</param>
        /// <param name="dAzmuthAngle">Azimuth Angle</param>
        /// <returns></returns>
        protected ICommandResult PerformBeginGetSimulate(int nSEType, double dAzmuthAngle)
        {
            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformBeginGetSimulate --->>>");
            int nResult = -1;
            
            try
            {
                // Same guard as the other measurement commands: a failed CheckState returns before
                // Running is set.
                ICommandResult cmdResult = this.CheckState();

                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformBeginGetSimulate CheckState Failed---<<<");

                    return cmdResult;
                }

                SetModuleState(CustomModuleState.Running);

                // nSEType and dAzmuthAngle are forwarded unchanged; any checking of them is left
                // to the driver.
                nResult = this.Driver.BeginGetSimulate(nSEType,dAzmuthAngle);

                // As in PerformGetMeasurementSpectrum, the event with a null array fires before
                // the return code is tested.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);

                SetModuleState(CustomModuleState.Idle);


            }
            catch (TALTALOR.Common.Base.DeviceException ex)
            {

                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformBeginGetSimulate Failed.{0}---<<<", ex.Message);
                // Idle is restored before the failed result is returned, so an exception does not
                // leave the module Running.
                SetModuleState(CustomModuleState.Idle);
                int nCode = ex.mExceptionCode;

                return CommandResults.Failed(nCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Exception, Name, "PerformBeginGetSimulate Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.Idle);
                int nCode = 1;

                return CommandResults.Failed(nCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.CommandMethod, Name, "PerformBeginGetSimulate ---<<<");
            // A nonzero code from BeginGetSimulate, for example 2, comes back as Failed("2") after
            // the module is already Idle and the event has fired.
            if (0 != nResult)
            {
                return CommandResults.Failed(nResult.ToString());
            }

            return CommandResults.Succeeded;
        }
        #endregion

        #endregion
    }
}
