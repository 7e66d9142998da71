/*
 * Logon tests against the fixture's server. A good password opens a session in SessionManager, and
 * a wrong one yields the authentication failure code. Closing a session ends it both locally and
 * on the server, and a port with nothing listening yields a connection error code. Errors are
 * compared as the codes that ClientException.Convert gives.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.ServiceReference.TMSSys;
using Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class LogonTests
    {
        private readonly ServerFixture fixture;

        public LogonTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LogonOpensSessionAndWrongPasswordIsRefused()
        {
            string sessionId = fixture.Logon();
            Assert.NotNull(SessionManager.getInstance().getSession(sessionId));

            IList<Exception> errors;
            // Logs on with the fixture's port and a bad password; the first error carries the
            // code.
            ServerFixture.Logon(ServerFixture.Port, "wrong", out errors);
            Assert.Equal(ErrorCode.USR_AuthenticationFailure.Code, ClientException.Convert(errors[0]).Code);
        }

        [Fact]
        public void LogoutEndsSessionOnServer()
        {
            string sessionId = fixture.Logon();
            Session session = SessionManager.getInstance().getSession(sessionId);

            // Closing logs the session out on the server, so a client made from it is refused
            // there.
            SessionManager.getInstance().Close(sessionId);

            var client = session.CreateClient<ExplorerTimeMachineServiceClient>();
            Exception e = Assert.ThrowsAny<Exception>(() => client.GetAllSharePoints(sessionId));
            Assert.Equal(ErrorCode.USR_AuthenticationFailure.Code, ClientException.Convert(e).Code);
            // The session is also gone from the manager.
            Assert.Throws<KeyNotFoundException>(() => SessionManager.getInstance().getSession(sessionId));
        }

        [Fact]
        public void NothingListeningGivesConnectionCode()
        {
            // Port 0 lets the system pick a free port; stopping the listener leaves nothing
            // listening on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            IList<Exception> errors;
            ServerFixture.Logon(port, "secret", out errors);
            // Connection codes share a prefix, so only the start is compared.
            Assert.StartsWith(ErrorCode.ERROR_CODE_CONNECTION, ClientException.Convert(errors[0]).Code);
        }
    }
}
