// Stand-in for the application server, which is not part of this repository: it hosts the
// library's own IKNmDouenWCF contract on net.tcp and answers every operation from its input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmDouenBD.ServiceReference;

namespace KNmDouenWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmDouenWCF
    {
        /// <summary>
        /// Provider name to the data last applied to it, shared by all sessions.
        /// </summary>
        static readonly ConcurrentDictionary<string, object> providers = new ConcurrentDictionary<string, object>();

        string user;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Open(port);
            Console.WriteLine("KNmDouenWCF listening at " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer), new Uri("net.tcp://localhost:" + port + "/KNmDouenWCF"));
            host.AddServiceEndpoint(typeof(IKNmDouenWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        void CheckLogin()
        {
            if (user == null) throw new FaultException("Not logged in: call ProgramLogin first");
        }

        object Stored(string ProviderName)
        {
            CheckLogin();
            object data;
            if (!providers.TryGetValue(ProviderName, out data)) throw new FaultException("unknown provider " + ProviderName);
            return data;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "A user is required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object data = Stored(ProviderName);
            RecsOut = 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Stored(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText + " " + Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            pDataOUT = pArrPrograma.Select(code => (object)Path.Combine(folder, code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("GenerarRMT " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "An SQL sentence is required";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
