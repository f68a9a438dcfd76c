// Stand-in for the back-end WCF service of contract IKBeSolicWCF, which can't be had here. It
// speaks what NetTcpBinding(SecurityMode.None) sends, on 127.0.0.1 and the given port, and
// answers each call by the rules of KBeSolicService. One connection is one session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KBeSolicBD.ServiceReference;

namespace KBeSolicServer
{
    public class Server
    {
        private const string Namespace = "http://kactus";
        private static readonly Type[] KnownTypes = { typeof(object[]) };
        private static readonly BufferManager Buffers = BufferManager.CreateBufferManager(0, int.MaxValue);

        private readonly int port;
        private TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <summary>
        /// Rows of each provider, shared by all sessions for the life of the server.
        /// </summary>
        private readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        public Server(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Connections that are open now, one for each session.
        /// </summary>
        public int Connections
        {
            get { lock (clients) { return clients.Count; } }
        }

        public static void Main(string[] args)
        {
            new Server(int.Parse(args[0])).Start();
            Console.WriteLine("net.tcp://127.0.0.1:" + args[0] + "/IKBeSolicWCF (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start(listener);
        }

        /// <summary>
        /// Stops listening and closes the open connections.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        private void Accept(object current)
        {
            try
            {
                while (true)
                {
                    TcpClient client = ((TcpListener)current).AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException)
            {
                // Stop ended the listener.
            }
        }

        /// <summary>
        /// Reads the framing records of one connection and answers each envelope.
        /// </summary>
        private void Serve(object state)
        {
            TcpClient client = (TcpClient)state;
            KBeSolicService service = new KBeSolicService(providers);
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            try
            {
                Stream stream = client.GetStream();
                while (true)
                {
                    switch (stream.ReadByte())
                    {
                        case 0x00: // version
                            Read(stream, 2);
                            break;
                        case 0x01: // mode
                        case 0x03: // known encoding
                            Read(stream, 1);
                            break;
                        case 0x02: // via
                            // The via is read and dropped, so any service name in the address
                            // reaches this service; a WCF net.tcp listener matches the via against
                            // its endpoints and answers one it does not host with a fault record.
                            Read(stream, ReadSize(stream));
                            break;
                        case 0x0C: // preamble end
                            stream.WriteByte(0x0B);
                            break;
                        case 0x06: // sized envelope
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(Read(stream, ReadSize(stream))), Buffers);
                            ArraySegment<byte> reply = encoder.WriteMessage(Dispatch(service, request), int.MaxValue, Buffers);
                            stream.WriteByte(0x06);
                            int size = reply.Count;
                            for (; size >= 0x80; size >>= 7)
                            {
                                stream.WriteByte((byte)(size | 0x80));
                            }
                            stream.WriteByte((byte)size);
                            stream.Write(reply.Array, reply.Offset, reply.Count);
                            break;
                        case 0x07: // end
                            stream.WriteByte(0x07);
                            return;
                        default: // closed by the client
                            return;
                    }
                }
            }
            catch (Exception)
            {
                // Stop or the client dropped the connection.
            }
            finally
            {
                client.Close();
                lock (clients)
                {
                    clients.Remove(client);
                }
            }
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer);
            return buffer;
        }

        /// <summary>
        /// Sizes are 7-bit groups, low first, with the high bit set on all but the last byte.
        /// </summary>
        private static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte next = Read(stream, 1)[0];
                size |= (next & 0x7F) << shift;
                if (next < 0x80)
                {
                    return size;
                }
            }
        }

        /// <summary>
        /// Calls the operation whose Action is the request's, and answers with its result and its
        /// out and ref parameters, or with a fault carrying the service's error text.
        /// </summary>
        private static Message Dispatch(KBeSolicService service, Message request)
        {
            // An Action that matches no operation makes First throw outside the try below, so
            // Serve's catch closes the connection without a reply; a WCF service answers such a
            // request with an ActionNotSupported fault.
            MethodInfo method = typeof(IKBeSolicWCF).GetMethods()
                .First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == request.Headers.Action);
            object[] args = new object[method.GetParameters().Length];
            ParameterInfo[] inputs = method.GetParameters().Where(p => !p.IsOut).ToArray();
            XmlDictionaryReader reader = request.GetReaderAtBodyContents();
            reader.ReadStartElement(method.Name, Namespace);
            foreach (ParameterInfo parameter in inputs)
            {
                args[parameter.Position] = Serializer(parameter).ReadObject(reader);
            }
            Console.WriteLine(method.Name + "(" + string.Join(", ", inputs.Select(p => Show(args[p.Position]))) + ")");

            Message reply;
            try
            {
                if (method.Name != "ProgramLogin" && !service.LoggedIn)
                {
                    throw new FaultException("Sesion no iniciada");
                }
                object result = method.Invoke(service, args);
                reply = Message.CreateMessage(request.Version, method.GetCustomAttribute<OperationContractAttribute>().ReplyAction,
                    new ResponseWriter(method, result, args));
            }
            catch (Exception e)
            {
                // The message of any exception becomes the fault reason here; a WCF service by
                // default passes on only a FaultException's text and sends a generic reason for
                // other exceptions unless IncludeExceptionDetailInFaults is set.
                string reason = (e is TargetInvocationException ? e.InnerException : e).Message;
                reply = Message.CreateMessage(request.Version, new FaultCode("Sender"), reason, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        private static DataContractSerializer Serializer(ParameterInfo parameter)
        {
            Type type = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
            return new DataContractSerializer(type, parameter.Name, Namespace, KnownTypes);
        }

        private static string Show(object value)
        {
            return value is object[] array ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);
        }

        /// <summary>
        /// Body of a reply: Name + "Response" holding Name + "Result" (unless void), then each out
        /// and ref parameter in order.
        /// </summary>
        private class ResponseWriter : BodyWriter
        {
            private readonly MethodInfo method;
            private readonly object result;
            private readonly object[] args;

            public ResponseWriter(MethodInfo method, object result, object[] args) : base(true)
            {
                this.method = method;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(method.Name + "Response", Namespace);
                if (method.ReturnType != typeof(void))
                {
                    new DataContractSerializer(method.ReturnType, method.Name + "Result", Namespace, KnownTypes).WriteObject(writer, result);
                }
                foreach (ParameterInfo parameter in method.GetParameters().Where(p => p.ParameterType.IsByRef))
                {
                    Serializer(parameter).WriteObject(writer, args[parameter.Position]);
                }
                writer.WriteEndElement();
            }
        }
    }
}
