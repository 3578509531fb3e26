/*
 * Keeps every registered diagnostics parameter in one process-wide registry, created lazily on the
 * first Get call. Parameters are grouped by ServiceId and then by Name, so lookups, listings and
 * counter resets all work per service.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrito.CompactTalk.Framework.Diagnostics
{
    public class DiagnosticsManager
    {
        private static DiagnosticsManager _this = null;

        private Dictionary<String, Dictionary<String, DiagnosticsParameter>> m_Parameters = new Dictionary<String, Dictionary<String, DiagnosticsParameter>>();

        // Constructs a new instance of the DiagnosticsManager
        private DiagnosticsManager()
        {
        }

        // Returns reference to singleton object instance
        public static DiagnosticsManager Get()
        {
            // The instance is made on the first request; every later call returns that same
            // object.
            if (_this == null)
            {
                _this = new DiagnosticsManager();
            }
            return _this;
        }

        // Registers existing diagnostics parameters
        public void RegisterParameter(DiagnosticsParameter parameter)
        {
            // The inner dictionary for a service is created on its first registration.
            if (!m_Parameters.ContainsKey(parameter.ServiceId))
                m_Parameters.Add(parameter.ServiceId, new Dictionary<String, DiagnosticsParameter>());

            // The first parameter registered under a given ServiceId and Name stays; a later one
            // with the same pair is ignored without error.
            if (!m_Parameters[parameter.ServiceId].ContainsKey(parameter.Name))
                m_Parameters[parameter.ServiceId].Add(parameter.Name, parameter);
        }

        // Returns the specified diagnostics parameter
        public DiagnosticsParameter Get(String serviceId, String name)
        {
            // An unknown service or parameter name gives null instead of throwing.
            if (!m_Parameters.ContainsKey(serviceId))
                return null;

            if (!m_Parameters[serviceId].ContainsKey(name))
                return null;

            return m_Parameters[serviceId][name];
        }

        // Returns array of diagnostics parameters registered on a service
        public DiagnosticsParameter[] GetDiagnosticsParameters(String servicePath)
        {
            List<DiagnosticsParameter> list = new List<DiagnosticsParameter>();
            // The argument is matched against ServiceId keys; an unknown service yields an empty
            // array, not null.
            if (m_Parameters.ContainsKey(servicePath))
            {
                foreach (var param in m_Parameters[servicePath])
                {
                    list.Add(param.Value);
                }
            }
            return list.ToArray();
        }

        // Resets the diagnostics warning counters in specified service
        public void Reset(String servicePath)
        {
            if (m_Parameters.ContainsKey(servicePath))
            {
                foreach (var param in m_Parameters[servicePath])
                {
                    // Only counters are zeroed; other parameter kinds under the same service keep
                    // their values.
                    DiagnosticsCounter c = param.Value as DiagnosticsCounter;
                    if (c != null)
                    {
                        c.Reset();
                    }
                }
            }
        }
    }
}
