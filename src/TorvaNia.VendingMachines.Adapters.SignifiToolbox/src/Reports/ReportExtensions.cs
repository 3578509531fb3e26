/*
 * LINQ helpers over a sequence of received reports, typically the replies to one command. The
 * Last* methods pick the newest report of a type, optionally matching cabinet, address or
 * compartment, and return null when none matches. ThrowOnWarnings and ThrowOnFailure turn the
 * matching reports into exceptions and throw them together as one AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox.Reports
{
    internal static class ReportExtensions
    {
        public static IEnumerable<T> Reports<T>(this IEnumerable<Report> reports) where T : Report
            => reports.Where(x => x is T).Cast<T>();

        /// <summary>
        /// Returns null when no report of type T is present, so callers must check the result.
        /// </summary>
        public static T LastReport<T>(this IEnumerable<Report> reports) where T : Report
            => reports.LastOrDefault(x => x is T) as T;

        public static T LastCabinetReport<T>(this IEnumerable<Report> reports, short cabinetId)
            where T : Report, ICabinetReport
            => reports.LastOrDefault(x => x is T && ((T) x).CabinetId == cabinetId) as T;

        public static T LastCabinetAddressReport<T>(this IEnumerable<Report> reports, short cabinetId, short address)
            where T : Report, ICabinetReport, IAddressReport
            => reports.LastOrDefault(x => x is T && ((T) x).CabinetId == cabinetId && ((T) x).Address == address) as T;

        public static T LastInfoReport<T>(this IEnumerable<Report> reports, short cabinetId) where T : InfoReportCabinet
            => reports.LastOrDefault(x => x is T && ((T) x).CabinetId == cabinetId) as T;

        public static T LastInfoReport<T>(this IEnumerable<Report> reports, short cabinetId, short address)
            where T : InfoReportAddress
            => reports.LastOrDefault(x => x is T && ((T) x).CabinetId == cabinetId && ((T) x).Address == address) as T;

        /// <summary>
        /// Matches all four coordinates; Row is compared as a character, for example 'C'.
        /// </summary>
        public static InfoReportCompartmentLatchState LastCompartmentInfoReport(
            this IEnumerable<Report> reports, short cabinetId, short address, char row, short column)
            => reports.LastOrDefault(x => x is InfoReportCompartmentLatchState state
                                          && state.CabinetId == cabinetId && state.Address == address
                                          && state.Row == row && state.Column == column)
                as InfoReportCompartmentLatchState;

        public static T LastRegReport<T>(this IEnumerable<Report> reports) where T : RegReport
            => reports.LastOrDefault(x => x is T) as T;

        public static T LastRegReport<T>(this IEnumerable<Report> reports, short cabinetId, short address)
            where T : RegReportAddress
            => reports.LastOrDefault(x =>
                x is T && ((T) x).CabinetId == cabinetId && ((T) x).Address == address) as T;

        /// <summary>
        /// Address warnings count only for this cabinet. Any other WarningReport passes, including
        /// cabinet-level warnings that belong to other cabinets.
        /// </summary>
        public static void ThrowOnWarnings(this IEnumerable<Report> reports, short cabinetId)
        {
            ThrowOnWarnings(reports, x => x is WarningReportAddress xa
                                          ? xa.CabinetId == cabinetId
                                          : x is WarningReport);
        }

        /// <summary>
        /// A custom filter may only admit WarningReport instances, because Cast throws
        /// InvalidCastException when it meets anything else. Suppressed warnings are skipped unless
        /// throwSuppressed is true.
        /// </summary>
        public static void ThrowOnWarnings(this IEnumerable<Report> reports,
            Func<Report, bool> filter = null, bool throwSuppressed = false)
        {
            var exceptions = reports.Where(x => filter != null ? filter(x) : x is WarningReport).Cast<WarningReport>()
                .Where(x => throwSuppressed || !x.Suppress).Select(x => x.GetWarning());
            // The query is lazy, so GetWarning runs again when AggregateException enumerates it
            // and builds new exception objects.
            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }

        /// <summary>
        /// FailReportAddress reports count only when both cabinet and address match. Any other
        /// ExceptionReport passes regardless of location.
        /// </summary>
        public static void ThrowOnFailure(this IEnumerable<Report> reports, short cabinetId, short address)
        {
            ThrowOnFailure(reports, x => x is FailReportAddress xa
                                          ? xa.CabinetId == cabinetId && xa.Address == address
                                          : x is ExceptionReport);
        }

        /// <summary>
        /// The filter must admit only reports that can be cast to ExceptionReport, or enumeration
        /// throws InvalidCastException.
        /// </summary>
        public static void ThrowOnFailure(this IEnumerable<Report> reports, Func<Report, bool> filter = null)
        {
            var exceptions = reports.Where(x => filter != null ? filter(x) : x is ExceptionReport)
                .Cast<ExceptionReport>().Select(x => x.GetError());
            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }
    }
}
