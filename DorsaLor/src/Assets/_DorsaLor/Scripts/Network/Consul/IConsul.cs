/*
 * Declares a lookup that returns a list of services matching a name and service type.
 */
using System.Collections.Generic;
using DorsaLor.Network.Consul.Model;

namespace Assets._DorsaLor.Scripts.Network.Consul
{
    interface IConsul
    {
        List<Service> GetService(string name, Service.Type type, bool full = true);
    }
}
