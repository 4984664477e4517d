using System;
using System.Runtime.InteropServices;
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
                session.Client.AS_ApplyUpdates("Retried", "kept", 0, out errorCount, ref ownerData);

                session.Host.Close();
                session.Host = AppServer.Open(session.Port);

                Assert.Equal("kept", session.Client.AS_GetRecords("Retried", -1, out recsOut, 0, null, ref parameters, ref ownerData));

                session.Host.Close();
                session.Host = AppServer.Open(session.Port);

                object dataOut;
                string error;
                Assert.Equal(0, session.Client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            }
        }

        [Fact]
        public void ALostLinkReportsTheInactivityMessage()
        {
            // Under Mono only the first call on a lost link sees it as such, so each case has its own.
            using (Session session = new Session())
            {
                session.Host.Close();
                COMException lost = Assert.Throws<COMException>(() => session.Client.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
            }
            using (Session session = new Session())
            {
                session.Host.Close();
                object dataOut;
                string error;
                Assert.Equal(0, session.Client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }
    }
}
