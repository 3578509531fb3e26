/*
 * Tracks the pick flows of one adapter in a list and finds them by barcode, employee id, user name
 * or location. It holds no lock of its own.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Eldatix.TorvaNia.VendingMachines;

    public class PickSync
    {
        /// <summary>
        /// How long a flow that is not yet closed blocks a new flow for the same location.
        /// </summary>
        private const int LocationReuseTimeoutSeconds = 20;

        private readonly List<OperationItem> _operations = new List<OperationItem>();

        private string _source;

        public PickSync(string source)
        {
            this._source = source;
        }

        /// <summary>
        /// At most one flow per LocationId is kept. An open flow started less than 20 seconds ago
        /// makes the call throw, and an older or closed flow is dropped and replaced. For example,
        /// an open flow started 15 seconds ago throws, while one started 21 seconds ago is
        /// replaced.
        /// </summary>
        public OperationItem StartLocationFlow(
            Eldatix.TorvaNia.VendingMachines.PickOperationSettings pickSettings,
            string barCode,
            string lastName)
        {
            var pickLocation = pickSettings.PickLocations.First();
            var existing = this._operations.Where(x => x.CurrentLocation.LocationId == pickLocation.LocationId).FirstOrDefault();
            if (existing != null)
            {
                if (!existing.LocationCloseFired && existing.StartedFrom.AddSeconds(LocationReuseTimeoutSeconds) > DateTime.Now)
                {
                    throw new Exception($"{this._source}: Pick flow for location '{pickLocation.LocationId}' already processing");
                }

                this._operations.Remove(existing);
            }

            var result = new OperationItem
            {
                StartedFrom = DateTime.Now,
                CurrentLocation = pickLocation,
                BarCode = barCode,
                LastName = lastName,
                FlowType = pickSettings.FlowType,
                LocationCloseFired = false,
                Transactions = new List<OperationTransaction>()
            };

            this._operations.Add(result);

            return result;
        }

        /// <summary>
        /// Removes every flow with this barcode; an unknown barcode changes nothing.
        /// </summary>
        public void Remove(string barCode)
        {
            var operations = this._operations.Where(x => x.BarCode == barCode).ToArray();

            foreach (var op in operations)
            {
                this._operations.Remove(op);
            }
        }

        /// <summary>
        /// A non-empty employee id is matched against barcodes. Otherwise the method returns the
        /// first flow whose last name occurs in the message user name, or null.
        /// </summary>
        public OperationItem ForMessage(NotificationMessage message)
        {
            if (!string.IsNullOrEmpty(message.EmployeeId))
            {
                return this._operations.Where(x => x.BarCode == message.EmployeeId).FirstOrDefault();
            }

            return this._operations.Where(x => message.UserName.Contains(x.LastName)).FirstOrDefault();
        }

        public OperationItem ForBarCode(string barCode)
        {
            if (!this.ExistsBarCode(barCode))
            {
                throw new Exception($"ApexAdapter: non-existing barcode '{barCode}'");
            }

            return this._operations.Where(x => x.BarCode == barCode).First();
        }

        /// <summary>
        /// Matches on Location, not on LocationId as StartLocationFlow does, and returns null when
        /// nothing matches.
        /// </summary>
        public OperationItem ForLocation(string location)
        {
            if (string.IsNullOrWhiteSpace(location))
            {
                throw new Exception($"ApexAdapter: location is not set");
            }

            return this._operations.Where(x => x.CurrentLocation.Location == location).FirstOrDefault();
        }

        public bool ExistsNonFiredLocations()
        {
            return this._operations.Any(x => !x.LocationCloseFired);
        }

        public bool ExistsBarCode(string barCode)
        {
            return this._operations.Any(x => x.BarCode == barCode);
        }

        public bool ExistsUserName(string userName)
        {
            // A substring test: any user name that contains a flow's generated last name, such as
            // "42\" plus its ticks, matches that flow.
            return this._operations.Any(x => userName.Contains(x.LastName));
        }
    }
}
