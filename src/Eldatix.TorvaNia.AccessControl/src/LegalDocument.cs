/*
 * Entity recording a named legal document, together with who accepted it and when.
 */
using System;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
    public class LegalDocument : Entity
    {
        public DateTimeOffset Accepted { get; set; }

        public string AcceptedBy { get; set; }

        public string Name { get; set; }
	}
}
