/*
 * Command handlers for an ellipsometer proxy. Each Perform method calls the Driver, copies what
 * comes back into data variables, and raises mOperateCompleted with those variables as its
 * payload, returning an ICommandResult. Most handlers that gate on CheckState move the module
 * state to BUSY, then to IDLE on success and to ERROR on an exception. A failure result carries a
 * code as text: the DeviceException's mExceptionCode, 1 for any other exception, or the driver's
 * own nonzero return value. The variables are shared between handlers:
 * PerformGetProfileParamStatus with type 0 writes mMeasureType, and PerformGetAlign later reads it
 * to choose which intensity variable to fill.
 */
using System;
using System.IO;
using System.Linq;
using TALTALOR.Common.ErrorHandling;
using TALTALOR.Common.Logging;
using TALTALOR.Common.Base;
using System.Collections.Generic;
using TALTALOR.Common.Equipment;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using Cimetrix.Value;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : TALTALOR.Common.Equipment.BaseSE
    {
        /// <summary>
        /// Reads the N and K material constants of layer iLayer through the driver and publishes
        /// them. There is no CheckState gate and no module state change, so it runs in whatever
        /// state the module is in. A zero driver return means success; any other value becomes the
        /// failure text.
        /// </summary>
        protected ICommandResult PerformDataAnalysisGetLayerMaterialConstant(int iLayer)
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformDataAnalysisGetLayerMaterialConstant --->>>");
            int iRes = -1;
            double[] dNConstant;
            double[] dKConstant;
            double[] arrSubIndex;

            try
            {
                // Fixed 4096-element buffers are handed to the driver, so the driver can write at
                // most that many values per array. The whole array is published and logged
                // whatever count the driver actually fills.
                dNConstant = new double[4096];
                dKConstant = new double[4096];
                arrSubIndex = new double[4096];
                // Passing a reference to element 0 gives the driver the start of each buffer to
                // write into. The call's return value is kept in iRes so it can be turned into the
                // result after the try block.
                iRes = Driver.DataAnalysisGetLayerMaterialConstantSuper(iLayer, ref dNConstant[0], ref dKConstant[0], ref arrSubIndex[0]);

                if (iRes == 0)
                {
                    // The variables are only updated and the event only raised when the driver
                    // returned 0. On a nonzero return the previous N and K values stay in place.
                    mPdarrNConstant.Value = dNConstant;
                    mPdarrKConstant.Value = dKConstant;

                    Log.WriteIfEnabled(LogCategory.DEBUG, Name, String.Format("PdarrNConstant:{0}, PdarrKConstant:{1}", string.Join(",", dNConstant), string.Join(",", dKConstant)));
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted,
                        mPdarrNConstant,
                        mPdarrKConstant
                        );
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);

                // A DeviceException reports its own numeric code, so the caller gets the device's
                // error and not the generic 1 used for other exceptions.
                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformDataAnalysisGetLayerMaterialConstant ---<<<");
            // This is reached only when no exception was thrown. A nonzero driver code, for
            // example 5, yields Failed("5").
            if (iRes != 0)
            {
                return CommandResults.Failed(iRes.ToString());
            }
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Shuts the driver down through EllipsometerTerminateSuper. Like the layer-constant read,
        /// it skips CheckState and leaves the module state alone, and it maps a nonzero return code
        /// to a failure.
        /// </summary>
        protected ICommandResult PerformEllipsometerTerminate()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformEllipsometerTerminate --->>>");
            int iRes = -1;

            try
            {
                iRes = Driver.EllipsometerTerminateSuper();
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformEllipsometerTerminate ---<<<");
            if (iRes != 0)
            {
                return CommandResults.Failed(iRes.ToString());
            }
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Fetches the recipe names from the driver, logs each one at NOTIFY, and publishes them as
        /// a list variable in the completion event.
        /// </summary>
        protected ICommandResult PerformListRecipes()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformListRecipes --->>>");

            try
            {
                // If CheckState reports failure, its result is returned unchanged before the state
                // is set to BUSY. That means a rejected call never moves the module to ERROR.
                ICommandResult cmdRes = CheckState();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformListRecipes Failed---<<<");
                    return cmdRes;
                }

                // BUSY is set only after the gate passes. Any exception from here on sets ERROR
                // instead of going back to IDLE.
                SetModuleState(CustomModuleState.BUSY);
                IList<string> arrRecipeList = Driver.ListRecipes();
                foreach (string strRecipeName in arrRecipeList)
                {
                    Log.WriteIfEnabled(LogCategory.NOTIFY, Name, "Recipe list : {0}", strRecipeName);
                }

                // Inside this loop Name is the recipe string, not the module Name used for logging
                // elsewhere. Each name is wrapped in an AValue so the list can be stored as an
                // LValue.
                List<AValue> _mRecipeNameList = new List<AValue>();
                foreach (string Name in arrRecipeList)
                {
                    _mRecipeNameList.Add(new AValue(Name));
                }
                // An empty driver list still produces an empty LValue and still raises the event.
                mRecipeList.Value = new LValue(_mRecipeNameList);
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mRecipeList);

                SetModuleState(CustomModuleState.IDLE);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformListRecipes ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Asks the driver to load recipeName. The driver call returns nothing here, so success
        /// depends only on the absence of an exception.
        /// </summary>
        protected ICommandResult PerformLoadRecipe(string recipeName)
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformLoadRecipe --->>>");

            try
            {
                ICommandResult cmdRes = CheckState();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformLoadRecipe Failed---<<<");
                    return cmdRes;
                }

                SetModuleState(CustomModuleState.BUSY);
                Driver.LoadRecipe(recipeName);
                // The completion event carries no variables, because a load produces no data to
                // report.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                SetModuleState(CustomModuleState.IDLE);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformLoadRecipe ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Queries the driver's SEState without setting BUSY first. The module state changes only
        /// if an exception forces ERROR.
        /// </summary>
        protected ICommandResult PerformStatus()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformStatus --->>>");

            try
            {
                ICommandResult cmdRes = CheckState();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformStatus Failed---<<<");
                    return cmdRes;
                }

                SEState enmState = Driver.Status();
                // The same state is published twice, as its numeric value in mStatus and as its
                // enum name in mSTATUS, so readers can use either form.
                mStatus.Value = (int)enmState;
                mSTATUS.Value = enmState.ToString();
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mStatus, mSTATUS);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformStatus ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Runs recipeName on the driver and turns its return code into the result. No completion
        /// event is raised here.
        /// </summary>
        protected ICommandResult PerformRunRecipe(string recipeName)
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformRunRecipe --->>>");
            int iRes = -1;

            try
            {
                ICommandResult cmdRes = CheckState();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformRunRecipe Failed---<<<");
                    return cmdRes;
                }

                SetModuleState(CustomModuleState.BUSY);
                iRes = Driver.RunRecipe(recipeName);
                // IDLE is set before iRes is checked. A run that returns, for example, 3 leaves
                // the module IDLE while the command reports Failed("3").
                SetModuleState(CustomModuleState.IDLE);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformRunRecipe ---<<<");
            if (iRes != 0)
            {
                return CommandResults.Failed(iRes.ToString());
            }
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Reads an alignment intensity as text from the driver, converts it to a double, and
        /// stores it in the intensity variable for the current measure type.
        /// </summary>
        protected ICommandResult PerformGetAlign(bool bInMeasurement)
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformGetAlign --->>>");

            try
            {
                ICommandResult cmdRes = CheckState();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformGetAlign Failed---<<<");
                    return cmdRes;
                }
                SetModuleState(CustomModuleState.BUSY);
                string bstrAlign = Driver.GetAlign(bInMeasurement);
                double dInstInten = 0.0;
                // Null, empty or whitespace text gives 0.0. Otherwise TryParse uses the current
                // culture, and text it cannot parse also leaves 0: "123.5" gives 123.5, while
                // "abc" gives 0.
                if (String.IsNullOrWhiteSpace(bstrAlign))
                {
                    dInstInten = 0.0;
                }
                else
                {
                    double.TryParse(bstrAlign, out dInstInten);
                }

                int ilMode;
                // mMeasureType is set by PerformGetProfileParamStatus with nType 0. 0 selects SE,
                // 1 selects SR and 2 selects SWE; any other value updates none of the three.
                ilMode = (int)mMeasureType.Value;
                switch (ilMode)
                {
                    case 0:
                        mSEIntensity.Value = dInstInten;
                        break;
                    case 1:
                        mSRIntensity.Value = dInstInten;
                        break;
                    case 2:
                        mSWEIntensity.Value = dInstInten;
                        break;
                    default:
                        break;
                }

                // mIntensityValue is set for every mode, including modes the switch ignores.
                mIntensityValue = dInstInten;

                // All three intensity variables are sent every time, so the two that were not
                // updated carry their earlier values.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mSEIntensity, mSRIntensity, mSWEIntensity);
                SetModuleState(CustomModuleState.IDLE);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformGetAlign ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Connects the driver to its server and marks the connection as up, both through the data
        /// service and on the local variable.
        /// </summary>
        protected ICommandResult PerformConnectServer()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformConnectServer --->>>");

            try
            {
                Driver.ConnectServer();
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, true);
                mIsConnected.Value = true;
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
                // After a connect the state is NOT_INIT, not IDLE. The module is reachable but has
                // not been initialized, and there is no CheckState gate because no connection
                // exists yet.
                SetModuleState(CustomModuleState.NOT_INIT);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformConnectServer Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformConnectServer Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformConnectServer ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Mirror of the connect handler. It clears the connection flag the same two ways, and its
        /// event carries mIsConnected so listeners see false.
        /// </summary>
        protected ICommandResult PerformDisconnectServer()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformDisconnectServer --->>>");

            try
            {
                Driver.DisconnectServer();
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, false);
                mIsConnected.Value = false;
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mIsConnected);
                // Disconnecting also returns the module to NOT_INIT, the same state a fresh
                // connect leaves.
                SetModuleState(CustomModuleState.NOT_INIT);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformDisconnectServer Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformDisconnectServer Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformDisconnectServer ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Takes no parameters and does not call the driver. Its only effect is to set the module
        /// to IDLE.
        /// </summary>
        protected ICommandResult PerformSetRetryParameter()
        {
            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformSetRetryParameter --->>>");

            try
            {
                SetModuleState(CustomModuleState.IDLE);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformEllipsometerGetAverageIntensity Failed.{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.ERROR);

                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformSetRetryParameter ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Queries one profile parameter of type nType. bEnabled and dInfo start at true and 0 and
        /// are overwritten by the driver through the ref arguments.
        /// </summary>
        protected ICommandResult PerformGetProfileParamStatus(int nType)
        {
            Log.WriteIfEnabled(LogCategory.NOTIFY, Name, "PerformGetProfileParamStatus:nType:{0}  --->>>", nType);
            int iRes = -1;

            try
            {
                bool bEnabled = true;
                double dInfo = 0;

                iRes = Driver.DataAnalysisGetProfileParamStatusSuper(nType, ref bEnabled, ref dInfo);

                if (iRes == 0)
                {
                    // Types 1 and 4 both report the first filter wheel's enabled flag. Every other
                    // type falls through without publishing anything here.
                    switch (nType)
                    {
                        case 1:
                        case 4:
                            mFilterWheelOneStatus.Value = bEnabled;
                            Log.WriteIfEnabled(LogCategory.NOTIFY, Name, String.Format("Filter Wheel One Status:{0}", bEnabled));
                            ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mFilterWheelOneStatus);
                            break;
                        default:
                            break;
                    }
                    // Type 0 carries the measure type in dInfo. The cast truncates toward zero, so
                    // 1.9 becomes 1 (SR in PerformGetAlign's switch). Any type other than 0, 1 or
                    // 4 succeeds without publishing.
                    if (iRes == 0 && nType == 0)
                    {
                        mMeasureType.Value = (int)dInfo;
                        Log.WriteIfEnabled(LogCategory.NOTIFY, Name, String.Format("MeasureType(0SE1SR):{0}", dInfo));
                        ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mMeasureType);
                    }
                }
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformGetProfileParamStatus Failed.{0}---<<<", ex.Message);
                int iErrorCode = ex.mExceptionCode;
                return CommandResults.Failed(iErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.ERROR, Name, "PerformGetProfileParamStatus Failed.{0}---<<<", ex.Message);
                int iErrorCode = 1;
                return CommandResults.Failed(iErrorCode.ToString());
            }

            Log.WriteIfEnabled(LogCategory.DEBUG, Name, "PerformGetProfileParamStatus ---<<<");
            if (iRes != 0)
            {
                return CommandResults.Failed(iRes.ToString());
            }
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Only sets the OCD flag. It does not call the driver, change the module state or raise an
        /// event.
        /// </summary>
        private ICommandResult PerformEnableOCD()
        {
            mOCDEnabled.Value = true;
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// Builds the library file list and publishes it as an LValue. Any exception yields
        /// Failed("1") without logging or a module state change.
        /// </summary>
        private ICommandResult PerformLibraryList()
        {
            ICommandResult cmdRes = null;
            try
            {
                List<String> LibraryListNames = new List<string>();
                // In PROCESS simulation mode, the names come from files on disk. In every other
                // mode, a fixed set of test names is generated.
                if (mEllipsometerSimMode == SimModeEnum.PROCESS)
                {
                    // The path is relative, so it resolves against the process's current working
                    // directory.
                    string rset_path = ".\\SE\\Rcp";
                    Log.WriteIfEnabled(LogCategory.DEBUG, Name, "LibraryList,recipefilepath:{0}. --->>>", rset_path);
                    DirectoryInfo dir_file_list = new DirectoryInfo(rset_path);
                    if (dir_file_list.Exists)
                    {
                        // Lists only files directly in that folder whose extension starts with
                        // ".CD", and keeps file names only, not full paths.
                        var list_lst = dir_file_list.GetFiles("*.CD*", SearchOption.TopDirectoryOnly)
                                      .Select(x => x.Name).ToList();
                        LibraryListNames = list_lst;
                    }
                    else
                    {
                        // A missing folder is created and the list stays empty, so the event still
                        // fires, with an empty list.
                        dir_file_list.Create();
                    }
                }
                else
                {
                    // The 9 indexes times 14 suffixes give 126 names, from recipeTest0.SE to
                    // recipeTest8.CDSWE.
                    for (int i = 0; i < 9; i++)
                    {
                        LibraryListNames.Add(string.Format("recipeTest{0}.SE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.BBSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.HBBSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.UVSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.SR", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.UVSR", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.SWE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDBBSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDHBBSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDUVSE", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDSR", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDUVSR", i));
                        LibraryListNames.Add(string.Format("recipeTest{0}.CDSWE", i));
                    }
                }
                // Each name is converted with CxValue.Create, so the list variable holds one entry
                // per file or generated name.
                mLibraryList.Value = new LValue(LibraryListNames.Select(x => CxValue.Create(x)));
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, mLibraryList);

                cmdRes = CommandResults.Succeeded;
            }
            catch (Exception ex)
            {
                return CommandResults.Failed(1.ToString());
            }
            return cmdRes;
        }
    }
}
