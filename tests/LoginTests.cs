/*
 * Opens a session with no user and checks the login order. Any call before ProgramLogin faults
 * with Not logged in. An empty user gives 1 with error text, and a named user gives 0 and is
 * echoed back. Once the client is disposed, calls are expected to fail with a COMException that
 * names ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDouenBD.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ProgramLoginAnswersTheUserAndRefusesAnEmptyOne()
        {
            using (Session session = new Session(null))
            {
                COMException before = Assert.Throws<COMException>(() => session.Client.BuscarFechaServidor());
                Assert.Contains("Not logged in", before.Message);

                object dataOut;
                string error;
                Assert.Equal(1, session.Client.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
                Assert.NotEmpty(error);

                Assert.Equal(0, session.Client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);

                session.Client.Dispose();
                COMException after = Assert.Throws<COMException>(() => session.Client.BuscarFechaServidor());
                Assert.Contains("ObjectDisposedException", after.Message);
            }
        }
    }
}
