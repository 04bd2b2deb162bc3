/*
 * Turns posted requests for ellipsometer control and data-analysis commands into blocking command
 * runs and posted responses. Each handler takes the sender and RequestPostedEventArgs, reads any
 * parameters from e.Request, calls the same-named overload that returns a command, and waits for
 * it with WaitForCompletion. A failed result becomes an Error response carrying the command's
 * error code, and a successful one becomes a Complete response with an empty string. Any exception
 * becomes an Error response with code "1". Each path posts its response through the notification
 * client service, and entry and exit are traced under the PeripheralProxy log category.
 */
using System;

using Cimetrix.CimControlFramework.Common;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Notifications;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Logging;


namespace TALTALOR.PeripheralProxy
{
   public partial class EllipsometerProxy : BaseSE
    {
        #region Code for supporting ellipsometer control command.

        #region EllipsometerGetWavelength

        /// <summary>
        /// Handles a wavelength query request. It reads no request parameters and blocks the
        /// calling thread until the command finishes, so the response is built only after the
        /// outcome is known.
        /// </summary>
        private void EllipsometerGetWavelength(Object sender, RequestPostedEventArgs e)
        {
            // Entry trace. The matching exit trace at the end is written only on the success and
            // exception paths, because a failed result returns early.
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetWavelength --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                // WaitForCompletion blocks until the command ends and returns its result. The
                // overload without event arguments is the one that issues the command itself.
                ICommandResult cmdRes=EllipsometerGetWavelength().WaitForCompletion();
                // Unlike every other handler in this file, this failure branch writes no error log
                // entry before responding.
                if (cmdRes.Failed)
                {
                    // The command's own error code is passed through unchanged as the response
                    // detail. The requester therefore sees the command-level code rather than the
                    // generic "1" used for exceptions.
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    // The response is posted before returning so the request still gets an answer.
                    // The early return also skips the exit trace below.
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                // An empty string marks successful completion. No command output is copied into
                // the response here.
                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch(Exception ex)
            {
                // Reached by any exception thrown in the try block, whether from the command, the
                // wait or the posting. Only the message text is logged, not the stack.
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetWavelength Failed.{0}---<<<", new object[] { ex.Message });
                // The fixed code "1" tells the requester that the failure came from an exception
                // in this handler, not from a failed command result.
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetWavelength ---<<<");
        }

        #endregion //End of EllipsometerGetWavelength

         #region EllipsometerGetRealTimeSpectrum
        /// <summary>
        /// Same request-to-command pattern for the real-time spectrum command: no parameters, a
        /// blocking wait, and one of three responses.
        /// </summary>
        private void EllipsometerGetRealTimeSpectrum(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetRealTimeSpectrum --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes=EllipsometerGetRealTimeSpectrum().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    // The failure is logged with the command's error code and the ---<<< marker.
                    // That marker stands for the exit, because the return below skips the closing
                    // trace.
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetRealTimeSpectrum Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch(Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetRealTimeSpectrum Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetRealTimeSpectrum ---<<<");
        }

        #endregion //End of EllipsometerGetRealTimeSpectrum


        #region EllipsometerGetAverageIntensity
        /// <summary>
        /// Average intensity handler, following the same pattern. No shared helper builds the
        /// responses, so any change to how they are built or posted has to be repeated in each
        /// handler.
        /// </summary>
        private void EllipsometerGetAverageIntensity(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetAverageIntensity --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes = EllipsometerGetAverageIntensity().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetAverageIntensity Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetAverageIntensity Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetAverageIntensity ---<<<");
        }

        #endregion //End of EllipsometerGetAverageIntensity

        #region EllipsometerCalibrationIncidentAngle

        /// <summary>
        /// Incident-angle calibration handler. It takes no parameters, and the handler thread stays
        /// blocked for as long as the calibration command runs.
        /// </summary>
        private void EllipsometerCalibrationIncidentAngle(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerCalibrationIncidentAngle --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes = EllipsometerCalibrationIncidentAngle().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerCalibrationIncidentAngle Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerCalibrationIncidentAngle Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerCalibrationIncidentAngle ---<<<");
        }

        #endregion //End of EllipsometerCalibrationIncidentAngle
          
        #region EllipsometerSystemCalibration
        /// <summary>
        /// System calibration handler, with the same blocking wait and the same three response
        /// outcomes as the others.
        /// </summary>
        private void EllipsometerSystemCalibration(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerSystemCalibration --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes = EllipsometerSystemCalibration().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerSystemCalibration Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerSystemCalibration Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerSystemCalibration ---<<<");
        }

        #endregion //End of EllipsometerSystemCalibration

        #region EllipsometerGetMeasurementSpectrum

        /// <summary>
        /// Measurement spectrum handler. Only the success or failure status reaches the response,
        /// not the spectrum data.
        /// </summary>
        private void EllipsometerGetMeasurementSpectrum(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetMeasurementSpectrum --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes = EllipsometerGetMeasurementSpectrum().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetMeasurementSpectrum Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerGetMeasurementSpectrum Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerGetMeasurementSpectrum ---<<<");
        }

        #endregion //End of EllipsometerGetMeasurementSpectrum
         
        #region EllipsometerInstallProbe

        /// <summary>
        /// This is the only handler in the control group that reads a request parameter. It reads
        /// the flag stored under bInstallProbe and forwards it to the command.
        /// </summary>
        private void EllipsometerInstallProbe(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerInstallProbe --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                request = e.Request;
                // GetValue returns an object, and the (Boolean) cast unboxes it. A boxed bool
                // works, but a null value or a value of another type, such as the string "true",
                // throws. Control then goes to the catch block, which gives an Error response with
                // code "1", and no command is sent.
                Boolean InstallProbe = (Boolean)(request.Parameters["bInstallProbe"].GetValue());
                                
                // The flag is passed as read. Both true and false go to the same overload, which
                // decides what to do with them.
                ICommandResult cmdRes = EllipsometerInstallProbe(InstallProbe).WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerInstallProbe Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerInstallProbe Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "EllipsometerInstallProbe ---<<<");
        }

        #endregion //End of EllipsometerInstallProbe

#endregion //End of Code for supporting ellipsometer control command.


        #region Code for supporting Analysis command.
#region DataAnalysisGetSampleProfile
        /// <summary>
        /// Analysis-group handler that fetches the sample profile with no parameters. The profile
        /// data itself is not placed in the response here.
        /// </summary>
        private void DataAnalysisGetSampleProfile(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleProfile --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                ICommandResult cmdRes = DataAnalysisGetSampleProfile().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleProfile Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleProfile Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleProfile ---<<<");
        }
#endregion

#region DataAnalysisSetSampleProfile
        /// <summary>
        /// Reads a profile name from the pcarrProfilenameProfile parameter and passes it to the
        /// command.
        /// </summary>
        private void DataAnalysisSetSampleProfile(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisSetSampleProfile --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                request = e.Request;
                // The (string) cast is a reference cast, so a null value passes through to the
                // command as null instead of throwing. A non-string value throws
                // InvalidCastException and yields the code "1" response.
                string Profilename = (string)(request.Parameters["pcarrProfilenameProfile"].GetValue());

                ICommandResult cmdRes = DataAnalysisSetSampleProfile(Profilename).WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisSetSampleProfile Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisSetSampleProfile Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisSetSampleProfile ---<<<");
        }

#endregion //End of DataAnalysisSetSampleProfile

#region DataAnalysisGetSampleLayers
        /// <summary>
        /// Sample layers handler with no parameters. The blank line inside the try block has no
        /// effect.
        /// </summary>
        private void DataAnalysisGetSampleLayers(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleLayers --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                
                ICommandResult cmdRes = DataAnalysisGetSampleLayers().WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayers Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayers Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleLayers ---<<<");
        }

 #endregion //End of DataAnalysisGetSampleLayers

#region DataAnalysisGetSampleLayerThickness

        /// <summary>
        /// Reads the Int32 stored under iLayerThickness and passes it to the command as the layer
        /// id.
        /// </summary>
        private void DataAnalysisGetSampleLayerThickness(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleLayerThickness --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                  request = e.Request;
                // Unboxing to Int32 needs exactly a boxed Int32. A boxed Int64 or Int16 holding 5
                // throws InvalidCastException even though 5 fits. The requester then gets an Error
                // response with "1", and no command runs. No range check happens here, so negative
                // ids go straight to the command.
                Int32 iLayerID = (Int32)(request.Parameters["iLayerThickness"].GetValue());

                ICommandResult cmdRes = DataAnalysisGetSampleLayerThickness(iLayerID).WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayerThickness Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayerThickness Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisGetSampleLayerThickness ---<<<");
        }

 #endregion //End of DataAnalysisGetSampleLayerThickness
#region DataAnalysisLMGaussianCalc

        /// <summary>
        /// Gaussian fit handler. Its log lines use the name DataAnalysisLMGaussianCalc, not the
        /// method name, so a log search for LMGaussianCalc alone by method name needs that prefix
        /// in mind.
        /// </summary>
        private void LMGaussianCalc(Object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisLMGaussianCalc --->>>");
            Response response = null;
            Request request = e.Request;
            try
            {
                request = e.Request;
                // Both arrays go through reference casts. A null value passes through, while an
                // array of another element type, such as float[], throws InvalidCastException.
                double[] dXdata = (double[])(request.Parameters["dXdata"].GetValue());
                double[] dYdata = (double[])(request.Parameters["dYdata"].GetValue());
                // iPoints is unboxed as an exact Int32 and sent as given. This handler does not
                // compare it with the lengths of dXdata or dYdata. For example, arrays of 10
                // points with iPoints set to 8 reach the command unchanged.
                Int32 iPoints = (Int32)(request.Parameters["iPoints"].GetValue());
                

                // The arguments go to the three-parameter overload in X, Y, count order, and the
                // wait blocks until the fit command completes.
                ICommandResult cmdRes = LMGaussianCalc(dXdata,dYdata,iPoints).WaitForCompletion();
                if (cmdRes.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisLMGaussianCalc Failed,error code:{0}.---<<<",
                        new object[] { cmdRes.ErrorCode });
                    response = new Response(e.Request, ResponseCode.Error, cmdRes.ErrorCode);
                    Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.Complete, string.Empty);
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);

            }
            catch (Exception ex)
            {
                // A cast failure on any of the three parameters also ends up here, before any
                // command is issued. It is logged under the same DataAnalysisLMGaussianCalc name
                // as the traces.
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisLMGaussianCalc Failed.{0}---<<<", new object[] { ex.Message });
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                Cimetrix.Library.ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.PeripheralProxy,
                Name, "DataAnalysisLMGaussianCalc ---<<<");
        }

        

 #endregion //End of DataAnalysisLMGaussianCalc


#endregion //End of Code for supporting Analysis command.

    }
}
