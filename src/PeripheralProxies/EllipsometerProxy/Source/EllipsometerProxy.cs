/*
 * Proxy command handlers for an ellipsometer: each Perform method calls one Driver operation,
 * copies what comes back into the module's published variables, raises mOperateCompleted through
 * the DataClientService with those variables, and turns the outcome into an ICommandResult. Most
 * handlers first pass CheckState, switch the module to EXECUTING and put it back to IDLE on every
 * exit after that. The four layer and spectrum queries skip that gate and never touch module
 * state. Failures carry a string code: the DeviceException's mExceptionCode, "1" for any other
 * exception, or the driver's own nonzero return.
 */
using System;
using System.Linq;
using TALTALOR.Common.Base;
using TALTALOR.Common.ErrorHandling;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Logging;
using Cimetrix.CimControlFramework.Common;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        #region Protected Methods
       #region ActionMemberFuntion

        /// <summary>
        /// Measures thickness and publishes GOF, MSE and the raw result. The driver's reply is a
        /// string; any reply containing '=' counts as success, and any other reply counts as a
        /// device error that raises host alarm 13015. The angle, GOF and file name arguments are
        /// used only to save the spectrum when mSaveSpectrumData is set, not for the measurement
        /// itself.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetSampleThickness(double dAzmuthAngle, double dGOF, string sSpectrumFileName)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleThickness --->>>");
            try
            {
                // The state gate comes before EXECUTING is set, so a rejected command returns the
                // CheckState result and leaves the module state as it was.
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleThickness Failed---<<<");
                    return retCode;
                }
     
                // From here on, every exit path, including both catch blocks, sets the module back
                // to IDLE.
                SetModuleState((CustomModuleState)ModuleState.EXECUTING);
            
                // A null reply makes Contains throw, which the generic handler turns into failure
                // "1" with the module back at IDLE.
                string ret = Driver.GetSampleThickness();

                if (ret.Contains("=")) //正常执行
                {
                    // Example: reply "0.98=1.23" splits to ["0.98","1.23"], giving mGOF 0.98 and
                    // mMSE 1.23. Text after a second '=' is not parsed but stays in mThickness and
                    // mResult. Non-numeric parts make double.Parse, which uses the current
                    // culture, throw FormatException, and the command fails with "1".
                    string[] gofandMse = ret.Split('=').ToArray();
                    //调度数据上抛
                    mGOF.Value = double.Parse(gofandMse[0].Trim());
                    mMSE.Value = double.Parse(gofandMse[1].Trim());
                    // The whole reply is stored, not just a number, so consumers must split it
                    // themselves.
                    mThickness.Value = ret;  //取全部关键字，最后再分析
                    // The int returned by SaveSpectrumFile is not checked here, so only an
                    // exception from it fails the command. In that case mGOF, mMSE and mThickness
                    // are already updated but the event is not raised.
                    if (mSaveSpectrumData)
                    {
                        Driver.SaveSpectrumFile(dAzmuthAngle, dGOF, sSpectrumFileName);
                    }
                         mResult.Value =ret;

                    // The event is raised before IDLE is set, so a listener that reacts to it may
                    // still see the module as EXECUTING.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mResult, mGOF, mMSE, mThickness });
                    SetModuleState((CustomModuleState)ModuleState.IDLE);
                }
                else//调度异常信息
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleThickness Failed.{0}---<<<",new object[] { ret });
                    // The host alarm and the returned failure code use the same number, 13015.
                    ExceptionInfo.SendAlarmToHost(13015);
                    SetModuleState((CustomModuleState)ModuleState.IDLE);
                    return CommandResults.Failed(13015.ToString());
                }
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleThickness Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleThickness Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            // Reached only on the success branch, because the alarm branch and both catch blocks
            // return early.
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleThickness ---<<<");
            return CommandResults.Succeeded;
        }
		
		   /// <summary>
        /// 获取样品原始层数
        /// </summary>
        /// <returns></returns>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetSampleLayersOriginal()
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleLayersOriginal --->>>");
            // Reads the layer count of the sample's original model. This query does not call
            // CheckState or change module state, so it can run whatever the module state is. ret
            // starts at -1 but is always overwritten by the driver call before it is tested.
            int ret = -1;
            try
            {
                int Layers = 0;
       
                // The driver returns 0 on success and writes the count into Layers through the ref
                // argument. On any other return value, Layers is ignored and no event is raised.
                ret = Driver.GetSampleLayersOriginal(ref Layers);
                if (ret == 0)
                {
                    mLayers.Value = Layers; // 正常执行                  
                    Log.WriteIfEnabled(LogCategory.Trace, Name, string.Format("PiProfilelayers:{0}",Layers));    
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mLayers });
                }
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleLayersOriginal Failed.{0}---<<<", dex.Message);
                ret = dex.mExceptionCode;
                return CommandResults.Failed(ret.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleLayersOriginal Failed.{0}---<<<", ex.Message);
                ret =  1;
                return CommandResults.Failed(ret.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleLayersOriginal ---<<<");

            // A nonzero driver return ends up here and becomes the failure code as is. For
            // example, a return of 5 gives Failed("5").
            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取层物质厚度
        /// </summary>
        /// <param name="iLayer"></param>
        /// <returns></returns>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetSampleLayerThickAndMaterialOriginal(int iLayer)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleLayerThickAndMaterialOriginal --->>>");
            // result stays 0 unless the driver returns no material name. In that case it becomes
            // -1, and the method returns Failed("-1") without raising the event.
            int result = 0;
            
            try
            {
                double ThicknessOriginal = 0;
                // iLayer is passed straight through unchecked. The driver returns the material
                // name and writes the layer's original thickness into ThicknessOriginal by ref.
                string sLayerMaterialName=Driver.GetSampleLayerThickAndMaterialOriginal(iLayer, ref ThicknessOriginal);
                if (sLayerMaterialName != null)
                {
                    mLayerMaterialName.Value = sLayerMaterialName; 
                    mThicknessOriginal.Value = ThicknessOriginal; // 正常执行
                    Log.WriteIfEnabled(LogCategory.Trace, Name, string.Format("PstrLayerMaterialName:{0},PdThickness:{1}", sLayerMaterialName, ThicknessOriginal));
                        
                    // Both variables are published together in one event, so a listener gets the
                    // name and the thickness of the same layer.
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mLayerMaterialName, mThicknessOriginal });
                 }
                else {
                    result = -1;
                }

            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleLayerThickAndMaterialOriginal Failed.{0}---<<<", dex.Message);
                int iRet = dex.mExceptionCode;
                return CommandResults.Failed(iRet.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetSampleLayerThickAndMaterialOriginal Failed.{0}---<<<", ex.Message);
                int iRet = 1;
                return CommandResults.Failed(iRet.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetSampleLayerThickAndMaterialOriginal ---<<<");

            if (result != 0)
            {
                return CommandResults.Failed(result.ToString());
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取层物质常数
        /// </summary>
        /// <param name="iLayer"></param>
        /// <param name="dWaveLength"></param>
        /// <returns></returns>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetLayerMaterialConstant( int iLayer,  double dWaveLength)
        {
            // Reads the optical constants n and k of one layer at a single wavelength. Like the
            // other layer queries, it skips CheckState and leaves module state alone.
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetLayerMaterialConstant --->>>");
            int ret = -1;
            try
            {
                double pdarrNConstant = 0;
                double pdarrKConstant = 0;
                // A return of 0 means both ref outputs are valid. Any other value skips publishing
                // and comes back as the failure code after the try block.
                ret = Driver.GetLayerMaterialConstantForSingleWave(iLayer, dWaveLength, ref pdarrNConstant, ref pdarrKConstant);
                if (ret == 0)
                {
                    mDarrN.Value =pdarrNConstant; 
                    mDarrK.Value = pdarrKConstant; // 正常执行
                    Log.WriteIfEnabled(LogCategory.Trace, Name, string.Format("PdarrNConstant:{0}, PdarrKConstant:{1}", pdarrNConstant, pdarrKConstant));

                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mDarrN, mDarrK });
                }
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetLayerMaterialConstant Failed.{0}---<<<", dex.Message);
                int iRet = dex.mExceptionCode;
                return CommandResults.Failed(iRet.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetLayerMaterialConstant Failed.{0}---<<<", ex.Message);
                int iRet = 1;
                return CommandResults.Failed(iRet.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetLayerMaterialConstant ---<<<");

            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取光谱
        /// </summary>
        /// <returns></returns>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetLayerMaterialWave()
        {
            // Reads the profile report parameters from the driver and splits them into three
            // comma-joined lists plus a count, which are then published. Like the other layer
            // queries, it skips CheckState and does not change module state.
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetLayerMaterialWave --->>>");
            int ret = -1;
            try
            {
                // The driver writes into this fixed 2048-byte buffer through a ref to its first
                // element, so the report must fit in 2048 bytes. Unused bytes stay zero, and the
                // Trim('\0') below strips them.
                byte[] Mn = new byte[2048];
                ret = Driver.DataAnalysis_GetProfileReportparamSuper(ref Mn[0]);
                if (ret == 0) //正常执行
                {
                    // Encoding.Default decodes with the system's default code page under .NET
                    // Framework, so the bytes must match that encoding.
                    string sReportParam = System.Text.Encoding.Default.GetString(Mn).Trim('\0');
                    Log.WriteIfEnabled(LogCategory.Trace, Name, "fordebug: DataAnalysis_GetProfileReportparamSuper:(Ref string: {0})", new object[] { sReportParam });
                    // Example: "2;NK,632.8,65;REF,500,70" splits into
                    // ["2","NK","632.8","65","REF","500","70"].
                    string[] arrReportParam = sReportParam.Split(new Char[] { ';', ',' });
                    string sRef = "";
                    string sAOI = "";
                    string sNK = "";
                    int iCount = 0;
                    // The first field acts only as a zero or nonzero switch, and the published
                    // count comes from scanning the tokens. An empty report splits to [""],
                    // int.Parse throws FormatException, and the command fails with "1".
                    if (int.Parse(arrReportParam[0]) != 0)
                    {
                        // The scan does not skip the two value fields it has consumed, so any
                        // token equal to "NK" or "REF" anywhere in the report starts a new entry.
                        // A match in the last two positions reads past the array and fails the
                        // command with "1".
                        for (int i = 1; i < arrReportParam.Count(); i++)
                        {
                            if (arrReportParam[i] == "NK" || arrReportParam[i] == "REF")
                            {
                                // For each match, the tag goes to sRef, the next field to sNK and
                                // the one after to sAOI. Tracing the example gives sRef "NK,REF",
                                // sNK "632.8,500", sAOI "65,70" and iCount 2.
                                sRef += arrReportParam[i] + ",";
                                sNK += arrReportParam[i + 1] + ",";
                                sAOI += arrReportParam[i + 2] + ",";
                                iCount++;
                            }
                        }
                        if (iCount > 0)
                        {
                            // Each string ends with one trailing comma, removed here. The iCount
                            // guard matters because Substring(0, -1) on an empty string would
                            // throw.
                            sRef = sRef.Substring(0, sRef.Length - 1);
                            sNK = sNK.Substring(0, sNK.Length - 1);
                            sAOI = sAOI.Substring(0, sAOI.Length - 1);
                        }
                    }
                    
                        //调度数据上抛
                        mNKRef.Value = sRef;
                        // These assignments run even when the first field was 0 or nothing
                        // matched, so listeners then receive empty strings and a count of 0.
                        mNKWavelength.Value = sNK;
                        mLayerAOI.Value = sAOI;
                        mNKCount.Value = iCount;
                        Log.WriteIfEnabled(LogCategory.Trace, Name, "NK Count:{0}", new object[] { iCount });
                       
                        ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mNKRef, mNKWavelength,mLayerAOI,mNKCount });
                    
                }
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetLayerMaterialWave Failed.{0}---<<<", dex.Message);
                int iRet = dex.mExceptionCode;
                return CommandResults.Failed(iRet.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetLayerMaterialWave Failed.{0}---<<<", ex.Message);
                int iRet = 1;
                return CommandResults.Failed(iRet.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetLayerMaterialWave ---<<<");

            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// Sets the control level of the filter chosen by nFilterIndex to iNum, after passing the
        /// CheckState gate.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformSetFliterControlLevel(int nFilterIndex, int iNum)
        {
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformSetFilterIndex:{0} --->>>", new object[] { nFilterIndex });
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformSetFliterNum:{0} --->>>", new object[] { iNum });
            int ret = -1;
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformRunRecipe Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                ret= Driver.SetFliterControlLevel(nFilterIndex, iNum);
                // The event carries no variables and is raised before ret is checked, so it fires
                // and the module returns to IDLE even when the driver reports a nonzero code,
                // which the method still returns as a failure below.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetFliterControlLevel Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetFliterControlLevel Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformSetFliterControlLevel ---<<<");
            // A nonzero driver return becomes the failure code only after the module is already
            // IDLE and the event has been sent.
            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }


        /// <summary>
        /// Reads one filter's control level. The driver's single int return carries both outcomes:
        /// a negative value is an error code, and zero or above is the level.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformGetFliterControlLevel(int nFilterIndex)
        {
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformGetFliterControlLevel --->>>");
            int ret = -1;
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetFliterControlLevel Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                ret = Driver.GetFliterControlLevel(nFilterIndex);
                // Example: a return of -3 gives Failed("-3") with no event. A return of 2 is
                // published as mFliterControlLevel = 2.
                if (ret < 0)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetFliterControlLevel Failed.{0}---<<<", ret);
                    SetModuleState((CustomModuleState)ModuleState.IDLE);
                    return CommandResults.Failed(ret.ToString());
                }
                mFliterControlLevel.Value = ret;
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mFliterControlLevel });
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetFliterControlLevel Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetFliterControlLevel Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            // Logs the level that was read, because only the success path reaches this line.
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformGetFliterControlLevel OK：{0} ---<<<",new object[]{ret});
            return CommandResults.Succeeded;
        }


        /// <summary>
        /// Sends a measurement time to the driver after the CheckState gate. The value is passed
        /// unchanged and is not range-checked here.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformSetMeasureTime(double dMeasureTime)
        {
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformSetMeasureTime --->>>");
            int ret = -1;
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasureTime Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                ret = Driver.SetMeasureTime(dMeasureTime);
                // As in the filter setter, the empty event and the return to IDLE happen before
                // the driver's return code is examined.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasureTime Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasureTime Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformSetMeasureTime ---<<<");
            // Any nonzero value from SetMeasureTime becomes the failure code. Zero counts as
            // success.
            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Saves a spectrum file on command. The driver call is the same one
        /// PerformGetSampleThickness makes, but here the first argument is named dRotation and the
        /// call is wrapped in the state gate.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformSaveSpectrumFile(double dRotation, double dGOF, string sSpectrumFileName)
        {
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformSaveSpectrumpFile --->>>");
            int ret = -1;
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSaveSpectrumpFile Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                ret = Driver.SaveSpectrumFile(dRotation, dGOF,sSpectrumFileName);
                // Raised with no variables and before the driver result is checked, so listeners
                // learn only that the command ran, not whether the file was written.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSaveSpectrumpFile Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSaveSpectrumpFile Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformSaveSpectrumpFile ---<<<");
            // The int that PerformGetSampleThickness does not check is checked here, and a nonzero
            // value is returned as the failure code.
            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// Runs a standard-sample measurement. The integer selector goes to the driver unchanged,
        /// with no validation of its range in this method.
        /// </summary>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformMeasureStandardSample(int i30nmor100nm)
        {
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformMeasureStandardSample:{0} --->>>", new object[] { i30nmor100nm});
            int ret = -1;
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasureStandardSample Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                ret = Driver.MeasureStandardSample(i30nmor100nm);
                // The event carries no values, so whatever the measurement produces is not
                // published through this handler.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasureStandardSample Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasureStandardSample Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformMeasureStandardSample ---<<<");
            // As in the other setters, the failure code is returned after the module is already
            // IDLE and the event has been raised.
            if (ret != 0)
            {
                return CommandResults.Failed(ret.ToString());
            }

            return CommandResults.Succeeded;
        }
     
        /// <summary>
        /// 单次旋转系统校准
        /// </summary>
        /// <returns></returns>
        protected Cimetrix.CimControlFramework.Common.Commands.ICommandResult PerformSingleRotate_SystemCalibration()
        {
            // Runs a single-rotation system calibration after the CheckState gate, and publishes
            // the returned figure as mSystemCalMSE.
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformSingleRotate_SystemCalibration --->>>");
            try
            {
                ICommandResult retCode = CheckState();
                if (retCode.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSingleRotate_SystemCalibration Failed---<<<");
                    return retCode;
                }

                SetModuleState((CustomModuleState)ModuleState.EXECUTING);

                // The driver returns the figure as text.
                string data = Driver.SingleRotate_SystemCalibration();
                
                    // A null, empty or whitespace-only reply is stored as 0 rather than treated as
                    // an error, so a listener cannot tell it apart from a real value of 0. Any
                    // other non-numeric text makes Double.Parse throw, and the command fails with
                    // "1".
                    if (string.IsNullOrWhiteSpace(data))
                        mSystemCalMSE.Value = 0d;
                    else
                        mSystemCalMSE.Value = Double.Parse(data); // 正常执行   

                Log.WriteIfEnabled(LogCategory.Communication, Name, string.Format("Driver.SingleRotate_SystemCalibration--mSystemCalMSE:{0}", mSystemCalMSE));
             
                // Published before the return to IDLE, like the other state-gated handlers that
                // publish data.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mSystemCalMSE });
                SetModuleState((CustomModuleState)ModuleState.IDLE);
            }
            catch (DeviceException dex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSingleRotate_SystemCalibration Failed.{0}---<<<", dex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(dex.mExceptionCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSingleRotate_SystemCalibration Failed.{0}---<<<", ex.Message);
                SetModuleState((CustomModuleState)ModuleState.IDLE);
                return CommandResults.Failed(1.ToString());
            }
            // Only the success path reaches this log, after mSystemCalMSE has been set and
            // published.
            Log.WriteIfEnabled(LogCategory.Communication, Name, "PerformSingleRotate_SystemCalibration：mSystemCalMSE = {0} ---<<<",new object[]{mSystemCalMSE});
            return CommandResults.Succeeded;
        }
        #endregion
        #endregion      
    }
}
