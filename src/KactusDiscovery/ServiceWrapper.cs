using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel to the application server at net.tcp://{host}:{port}/{name of T}.
    /// The factory is released when its channel is closed or aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            this.Channel = factory.CreateChannel();
            ((ICommunicationObject)this.Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
