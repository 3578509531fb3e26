/*
 * Pairs a string identifier with a runtime Type. The constructor sets both, and both remain
 * settable afterwards.
 */
using System;

namespace Eldatix.TorvaNia.Domain.Model
{
    public class AuthorizedViewInfo
    {
        #region Constructor
        public AuthorizedViewInfo(string id, Type type)
        {
            Id = id;
            Type = type;
        }
        #endregion

        #region Properties

        public string Id { get; set; }
        public Type Type { get; set; }

        #endregion Properties
    }
}
