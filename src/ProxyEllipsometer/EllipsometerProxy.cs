/*
 * Each handler below answers one request arriving through the notification relay. It logs entry,
 * reads any typed parameters from the request, and calls the command-returning overload of the
 * same name on this proxy. It blocks on WaitForCompletion, then posts a Response through the
 * NotificationClientService that ServiceLocator supplies. Three outcomes map to the response: a
 * failed command result gives ResponseCode.Error with the command's ErrorCode as text, an
 * exception thrown inside the try gives Error with the text "1", and success gives OK with an
 * empty string. Because the waits are synchronous, the thread raising each request is held until
 * the device command finishes.
 */
using Cimetrix.CimControlFramework.Common;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Notifications;

using TALTALOR.Common.Logging;
using TALTALOR.Common.Equipment;
using Cimetrix.Library;
using System.Diagnostics;

namespace TALTALOR.PeripheralProxy
{
    public partial class EllipsometerProxy : BaseSE
    {
        #region NotificationRelay call functions

        /// <summary>
        /// Handles the simulate-spectrum request, which carries no parameters; the Response
        /// constructor here takes only the request, a code and a string, so the caller learns pass
        /// or fail but receives no spectrum data through this reply.
        /// </summary>
        private void DataAnalysisGetSimulateSpectrum(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSimulateSpectrum --->>>");

            Request request = e.Request;
            try
            {
                // WaitForCompletion blocks here until the command ends; a failure reported by the
                // command is read from cmdResult.Failed, while anything thrown along the way falls
                // to the catch below.
                ICommandResult cmdResult = DataAnalysisGetSimulateSpectrum().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSimulateSpectrum Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    // The command's ErrorCode travels to the requester as the response text, so
                    // the caller sees the command's own code rather than the generic "1" used in
                    // the catch.
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    // Returning here skips the closing debug log at the end of the method, so a
                    // failed run leaves the error line as its only exit marker.
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSimulateSpectrum Failed.{0}---<<<", ex.Message);
                // Every exception is collapsed into the error text "1", and ex.Message reaches
                // only the log; if PostResponse inside the try was what threw, this path attempts
                // another post for the same request.
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSimulateSpectrum ---<<<");
        }

        /// <summary>
        /// Same pattern as the handler above, but it first reads an integer from the request
        /// parameter named iLayerMaterial and forwards it unchanged to the command overload; no
        /// range check happens at this level.
        /// </summary>
        private void DataAnalysisGetSampleLayerMaterial(object sender, RequestPostedEventArgs e)
        {
            Response response = null;
            Request request = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleLayerMaterial --->>>");

            request = e.Request;
            try
            {
                // The cast unboxes whatever GetValue returns; if the parameter holds a value of
                // another type, such as a long or a string, the cast throws InvalidCastException
                // and the catch answers with error "1" without the command ever running.
                int iLayerMaterial = (int)request.Parameters["iLayerMaterial"].GetValue();
                ICommandResult cmdResult = DataAnalysisGetSampleLayerMaterial(iLayerMaterial).WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayerMaterial Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleLayerMaterial Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleLayerMaterial ---<<<");
        }

        /// <summary>
        /// Parameterless substrate-material query; it follows the same post-a-response pattern and
        /// differs from the ambient-material handler below only in which command overload it calls.
        /// </summary>
        private void DataAnalysisGetSampleSubstrateMaterial(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleSubstrateMaterial --->>>");

            Request request = e.Request;
            try
            {
                // Nothing is read from the request here, so any parameters the caller sends are
                // ignored.
                ICommandResult cmdResult = DataAnalysisGetSampleSubstrateMaterial().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleSubstrateMaterial Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleSubstrateMaterial Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleSubstrateMaterial ---<<<");
        }

        /// <summary>
        /// Parameterless ambient-material query with the same error mapping: a command failure
        /// carries its ErrorCode, and an exception carries "1".
        /// </summary>
        private void DataAnalysisGetSampleAmbientMaterial(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleAmbientMaterial --->>>");

            Request request = e.Request;
            try
            {
                // As in the other handlers, this call holds the calling thread until the command
                // completes, so the reply is delayed by the full command duration.
                ICommandResult cmdResult = DataAnalysisGetSampleAmbientMaterial().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleAmbientMaterial Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetSampleAmbientMaterial Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetSampleAmbientMaterial ---<<<");
        }

        /// <summary>
        /// Reads an integer from the parameter iLayerConstant and passes it to the command
        /// overload; a value that fails the int cast is reported through the catch branch with "1",
        /// not as a command failure with an ErrorCode.
        /// </summary>
        private void DataAnalysisGetLayerMaterialConstant(object sender, RequestPostedEventArgs e)
        {
            Response response = null;
            Request request = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetLayerMaterialConstant --->>>");

            request = e.Request;
            try
            {
                // Example: a request whose iLayerConstant holds a boxed int 2 leads to
                // DataAnalysisGetLayerMaterialConstant(2), while a boxed double 2.0 throws at the
                // cast and the command is never issued.
                int iLayerConstant = (int)request.Parameters["iLayerConstant"].GetValue();
                ICommandResult cmdResult = DataAnalysisGetLayerMaterialConstant(iLayerConstant).WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetLayerMaterialConstant Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DataAnalysisGetLayerMaterialConstant Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "DataAnalysisGetLayerMaterialConstant ---<<<");
        }

        /// <summary>
        /// Handles the terminate request; the OK response is posted only after the terminate
        /// command has completed, so the requester learns the outcome rather than merely that the
        /// command was started.
        /// </summary>
        private void EllipsometerTerminate(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "EllipsometerTerminate --->>>");

            Request request = e.Request;
            try
            {
                // A failed terminate is reported with the command's ErrorCode and returns early,
                // which leaves the exit debug line unwritten.
                ICommandResult cmdResult = EllipsometerTerminate().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerTerminate Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "EllipsometerTerminate Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "EllipsometerTerminate ---<<<");
        }

        /// <summary>
        /// Requests the library listing; unlike most handlers here it keeps no local copy of the
        /// request and builds each Response directly from e.Request.
        /// </summary>
        private void OCDLibraryList(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Debug, Name, "OCDLibraryList ---<<<");

            Response response = null;
            try
            {
                // A failed result posts an error with the command's ErrorCode and returns early;
                // an exception anywhere in this block posts error "1" instead.
                ICommandResult cmdResult = OCDLibraryList().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "OCDLibraryList Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "OCDLibraryList Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.WriteIfEnabled(LogCategory.Debug, Name, "OCDLibraryList ---<<<");
        }

        /// <summary>
        /// Lists recipes; the listing itself is not placed in the Response, which carries only the
        /// OK code and an empty string on success.
        /// </summary>
        private void ListRecipes(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "ListRecipes --->>>");

            Request request = e.Request;
            try
            {
                // The handler waits for the listing command to finish before replying, so the OK
                // posted below means the command completed, not just that it was accepted.
                ICommandResult cmdResult = ListRecipes().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "ListRecipes Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    Log.WriteIfEnabled(LogCategory.Error, Name, "ListRecipes Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "ListRecipes Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            // The exit line is written with Log.Write rather than WriteIfEnabled; it is reached
            // after success or after the catch, but not after the early return on a failed
            // command.
            Log.Write(LogCategory.Debug, Name, "ListRecipes ---<<<");
        }

        /// <summary>
        /// Loads the recipe whose name arrives in the parameter RecipeName; the name is passed
        /// as-is to the command overload, and no check of the name is made at this level.
        /// </summary>
        private void LoadRecipe(object sender, RequestPostedEventArgs e)
        {
            Response response = null;
            Request request = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "LoadRecipe --->>>");

            request = e.Request;
            try
            {
                // A string cast succeeds on null, so a parameter holding null reaches LoadRecipe
                // as null; a non-string value throws InvalidCastException and is answered with
                // error "1".
                string recipeName = (string)request.Parameters["RecipeName"].GetValue();
                ICommandResult cmdResult = LoadRecipe(recipeName).WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "LoadRecipe Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    Log.WriteIfEnabled(LogCategory.Error, Name, "LoadRecipe Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    return;
                }

                // OK is posted only once the load command has completed, so a requester that waits
                // for this reply can follow it with RunRecipe knowing the load step has finished.
                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "LoadRecipe Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.Write(LogCategory.Debug, Name, "LoadRecipe ---<<<");
        }

        /// <summary>
        /// Status request handler; only the pass or fail outcome of the status command goes back to
        /// the requester, encoded in the response code and text.
        /// </summary>
        private void Status(object sender, RequestPostedEventArgs e)
        {
            Response response = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "Status --->>>");

            Request request = e.Request;
            try
            {
                // The status command is awaited synchronously like the others, so a slow status
                // query holds the calling thread for its full duration.
                ICommandResult cmdResult = Status().WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "Status Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    Log.WriteIfEnabled(LogCategory.Error, Name, "Status Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Status Failed.{0}---<<<", ex.Message);
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            Log.Write(LogCategory.Debug, Name, "Status ---<<<");
        }

        /// <summary>
        /// Runs the recipe named in the parameter RecipeName, the same key LoadRecipe reads, so a
        /// requester sends an identical parameter shape to both handlers.
        /// </summary>
        private void RunRecipe(object sender, RequestPostedEventArgs e)
        {
            Response response = null;
            Request request = null;

            Log.WriteIfEnabled(LogCategory.Debug, Name, "RunRecipe --->>>");

            request = e.Request;
            try
            {
                // As in LoadRecipe, a null value passes the string cast and is forwarded, while
                // any non-string value ends in the catch with error "1".
                string recipeName = (string)request.Parameters["RecipeName"].GetValue();
                // WaitForCompletion blocks for the whole recipe run, so the reply to the requester
                // is delayed until the run finishes or fails.
                ICommandResult cmdResult = RunRecipe(recipeName).WaitForCompletion();
                if (cmdResult.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "RunRecipe Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    // A failed run hands its ErrorCode back as the response text, letting the
                    // requester tell command failures apart from the generic "1" posted for
                    // exceptions.
                    response = new Response(e.Request, ResponseCode.Error, cmdResult.ErrorCode);
                    ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                    Log.WriteIfEnabled(LogCategory.Error, Name, "RunRecipe Failed,error code:{0}.---<<<", cmdResult.ErrorCode);
                    return;
                }

                response = new Response(e.Request, ResponseCode.OK, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            catch (System.Exception ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "RunRecipe Failed.{0}---<<<", ex.Message);
                // Any exception, whether from reading the parameter, running the command or
                // posting the reply, ends here with error text "1", and its message is kept only
                // in the log.
                response = new Response(e.Request, ResponseCode.Error, 1.ToString());
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }

            // Written on success and after the catch alike, so the log shows the run ending even
            // when an exception was answered with an error.
            Log.Write(LogCategory.Debug, Name, "RunRecipe ---<<<");
        }
        #endregion
    }
}
