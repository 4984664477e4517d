/*
 * Runs KNmDouen's operations, each test through its own logged-in Session, and checks what the
 * stub server sends back. The stub's replies are echoes, joins and counts of the input. Provider
 * data lives in the server's static dictionary, so every session in the run shares it. Faults
 * raised by the server are expected to reach the test as COMException carrying the fault text.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDouenBD.Tests
{
    public class JobTests
    {
        [Fact]
        public void ProviderData()
        {
            using (Session session = new Session())
            {
                KNmDouen client = session.Client;
                int errorCount, recsOut;
                object ownerData = "";
                // The stub answers null here, and the test expects DBNull.Value, so the client is
                // expected to turn a null reply into DBNull.
                Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Orders", "order 7", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);

                object parameters = 5;
                // parameters goes in as 5 and is expected back as an empty string, even though the
                // stub's AS_GetRecords leaves its Params alone.
                Assert.Equal("order 7", client.AS_GetRecords("Orders", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal("", parameters);

                // The list joins every provider that any test has applied, so this checks Contains
                // rather than Equal.
                Assert.Contains("Orders", ((string)client.AS_GetProviderNames()).Split(','));
                // The stub answers AS_GetParams with the same stored data as AS_GetRecords.
                Assert.Equal("order 7", client.AS_GetParams("Orders", ref ownerData));

                // No test applies Nowhere, so the server's lookup faults with unknown provider
                // Nowhere.
                COMException unknown = Assert.Throws<COMException>(() => client.AS_GetRecords("Nowhere", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Contains("unknown provider", unknown.Message);

                // The stub joins Data with commas. DBNull.Value is expected to arrive as a single
                // empty item, so its join gives an empty string, and a two-item array gives a,b.
                Assert.Equal("", client.AS_DataRequest("Orders", DBNull.Value));
                Assert.Equal("a,b", client.AS_DataRequest("Orders", new object[] { "a", "b" }));
                Assert.Equal("row 3", client.AS_RowRequest("Orders", "row 3", 0, ref ownerData));

                object executeParams = "p1";
                // AS_Execute answers nothing, so the test reads what the in-process server writes
                // to the console: the provider, the command text and the parameters, separated by
                // spaces.
                Assert.Contains("AS_Execute Orders delete p1", Session.ServerConsole(() => client.AS_Execute("Orders", "delete", ref executeParams, ref ownerData)));
            }
        }

        [Fact]
        public void ServerDate()
        {
            using (Session session = new Session())
            {
                // The client and the server share this machine's clock, so a window of one minute
                // on either side is enough.
                Assert.InRange(session.Client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void GenericSendsItsItemsAndDBNullAsOneEmptyItem()
        {
            using (Session session = new Session())
            {
                object dataOut;
                // The stub echoes the input and returns its length, so two items give 2.
                Assert.Equal(2, session.Client.Generic(new object[] { "x", 4 }, out dataOut));
                Assert.Equal(new object[] { "x", 4 }, (object[])dataOut);

                // DBNull.Value is expected to be sent as one empty item, so the count is 1 and the
                // echo is a single empty string.
                Assert.Equal(1, session.Client.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void ProgramPaths()
        {
            using (Session session = new Session())
            {
                object dataOut;
                // The stub ignores the last three arguments and maps each code to its base folder
                // plus code.exe. Only the file names are checked, because the folder depends on
                // where the tests run.
                session.Client.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "A", "ana", out dataOut);
                object[] paths = (object[])dataOut;
                Assert.Equal(2, paths.Length);
                Assert.Equal("NM01.exe", Path.GetFileName((string)paths[0]));
                Assert.Equal("NM02.exe", Path.GetFileName((string)paths[1]));
            }
        }

        [Fact]
        public void ExitsCompanyAndRmtReachTheServer()
        {
            using (Session session = new Session())
            {
                KNmDouen client = session.Client;
                // Neither call answers anything, so their effect is read from the server's
                // console. The company items are joined with commas, giving 12,Norte.
                Assert.Contains("ActualizarSalidas NM01", Session.ServerConsole(() => client.ActualizarSalidas("NM01")));
                Assert.Contains("AsignaEmpresa 12,Norte", Session.ServerConsole(() => client.AsignaEmpresa(new object[] { 12, "Norte" })));
                // GenerarRMT answers with the number of items it was sent.
                Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void ExecuteSql()
        {
            using (Session session = new Session())
            {
                object dataOut;
                string error;
                Assert.Equal(0, session.Client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "select 1" }, (object[])dataOut);

                // An empty first item is refused with result 1 and an error text, while a
                // non-empty one is echoed back with 0.
                Assert.Equal(1, session.Client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }
    }
}
