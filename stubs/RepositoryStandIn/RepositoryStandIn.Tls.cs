// The https face of the repository stand-in (see RepositoryStandIn.cs): the installer's custom actions (002) and the
// setup tools reach the repository only at https://<host>/repository/..., so TLS with a given certificate is served on
// another loopback port and each connection is passed on to the plain http listener.
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace WellaNor.Repository.StandIn
{
    public sealed partial class RepositoryStandIn
    {
        private TcpListener tlsListener;

        /// <summary>https://127.0.0.1:port/ once <see cref="StartTls"/> ran.</summary>
        public Uri TlsAddress { get; private set; }

        /// <summary>Serves TLS with the certificate (with its key) on a free loopback port; returns <see cref="TlsAddress"/>.</summary>
        public Uri StartTls(X509Certificate2 certificate)
        {
            tlsListener = new TcpListener(IPAddress.Loopback, 0);
            tlsListener.Start();
            TlsAddress = new Uri("https://127.0.0.1:" + ((IPEndPoint)tlsListener.LocalEndpoint).Port + "/");
            var accepting = tlsListener;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await accepting.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    var forwarding = Task.Run(async () =>
                    {
                        using (client)
                        using (var tls = new SslStream(client.GetStream()))
                        using (var backend = new TcpClient())
                        {
                            await tls.AuthenticateAsServerAsync(certificate, false, SslProtocols.Tls12, false);
                            await backend.ConnectAsync(IPAddress.Loopback, BaseAddress.Port);
                            var plain = backend.GetStream();
                            await Task.WhenAny(tls.CopyToAsync(plain), plain.CopyToAsync(tls));
                        }
                    });
                }
            });
            return TlsAddress;
        }

        /// <summary>Main's "--tls pfxFile password": starts the https face and prints its address.</summary>
        private static void StartTlsOption(RepositoryStandIn server, string[] args)
        {
            int option = Array.IndexOf(args, "--tls");
            if (option >= 0 && option + 2 < args.Length)
            {
                var certificate = new X509Certificate2(args[option + 1], args[option + 2]);
                Console.WriteLine(server.StartTls(certificate) + " (https, thumbprint " + certificate.Thumbprint + ")");
            }
        }

        private void StopTls()
        {
            if (tlsListener != null) { tlsListener.Stop(); tlsListener = null; }
        }
    }
}
