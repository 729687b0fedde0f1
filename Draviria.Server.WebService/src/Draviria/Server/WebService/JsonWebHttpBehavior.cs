using System;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

using Draviria.WebServices.Common;

namespace Draviria.Server.WebService
{
    /// <summary>
    /// The web behaviour of the service endpoints, with two mends that make Mono's WCF answer as
    /// WCF on Windows does: a WrappedRequest JSON body binds each member to the parameter of its
    /// name, and a fault answers its detail as JSON with the status and headers that the
    /// operation set (HIJSONFAULT among them). Any other failure of an operation answers the same
    /// way, status 500.
    /// </summary>
    public class JsonWebHttpBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            IDispatchMessageFormatter formatter = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            WebInvokeAttribute invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (invoke != null && invoke.BodyStyle == WebMessageBodyStyle.WrappedRequest)
            {
                return new WrappedJsonRequestFormatter(operationDescription, formatter);
            }
            return formatter;
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new JsonFaultErrorHandler());
        }

        /// <summary>
        /// Reads the JSON body once, as an object whose members are the parameters by name; a
        /// member that is not sent leaves its parameter at its default.
        /// </summary>
        private sealed class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private readonly OperationDescription operation;
            private readonly IDispatchMessageFormatter inner;

            public WrappedJsonRequestFormatter(OperationDescription operation, IDispatchMessageFormatter inner)
            {
                this.operation = operation;
                this.inner = inner;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                MessagePartDescriptionCollection parts = operation.Messages[0].Body.Parts;
                foreach (MessagePartDescription part in parts)
                {
                    parameters[part.Index] = part.Type.IsValueType ? Activator.CreateInstance(part.Type) : null;
                }
                if (message.IsEmpty)
                {
                    return;
                }
                using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
                {
                    reader.ReadStartElement("root");
                    while (reader.IsStartElement())
                    {
                        MessagePartDescription part = parts.FirstOrDefault(p => p.Name == reader.LocalName);
                        if (part == null)
                        {
                            reader.Skip();
                            continue;
                        }
                        parameters[part.Index] = new DataContractJsonSerializer(part.Type, part.Name).ReadObject(reader, false);
                    }
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return inner.SerializeReply(messageVersion, parameters, result);
            }
        }

        /// <summary>
        /// Answers every failure as JSON: a WebServiceFaultException fault with the status and
        /// headers that the operation set, anything else as a fault built from its message.
        /// </summary>
        private sealed class JsonFaultErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                WebOperationContext context = WebOperationContext.Current;
                var raised = error as FaultException<WebServiceFaultException>;
                if (raised == null)
                {
                    try
                    {
                        WebServiceFaultExceptionHandler.HandleAndThrowFaultException(context, 0, error.Message, error.GetType().ToString());
                    }
                    catch (FaultException<WebServiceFaultException> handled)
                    {
                        raised = handled;
                    }
                }

                fault = context.CreateJsonResponse(raised.Detail);
                fault.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                var response = new HttpResponseMessageProperty { StatusCode = context.OutgoingResponse.StatusCode };
                foreach (string name in context.OutgoingResponse.Headers.AllKeys)
                {
                    response.Headers[name] = context.OutgoingResponse.Headers[name];
                }
                response.Headers[HttpResponseHeader.ContentType] = "application/json";
                fault.Properties[HttpResponseMessageProperty.Name] = response;
            }
        }
    }
}
