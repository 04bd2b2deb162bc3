/*
 * Answers posted requests and exposes queued device commands. The request handlers cover reading a
 * recipe's layer profile, running alignment, and connecting to or disconnecting from a server.
 * Each handler blocks on one or more queued commands and then posts a single Complete or Failed
 * response through the notification service. The public wrappers below turn each Perform method
 * into a queued command that callers wait on. Handlers share state with those commands.
 * mIsGettingProfile guards the profile handler against overlapping calls. mMeasureType is switched
 * during alignment and restored afterwards. mLayers, mLayerMaterialName and mThicknessOriginal are
 * filled in while the recipe's layers are read.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using TALTALOR.Common.Base;
using TALTALOR.Common.Logging;
using TALTALOR.Common.ErrorHandling;
using TALTALOR.Common.Equipment;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;


namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        /// <summary>
        /// Reads the layers of the profile named in the request. It runs that recipe, fetches the
        /// layer count, then reads each layer's material and thickness, raising an event per layer.
        /// It replies with the layers joined into '='-separated Material and Thickness strings.
        /// </summary>
        private void GetSERecipeInformation(object sender, RequestPostedEventArgs e)
        {
            Response res = new Response(e.Request, ResponseCode.Acknowledge, string.Empty);

            // A request that arrives while an earlier one is still running fails at once with code
            // "1". It leaves the module state and the flag untouched, so only the running call
            // clears them.
            if (mIsGettingProfile)
            {
                res = new Response(e.Request, ResponseCode.Failed, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
                return;
            }

            // Every exit after this point clears the flag: the failed-result return, the end of
            // the success path, and the fall-through after the catch.
            mIsGettingProfile = true;

            Log.WriteIfEnabled(LogCategory.Application, Name, "GetSERecipeInformation --->>>");

            // The module shows Processing for the whole call; the failure, success and exception
            // paths each set it back to Idle.
            SetModuleState(CustomModuleState.Processing);

            Request req = null;
            req = e.Request;

            ICommandResult result = CommandResults.Succeeded;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            try
            {
                // If reading or casting this parameter throws, the catch below answers Failed with
                // code "1".
                string pstrProFileName = (string)req.Parameters["ProfileName"].GetValue();              
                string pstrLayerMaterialName = "";
                string pdThickness = "";

                // RunRecipe and GetSampleLayersOriginal are queued commands. WaitForCompletion
                // blocks this handler until each one ends, and the layers are fetched only if the
                // recipe succeeded.
                result = this.RunRecipe(pstrProFileName).WaitForCompletion();

                if (result.Succeeded)
                {
                    result = this.GetSampleLayersOriginal().WaitForCompletion();

                }
                // The bound is re-read from mLayers on each pass, and GetSampleLayersOriginal is
                // what fills it. When result has failed, every pass is skipped by the inner check.
                // With zero layers the loop body never runs and both reply strings stay empty.
                for (int i = 0; i < (int)mLayers.Value; i++)
                {
                    if (result.Succeeded)
                    {
                        double dThickness = 0;
                        string pstrMaterialName = null;
                        // Called on the driver directly rather than queued. It returns the
                        // material name and writes the thickness through the ref argument.
                        pstrMaterialName = this.Driver.GetSampleLayerThickAndMaterialOriginal(i, ref dThickness);

                        // A null name skips the event and the field updates, but the layer still
                        // goes into the joined strings. A null appended to a string adds nothing,
                        // so that slot's material is empty.
                        if (pstrMaterialName != null)
                        {
                            mLayerMaterialName.Value = pstrMaterialName;
                            mThicknessOriginal.Value = dThickness;

                            Log.WriteIfEnabled(LogCategory.Application, this.Name, string.Format("PstrLayerMaterialName:{0},PdThickness:{1}", pstrMaterialName, dThickness));

                            // Raised once per layer, carrying that layer's material and thickness
                            // values.
                            ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mLayerMaterialName, mThicknessOriginal);
                        }

                        // Example: three layers with thicknesses 10, 20 and 30 and materials A, B
                        // and C give "10=20=30" and "A=B=C". Only the last layer is written
                        // without a trailing '='. Thicknesses use double.ToString with the current
                        // culture.
                        if (i == (int)mLayers.Value - 1)
                        {
                            pdThickness += dThickness.ToString();
                            pstrLayerMaterialName += pstrMaterialName;
                        }
                        else
                        {
                            pdThickness += dThickness.ToString() + "=";
                            pstrLayerMaterialName += pstrMaterialName + "=";
                        }



                        Log.WriteIfEnabled(LogCategory.Device, this.Name, "GetProfileInformation：vThicknessValue = {0},vMaterialName = {1}", pdThickness, pstrLayerMaterialName);
                        Log.WriteIfEnabled(LogCategory.Device, this.Name, "GetProfileInformation：mThicknessOriginal = {0},mLayerMaterialName = {1}", (double)mThicknessOriginal.Value, (string)mLayerMaterialName.Value);
                    }
                }

                // result here is the outcome of RunRecipe or GetSampleLayersOriginal; nothing in
                // the layer loop reassigns it.
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "RunRecipe Failed,error code:{0}.---<<<", result.ErrorCode);

                    // The response carries the failing command's own error code rather than the
                    // generic "1".
                    res = new Response(e.Request, ResponseCode.Failed, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);

                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "RunRecipe Failed,error code:{0}.---<<<", result.ErrorCode);

                    this.SetModuleState(CustomModuleState.Idle);
                    mIsGettingProfile = false;
                    return;
                }

                // The reply parameter names are Material and Thickness; each value holds one entry
                // per layer in the same order.
                parameters["Material"] = pstrLayerMaterialName;
                parameters["Thickness"] = pdThickness;

                Thread.Sleep(100);
                res = new Response(e.Request, ResponseCode.Complete, string.Empty, parameters);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
                this.SetModuleState(CustomModuleState.Idle);
            }
            catch (Exception ex)
            {
                // Any exception from the parameter read, a command or the driver ends here. The
                // reply is Failed "1", the module returns to Idle, and the flag is cleared below.
                Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "GetSERecipeInformation Failed.{0}---<<<", ex.Message);
                res = new Response(e.Request, ResponseCode.Failed, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
                this.SetModuleState(CustomModuleState.Idle);
            }

            mIsGettingProfile = false;
            Log.Write(LogCategory.Application, this.Name, "GetSERecipeInformation ---<<<");
        }

        /// <summary>
        /// Runs alignment for every sensor configured on the metrology unit in use, setting the
        /// measure type before each one. The type is 2 for an SE whose model is "SWE", 0 for any
        /// other SE, then 1 for an SR. Afterwards the caller's original measure type is restored.
        /// </summary>
        private void GetAlign(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Application, this.Name, "GetAlign --->>>");

            Response res = null;
            Request req = e.Request;

            ICommandResult result = CommandResults.Succeeded;

            // The current type is saved here so it can be restored after the sequence, both on the
            // normal path and in the catch.
            int MeasureType = (int)mMeasureType.Value;

            try
            {
                // Any value other than MetroUnitA selects unit B's configuration.
                if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitA)
                {
                    if (Global.ComponentsConfig.MetroUnitA.HaveSE)
                    {
                        if (Global.ComponentsConfig.MetroUnitA.SE.Model == "SWE")
                        {
                            mMeasureType.Value = 2;
                            // Each step runs only while result still succeeds, so the first
                            // failure skips every later step. PerformSetMeasureType runs directly
                            // on this thread, while GetAlign(false) is queued and awaited.
                            if (result.Succeeded) result = this.PerformSetMeasureType(2);
                            if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                        }
                        else
                        {
                            mMeasureType.Value = 0;

                            if (result.Succeeded) result = this.PerformSetMeasureType(0);
                            if (result.Succeeded) if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                        }
                    }

                    // SR alignment runs after SE alignment on a unit that has both. Example: an SE
                    // of model "SWE" plus an SR runs type 2, then type 1, then restores the saved
                    // type.
                    if (Global.ComponentsConfig.MetroUnitA.HaveSR)
                    {
                        mMeasureType.Value = 1;
                        if (result.Succeeded) result = this.PerformSetMeasureType(1);
                        if (result.Succeeded) if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                    }
                }
                else
                {
                    // Mirrors the unit A branch using unit B's configuration.
                    if (Global.ComponentsConfig.MetroUnitB.HaveSE)
                    {
                        if (Global.ComponentsConfig.MetroUnitB.SE.Model == "SWE")
                        {
                            mMeasureType.Value = 2;
                            if (result.Succeeded) result = this.PerformSetMeasureType(2);
                            if (result.Succeeded) if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                        }
                        else
                        {
                            mMeasureType.Value = 0;
                            if (result.Succeeded) result = this.PerformSetMeasureType(0);
                            if (result.Succeeded) if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                        }
                    }

                    if (Global.ComponentsConfig.MetroUnitB.HaveSR)
                    {
                        mMeasureType.Value = 1;
                        if (result.Succeeded) result = this.PerformSetMeasureType(1);
                        if (result.Succeeded) if (result.Succeeded) result = this.GetAlign(false).WaitForCompletion();
                    }
                }

                // The restore runs even after a failure. In that case its result is discarded, so
                // the error reported is the one from the failing step. After a success, a failed
                // restore makes the whole request fail.
                mMeasureType.Value = MeasureType;
                if (result.Succeeded) result = this.PerformSetMeasureType(MeasureType);
                else this.PerformSetMeasureType(MeasureType);

                // This handler has no overlap flag and does not change the module state, unlike
                // the profile handler.
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "GetAlign Failed,error code:{0}.---<<<", result.ErrorCode);

                    res = new Response(e.Request, ResponseCode.Failed, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);

                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "GetAlign Failed,error code:{0}.---<<<", result.ErrorCode);

                    return;
                }

                res = new Response(e.Request, ResponseCode.Complete, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }
            catch (Exception ex)
            {
                // The saved measure type is restored before the Failed "1" reply is posted.
                mMeasureType.Value = MeasureType;
                this.PerformSetMeasureType(MeasureType);
                Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name, "GetAlign Failed.{0}---<<<", ex.Message);
                res = new Response(e.Request, ResponseCode.Failed, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }

            Log.Write(LogCategory.Application, this.Name, "GetAlign ---<<<");
        }

        /// <summary>
        /// Runs the parameterless ConnectServer command and waits for it. A failed result is
        /// reported with its own error code, and an exception is reported as code "1".
        /// </summary>
        private void ConnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Application, this.Name, "ConnectServer --->>>");

            Response res = null;
            Request req = e.Request;
            try
            {
                // This calls the overload that returns a command proxy, not this handler.
                ICommandResult result = this.ConnectServer().WaitForCompletion();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "ConnectServer Failed,error code:{0}.---<<<", result.ErrorCode);
                    res = new Response(e.Request, ResponseCode.Failed, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);

                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "ConnectServer Failed,error code:{0}.---<<<", result.ErrorCode);
                    return;
                }
                res = new Response(e.Request, ResponseCode.Complete, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "ConnectServer Failed.{0}---<<<", ex.Message);
                res = new Response(e.Request, ResponseCode.Failed, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }

            Log.Write(LogCategory.Application, this.Name, "ConnectServer ---<<<");
        }

        /// <summary>
        /// Same pattern as ConnectServer, applied to the DisconnectServer command.
        /// </summary>
        private void DisconnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Application, this.Name, "DisconnectServer --->>>");

            Response res = null;
            Request req = e.Request;
            try
            {
                ICommandResult result = this.DisconnectServer().WaitForCompletion();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "DisconnectServer Failed,error code:{0}.---<<<", result.ErrorCode);
                    res = new Response(e.Request, ResponseCode.Failed, result.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);

                    Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "DisconnectServer Failed,error code:{0}.---<<<", result.ErrorCode);
                    return;
                }
                res = new Response(e.Request, ResponseCode.Complete, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.AlarmHandle, this.Name.ToString(), "DisconnectServer Failed.{0}---<<<", ex.Message);
                res = new Response(e.Request, ResponseCode.Failed, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(res);
            }

            Log.Write(LogCategory.Application, this.Name, "DisconnectServer ---<<<");
        }

        #region
        /// <summary>
        /// Each wrapper in this region queues its Perform method with EnqueueCommand and returns a
        /// proxy at once. The work runs when the queue reaches it, and callers block with
        /// WaitForCompletion as the handlers above do. The second argument is the command's name;
        /// for some wrappers it differs from the Perform method's name.
        /// </summary>
        public ICommandProxy EllipsometerInitialize()
        {
            return EnqueueCommand(() => this.PerformEllipsometerInitialize(), "PerformEllipsometerInitialize");
        }

        /// <summary>
        /// Overrides the base class member; the plain public wrappers here exist only on this
        /// class.
        /// </summary>
        public override ICommandProxy EllipsometerGetWavePixelSize()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetWavePixelSize(), "PerformEllipsometerGetWavePixelSize");
        }

        public ICommandProxy EllipsometerGetWavelength()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetWavelength(), "PerformEllipsometerGetWavelength");
        }

        public ICommandProxy EllipsometerGetRealTimeSpectrum()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetRealTimeSpectrum(), "PerformEllipsometerGetRealTimeSpectrum");
        }

        public ICommandProxy EllipsometerGetAverageIntensity()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetAverageIntensity(), "PerformEllipsometerGetAverageIntensity");
        }

        public ICommandProxy EllipsometerCalibrationIncidentAngle()
        {
            return EnqueueCommand(() => this.PerformEllipsometerCalibrationIncidentAngle(), "PerformEllipsometerCalibrationIncidentAngle");
        }

        public ICommandProxy EllipsometerSystemCalibration()
        {
            return EnqueueCommand(() => this.PerformEllipsometerSystemCalibration(), "PerformEllipsometerSystemCalibration");
        }

        public override ICommandProxy GetOptimizeIntensity()
        {
            return EnqueueCommand(() => this.PerformGetOptimizeIntensity(), "GetOptimizeIntensity");
        }

        /// <summary>
        /// The lambda captures the argument, and the Perform method receives it when the queued
        /// command runs, not when it is enqueued.
        /// </summary>
        public override ICommandProxy GetMeasurementSpectrum(bool bSaveSpectrumData)
        {
            return EnqueueCommand(() => this.PerformGetMeasurementSpectrum(bSaveSpectrumData), "GetMeasurementSpectrum");
        }

        /// <summary>
        /// Both arguments are captured and passed unchanged to PerformBeginGetSimulate when the
        /// command runs.
        /// </summary>
        public override ICommandProxy BeginGetSimulate(int nSEType, double dAzmuthAngle)
        {
            return EnqueueCommand(() => this.PerformBeginGetSimulate(nSEType, dAzmuthAngle), "BeginGetSimulate");
        }

        public override ICommandProxy GetSampleThickness(double dAzmuthAngle, double dGOF, string sSpectrumFileName)
        {
            return EnqueueCommand(() => this.PerformGetSampleThickness(dAzmuthAngle, dGOF, sSpectrumFileName), "GetSampleThickness");
        }

        public override ICommandProxy GetOCDValue(double dAzmuthAngle, double dGOF, string sSpectrumFileName)
        {
            return EnqueueCommand(() => this.PerformGetOCDValue(dAzmuthAngle, dGOF, sSpectrumFileName), "GetOCDValue");
        }

        /// <summary>
        /// GetSERecipeInformation queues this after RunRecipe succeeds and reads the layer count
        /// from mLayers.
        /// </summary>
        public override ICommandProxy GetSampleLayersOriginal()
        {
            return EnqueueCommand(() => this.PerformGetSampleLayersOriginal(), "GetSampleLayersOriginal");
        }

        public override ICommandProxy GetLayerMaterialConstantForSingleWave(int iLayer, double dWaveLength)
        {
            // The public name and the queued name refer to single-wave constants, but the method
            // that runs is PerformGetLayerMaterialConstant.
            return EnqueueCommand(() => this.PerformGetLayerMaterialConstant(iLayer, dWaveLength), "GetLayerMaterialConstantForSingleWave");
        }

        public override ICommandProxy GetLayerMaterialWave()
        {
            return EnqueueCommand(() => this.PerformGetLayerMaterialWave(), "GetLayerMaterialWave");
        }

        /// <summary>
        /// This is the queued form of the per-layer read; GetSERecipeInformation calls the driver
        /// method directly instead.
        /// </summary>
        public override ICommandProxy GetSampleLayerThickAndMaterialOriginal(int iLayer)
        {
            return EnqueueCommand(() => this.PerformGetSampleLayerThickAndMaterialOriginal(iLayer), "GetSampleLayerThickAndMaterialOriginal");
        }

        /// <summary>
        /// The filter index and level are captured together, so one command applies both.
        /// </summary>
        public override ICommandProxy SetFliterControlLevel(int nFilterIndex, int iNum)
        {
            return EnqueueCommand(() => this.PerformSetFliterControlLevel(nFilterIndex, iNum), "SetFliterControlLevel");
        }

        public override ICommandProxy GetFliterControlLevel(int nFilterIndex)
        {
            return EnqueueCommand(() => this.PerformGetFliterControlLevel(nFilterIndex), "GetFliterControlLevel");
        }

        public override ICommandProxy SetMeasureTime(double dMeasureTime)
        {
            return EnqueueCommand(() => this.PerformSetMeasureTime(dMeasureTime), "SetMeasureTime");
        }

        /// <summary>
        /// The rotation, fit value and file name are captured and used only when the queued save
        /// runs.
        /// </summary>
        public override ICommandProxy SaveSpectrumFile(double dRotation, double dGOF, string sSpectrumFileName)
        {
            return EnqueueCommand(() => this.PerformSaveSpectrumFile(dRotation, dGOF, sSpectrumFileName), "SaveSpectrumFile");
        }

        public override ICommandProxy MeasureSRDarkSample()
        {
            return EnqueueCommand(() => this.PerformMeasureSRDarkSample(), "MeasureSRDarkSample");
        }

        public override ICommandProxy MeasureSRStandardSample()
        {
            return EnqueueCommand(() => this.PerformMeasureSRStandardSample(), "MeasureSRStandardSample");
        }

        /// <summary>
        /// The integer argument is passed unchanged to PerformMeasureStandardSample; nothing here
        /// checks its value.
        /// </summary>
        public override ICommandProxy MeasureStandardSample(int i30nmor100nm)
        {
            return EnqueueCommand(() => this.PerformMeasureStandardSample(i30nmor100nm), "MeasureStandardSample");
        }

        /// <summary>
        /// This is the queued form; GetAlign calls PerformSetMeasureType directly so the type
        /// changes before each alignment without waiting on the queue.
        /// </summary>
        public override ICommandProxy SetMeasureType(int MeasureType)
        {
            return EnqueueCommand(() => this.PerformSetMeasureType(MeasureType), "SetMeasureType");
        }

        public override ICommandProxy SingleRotate_SystemCalibration()
        {
            return EnqueueCommand(() => this.PerformSingleRotate_SystemCalibration(), "SingleRotate_SystemCalibration");
        }

        /// <summary>
        /// The flag is captured and passed to PerformSetTriggerMode when the command runs.
        /// </summary>
        public override ICommandProxy SetTriggerMode(bool bMultiTimesMode)
        {
            return EnqueueCommand(() => this.PerformSetTriggerMode(bMultiTimesMode), "SetTriggerMode");
        }

        public ICommandProxy EllipsometerGetMeasurementSpectrum()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetMeasurementSpectrum(), "PerformEllipsometerGetMeasurementSpectrum");
        }

        public ICommandProxy EllipsometerGetAllSpectrum()
        {
            return EnqueueCommand(() => this.PerformEllipsometerGetAllSpectrum(), "PerformEllipsometerGetAllSpectrum");
        }

        /// <summary>
        /// One wrapper serves both directions; the boolean is forwarded as given.
        /// </summary>
        public ICommandProxy EllipsometerInstallProbe(bool bInstall)
        {
            return EnqueueCommand(() => this.PerformEllipsometerInstallProbe(bInstall), "PerformEllipsometerInstallProbe");
        }

        public ICommandProxy DataAnalysisGetSampleProfile()
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleProfile(), "PerformDataAnalysisGetSampleProfile");
        }

        /// <summary>
        /// The profile name is captured as given and forwarded when the command runs.
        /// </summary>
        public ICommandProxy DataAnalysisSetSampleProfile(string pcarrProfilename)
        {
            return EnqueueCommand(() => this.PerformDataAnalysisSetSampleProfile(pcarrProfilename), "PerformDataAnalysisSetSampleProfile");
        }

        public ICommandProxy DataAnalysisGetSampleLayers()
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleLayers(), "PerformDataAnalysisGetSampleLayers");
        }

        public ICommandProxy DataAnalysisGetSampleLayerThickness(int iLayer)
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleLayerThickness(iLayer), "PerformDataAnalysisGetSampleLayerThickness");
        }

        /// <summary>
        /// The lambda holds references to the same arrays. Changes made to them before the command
        /// runs are seen by PerformLMGaussianCalc. The command is queued under the name
        /// "DataAnalysisLMGaussianCalc".
        /// </summary>
        public override ICommandProxy LMGaussianCalc(double[] vXdata, double[] vYdata, int vPoints)
        {
            return EnqueueCommand(() => this.PerformLMGaussianCalc(vXdata, vYdata, vPoints), "DataAnalysisLMGaussianCalc");
        }

        public ICommandProxy DataAnalysisGetSimulateSpectrum()
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSimulateSpectrum(), "PerformDataAnalysisGetSimulateSpectrum");
        }

        /// <summary>
        /// The layer index is captured and used when the command runs; nothing here checks its
        /// range.
        /// </summary>
        public ICommandProxy DataAnalysisGetSampleLayerMaterial(int iLayer)
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleLayerMaterial(iLayer), "PerformDataAnalysisGetSampleLayerMaterial");
        }

        public ICommandProxy DataAnalysisGetSampleSubstrateMaterial()
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleSubstrateMaterial(), "PerformDataAnalysisGetSampleSubstrateMaterial");
        }

        public ICommandProxy DataAnalysisGetSampleAmbientMaterial()
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetSampleAmbientMaterial(), "PerformDataAnalysisGetSampleAmbientMaterial");
        }

        /// <summary>
        /// As with the other per-layer wrappers, the index is forwarded unchecked to the Perform
        /// method.
        /// </summary>
        public ICommandProxy DataAnalysisGetLayerMaterialConstant(int iLayer)
        {
            return EnqueueCommand(() => this.PerformDataAnalysisGetLayerMaterialConstant(iLayer), "PerformDataAnalysisGetLayerMaterialConstant");
        }
        #endregion
    }
}
