// Stand-in for VAIO Care's WCF helper: a service of the agent on a named pipe of this machine.
using System.ServiceModel;

namespace VAIOCareToolkit.WcfHelper
{
    public class AgentWcfHost<TService, TContract> : ServiceHost
    {
        public AgentWcfHost()
            : base(typeof(TService))
        {
            AddServiceEndpoint(typeof(TContract), new NetNamedPipeBinding(), EndpointAddress().Uri);
        }

        public static EndpointAddress EndpointAddress()
        {
            return new EndpointAddress("net.pipe://localhost/VAIOCare/" + typeof(TService).Name);
        }
    }
}
