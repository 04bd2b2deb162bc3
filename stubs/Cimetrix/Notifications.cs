// Stand-in for Cimetrix CIMControlFramework: notification services, requests and responses.
using System;
using System.Collections.Generic;
using Cimetrix.Value;

namespace Cimetrix.CimControlFramework.Notifications
{
    public enum ResponseCode
    {
        Acknowledge,
        Complete,
        Failed,
        OK = Complete,
        FAILED = Failed,
        Error = Failed
    }

    public class Request
    {
        public Request(string component, string service, Dictionary<string, CxValue> parameters)
        {
            Component = component;
            Service = service;
            Parameters = parameters;
        }

        public string Component { get; private set; }
        public string Service { get; private set; }
        public Dictionary<string, CxValue> Parameters { get; private set; }
    }

    public class RequestPostedEventArgs : EventArgs
    {
        public RequestPostedEventArgs(Request request)
        {
            Request = request;
        }

        public Request Request { get; private set; }
    }

    public class Response
    {
        public Response(Request request, ResponseCode code, string errorCode)
            : this(request, code, errorCode, new Dictionary<string, string>())
        {
        }

        public Response(Request request, ResponseCode code, string errorCode, Dictionary<string, string> parameters)
        {
            Request = request;
            Code = code;
            ErrorCode = errorCode;
            Parameters = parameters;
        }

        public Request Request { get; private set; }
        public ResponseCode Code { get; private set; }
        public string ErrorCode { get; private set; }
        public Dictionary<string, string> Parameters { get; private set; }
    }

    public interface INotificationClientService
    {
        void RegisterService(string component, string service, string parameters, string description, EventHandler<RequestPostedEventArgs> handler);
        void PostResponse(Response response);

        /// <summary>
        /// Posts a request to the handler registered for its component and service, and returns the response that handler posted.
        /// </summary>
        Response PostRequest(Request request);
    }

    public class NotificationClientService : INotificationClientService
    {
        private readonly Dictionary<string, EventHandler<RequestPostedEventArgs>> mHandlers = new Dictionary<string, EventHandler<RequestPostedEventArgs>>();
        private readonly Dictionary<Request, Response> mResponses = new Dictionary<Request, Response>();

        public void RegisterService(string component, string service, string parameters, string description, EventHandler<RequestPostedEventArgs> handler)
        {
            mHandlers[component + "." + service] = handler;
        }

        public void PostResponse(Response response)
        {
            mResponses[response.Request] = response;
        }

        public Response PostRequest(Request request)
        {
            mHandlers[request.Component + "." + request.Service](this, new RequestPostedEventArgs(request));
            Response response = mResponses[request];
            mResponses.Remove(request);
            return response;
        }
    }
}
