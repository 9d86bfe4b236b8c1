using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel to the application server. valueA is the server's host and valueB
    /// its TCP port; the service is reached at net.tcp://{valueA}:{valueB}/{name of T}. The factory
    /// is released when its channel is closed or aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            this.Channel = factory.CreateChannel();
            ((ICommunicationObject)this.Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
