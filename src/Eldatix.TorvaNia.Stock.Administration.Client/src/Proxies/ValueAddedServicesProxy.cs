/*
 * Carries a code, type code and content text, all as strings.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ValueAddedServicesProxy
    {
        public string Code
        {
            get;
            set;
        }

        public string TypeCode
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }
    }
}
