using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel of contract T to net.tcp://valueA/valueB, where valueA is the
    /// server (host:port) and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);

            Channel = factory.CreateChannel();
        }
    }
}
