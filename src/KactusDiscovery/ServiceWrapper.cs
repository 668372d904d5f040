using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the WCF channel to the application server at net.tcp://host:port/. The contract
    /// requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The factory's own channel, so callers can cast it to IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
