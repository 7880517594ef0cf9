// Stand-in for VAIO Care's toolkit: the WCF hosts that modules open in the agent, by name.
using System.Collections.Generic;
using System.ServiceModel;

namespace VAIOCareToolkit.App
{
    public class WcfHostRegistry : Dictionary<string, ICommunicationObject>
    {
        public void RegisterHost(string name, ICommunicationObject host)
        {
            this[name] = host;
        }
    }
}
