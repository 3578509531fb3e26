/*
 * Maps service names to port numbers and can replace all ports at once with a new set, keeping the
 * service names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    public class PortRangeConfig
    {
        private readonly Dictionary<string, int> _portMappings;

        public PortRangeConfig()
        {
            _portMappings = new Dictionary<string, int>();
        }

        public int this[string key]
        {
            get
            {
                if (_portMappings.ContainsKey(key))
                {
                    return _portMappings[key];
                }

                // Unknown services read as -1 instead of throwing.
                return -1;
            }
        }

        public IEnumerable<string> Services {
            get
            {
                // Returns a copied list, so callers such as UpdatePortRange can change dictionary
                // values while iterating it.
                return _portMappings.Keys.ToList();
            } 
        }

        
        public void Add(string service, int port)
        {
            _portMappings.Add(service, port);
        }


        public bool HasService(string service)
        {
            return _portMappings.ContainsKey(service);
        }

        public int PortCount { get { return _portMappings.Count;} }

        public string PortStartValue
        {
            get
            {
                if (PortCount <= 0)
                {
                    return null;
                }

                // The lowest assigned port as text, for example "8080" for ports 8081 and 8080.
                return _portMappings.Values.Min().ToString();
            }
        }

        public void UpdatePortRange(IEnumerable<int> portRange)
        {
            // An empty config returns before the count check, so any range is accepted and
            // ignored.
            if (PortCount == 0)
            {
                return;
            }


            var sortedRange = portRange.OrderBy(x => x).ToList();
            if (sortedRange.Count != PortCount)
            {
                throw new ArgumentException("Number of ports does not match number of services");
            }

            var index = 0;

            // The sorted ports are assigned in the order Services lists the names. With names A
            // then B and range [9002, 9001], A gets 9001 and B gets 9002.
            foreach (var item in Services)
            {
                _portMappings[item] = sortedRange[index];
                index++;
            }
        }


        public PortRangeConfig DeepClone()
        {
            var result = new PortRangeConfig();

            foreach (var item in Services)
            {
                result.Add(item, this[item]);
            }

            return result;
        }
    }
}
