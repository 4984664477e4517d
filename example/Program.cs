/*
 * Connects a KNmDouen client to the application server and service named by the first two
 * arguments and logs in with the next two. It then prints the server's date, applies an update to
 * provider Clients, reads its records back and prints the provider list, then disposes the client.
 */
using System;
using KNmDouenBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: Example.exe host:port service user password
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmDouen client = new KNmDouen();
            client.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // The result code and error text are only printed, so the run goes on even when login
            // is refused.
            int result = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

            int errorCount, recsOut;
            object ownerData = "", parameters = DBNull.Value;
            client.AS_ApplyUpdates("Clients", "stored text", 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + client.AS_GetRecords("Clients", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Console.WriteLine("AS_GetProviderNames: " + client.AS_GetProviderNames());

            client.Dispose();
        }
    }
}
