/*
 * Replaces the WCF message formatter of the operation it marks, on both the client proxy and the
 * service dispatcher. The formatter wraps the values in one body element named after the operation
 * and writes each value with NetDataContractSerializer, which records its CLR type. It reads the
 * values back in the same order. Requests carry the inputs; replies carry the return value first,
 * followed by the out values, which is the order the client side splits them in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Serializes an operation's messages with the NetDataContractSerializer, which writes the CLR
    /// type of each value, so interface-typed tasks and exceptions cross the wire as themselves.
    /// Both ends must share the assemblies of the types sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NetDataContractFormatAttribute : Attribute, IOperationBehavior
    {
        public void AddBindingParameters(OperationDescription description, BindingParameterCollection parameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription description, ClientOperation proxy)
        {
            // The same formatter class serves the client here and the service below, so both ends
            // read and write the same layout.
            proxy.Formatter = new NetDataContractMessageFormatter(description);
        }

        public void ApplyDispatchBehavior(OperationDescription description, DispatchOperation dispatch)
        {
            dispatch.Formatter = new NetDataContractMessageFormatter(description);
        }

        public void Validate(OperationDescription description)
        {
        }

        /// <summary>
        /// The body is one element named after the operation (with "Response" for the reply)
        /// holding each value as written by the NetDataContractSerializer: the inputs for a
        /// request, the return value and then the out values for a reply.
        /// </summary>
        private class NetDataContractMessageFormatter : IClientMessageFormatter, IDispatchMessageFormatter
        {
            private readonly OperationDescription _operation;

            public NetDataContractMessageFormatter(OperationDescription operation)
            {
                _operation = operation;
            }

            private string Namespace
            {
                get { return _operation.DeclaringContract.Namespace; }
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                // Messages[0] holds the request action; the reply below uses Messages[1].
                return Message.CreateMessage(messageVersion, _operation.Messages[0].Action,
                    new ValuesBodyWriter(_operation.Name, Namespace, parameters));
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                // The values are copied in their wire order, so parameters must have room for
                // every value read.
                ReadValues(message).CopyTo(parameters, 0);
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                // The return value goes first and is followed by the parameters, matching the
                // split in DeserializeReply.
                var values = new List<object> { result };
                values.AddRange(parameters);
                return Message.CreateMessage(messageVersion, _operation.Messages[1].Action,
                    new ValuesBodyWriter(_operation.Name + "Response", Namespace, values.ToArray()));
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                object[] values = ReadValues(message);
                // Skips the return value at index 0 and copies no more than parameters can hold.
                // For example, values [r, a, b] with two parameters become a and b, and r is
                // returned.
                Array.Copy(values, 1, parameters, 0, Math.Min(parameters.Length, values.Length - 1));
                return values[0];
            }

            private static object[] ReadValues(Message message)
            {
                var values = new List<object>();
                using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
                {
                    // This must be read before ReadStartElement, because the reader then moves
                    // past the element. An empty wrapper gives an empty array.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.ReadStartElement();
                    if (!isEmpty)
                    {
                        var serializer = new NetDataContractSerializer();
                        // MoveToContent skips whitespace, and the loop stops at the wrapper's end
                        // element.
                        while (reader.MoveToContent() == XmlNodeType.Element)
                        {
                            // Passing false means the element name is not checked against an
                            // expected name.
                            values.Add(serializer.ReadObject(reader, false));
                        }
                        reader.ReadEndElement();
                    }
                }
                return values.ToArray();
            }
        }

        private class ValuesBodyWriter : BodyWriter
        {
            private readonly string _name;
            private readonly string _namespace;
            private readonly object[] _values;

            public ValuesBodyWriter(string name, string ns, object[] values)
                : base(true)
            {
                _name = name;
                _namespace = ns;
                _values = values;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                // Each value is written as its own child element inside the wrapper.
                writer.WriteStartElement(_name, _namespace);
                var serializer = new NetDataContractSerializer();
                foreach (object value in _values)
                {
                    serializer.WriteObject(writer, value);
                }
                writer.WriteEndElement();
            }
        }
    }
}
