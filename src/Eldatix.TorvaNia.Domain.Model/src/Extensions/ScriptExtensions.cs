/*
 * Maps a nullable ScriptRepeatTypes value onto the SchedulerRepeatTypes member with the same name.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class ScriptExtensions
    {
        public static SchedulerRepeatTypes? ToSchedulerRepeatTypes(this ScriptRepeatTypes? repeat)
        {
            if (repeat.HasValue)
            {
                switch (repeat)
                {
                    case ScriptRepeatTypes.Once:
                        return SchedulerRepeatTypes.Once;
                    case ScriptRepeatTypes.Daily:
                        return SchedulerRepeatTypes.Daily;
                    case ScriptRepeatTypes.Weekly:
                        return SchedulerRepeatTypes.Weekly;
                    case ScriptRepeatTypes.Monthly:
                        return SchedulerRepeatTypes.Monthly;
                }
            }
            
            // Reached for null input and for any ScriptRepeatTypes member other than Once, Daily,
            // Weekly or Monthly, so an unlisted member maps to null rather than throwing.
            return null;
        }

    }
}
