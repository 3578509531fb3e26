/*
 * Fills in empty collections on incoming events whose collection properties arrived as null.
 * ItemTranslations is set on daily-use events and PickedItems on assembly-created events.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class OnEventDefaultFieldsCommand : RetrySuccessorHandlerCommand
    {
        private readonly Event _event;

        public OnEventDefaultFieldsCommand(Event @event)
        {
            _event = @event;
        }

        protected override void OnExecute()
        {
            //Defaults for properties used in Sfi event stream, but not reported from AP
            if (_event is DailyUseEvent)
            {
                var dailyUseEvent = _event as DailyUseEvent;
                // Only a null collection is replaced. An existing array, even an empty one, is
                // left untouched, and events of other types pass through unchanged.
                if (dailyUseEvent != null)
                    if (dailyUseEvent.ItemTranslations == null)
                        dailyUseEvent.ItemTranslations = new TranslationUnit[0];
            }
            if (_event is AssemblyCreatedEvent)
            {
                var assemblyCreatedEvent = _event as AssemblyCreatedEvent;
                if (assemblyCreatedEvent != null)
                    if (assemblyCreatedEvent.PickedItems == null)
                        assemblyCreatedEvent.PickedItems = new PickedAssemblyItem[0];
            }
        }
    }
}
