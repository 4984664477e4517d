/*
 * Restarts or replaces the stub host on the same port while a client stays connected, to check
 * what KNmDouen is expected to do when its channel is lost. Calls that retry are expected to log
 * in again on a new channel and succeed. An update or SQL statement whose reply was lost is
 * expected to surface as a COMException with the inactivity message and is not sent again. A
 * derived server counts its runs to show this.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDouenBD.ServiceReference;
using KNmDouenWCF;
using Xunit;

namespace KNmDouenBD.Tests
{
    public class ReconnectTests
    {
        [Fact]
        public void CallsThatRetryLogInAgainOnANewChannel()
        {
            using (Session session = new Session())
            {
                int errorCount, recsOut;
                object ownerData = "", parameters = DBNull.Value;
                // The stub keeps provider data in a static dictionary, so the value stored here
                // outlives the host that is restarted below in the same process.
                session.Client.AS_ApplyUpdates("Retried", "kept", 0, out errorCount, ref ownerData);

                session.Host.Close();
                // The reopened host starts its new sessions with no user, so the read that follows
                // succeeds only if the client logs in again on a new channel before retrying.
                session.Host = AppServer.Open(session.Port);

                Assert.Equal("kept", session.Client.AS_GetRecords("Retried", -1, out recsOut, 0, null, ref parameters, ref ownerData));

                session.Host.Close();
                session.Host = AppServer.Open(session.Port);

                // A timed out statement is reported, not repeated; the next one runs on the new channel.
                object dataOut;
                string error;
                COMException timedOut = Assert.Throws<COMException>(() => session.Client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                Assert.Contains("El tiempo de inactividad ha sido superado", timedOut.Message);
                // The new host has no login for this client, so the 0 from this second call shows
                // that the client logged in again after the failure.
                Assert.Equal(0, session.Client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            }
        }

        /// <summary>
        /// Runs each update and statement, then drops the link before it answers.
        /// </summary>
        public class ServerThatDropsTheReply : AppServer, IKNmDouenWCF
        {
            /// <summary>
            /// Static because each session gets its own server instance, so the test resets the
            /// count and reads it through the type.
            /// </summary>
            public static int Runs;

            /// <summary>
            /// The class names IKNmDouenWCF again, so the interface maps to these new methods, and
            /// WCF dispatches to them instead of the base ones.
            /// </summary>
            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                Runs++;
                object response = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // The update is already stored when the channel is aborted, so the client sees a
                // lost link for work that the server did.
                OperationContext.Current.Channel.Abort();
                return response;
            }

            public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Runs++;
                int response = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
                OperationContext.Current.Channel.Abort();
                return response;
            }
        }

        [Fact]
        public void AnUpdateOrStatementTheServerRanIsNotSentAgainAfterATimeout()
        {
            using (Session session = new Session())
            {
                session.Host.Close();
                // Hosted by hand because AppServer.Open always hosts AppServer. Using the same
                // address keeps the client's settings valid.
                session.Host = new ServiceHost(typeof(ServerThatDropsTheReply), new Uri("net.tcp://localhost:" + session.Port + "/KNmDouenWCF"));
                session.Host.AddServiceEndpoint(typeof(IKNmDouenWCF), new NetTcpBinding(SecurityMode.None), "");
                session.Host.Open();
                // The client is pointed at the address again and logs in, because the replacement
                // host holds no session for it.
                session.Client.Set_Appserver("localhost:" + session.Port, "KNmDouenWCF");
                object dataOut;
                string error;
                session.Client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error);

                int errorCount;
                object ownerData = "";
                ServerThatDropsTheReply.Runs = 0;
                Assert.Throws<COMException>(() => session.Client.AS_ApplyUpdates("Once", "delta", 0, out errorCount, ref ownerData));
                // A single run shows that the update was not sent again after its reply was lost.
                Assert.Equal(1, ServerThatDropsTheReply.Runs);

                Assert.Throws<COMException>(() => session.Client.EjecutarSQL(new object[] { "insert" }, out dataOut, out error));
                // The statement adds exactly one more run.
                Assert.Equal(2, ServerThatDropsTheReply.Runs);
            }
        }

        [Fact]
        public void ALostLinkReportsTheInactivityMessage()
        {
            // Under Mono only the first call on a lost link sees it as such, so each case has its own.
            using (Session session = new Session())
            {
                session.Host.Close();
                // The host stays closed, so the date query is expected to fail with the inactivity
                // message rather than retry.
                COMException lost = Assert.Throws<COMException>(() => session.Client.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
            }
            using (Session session = new Session())
            {
                session.Host.Close();
                object dataOut;
                string error;
                // Login on a lost link is expected to report it through the error text, with
                // result 0, instead of throwing.
                Assert.Equal(0, session.Client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }
    }
}
