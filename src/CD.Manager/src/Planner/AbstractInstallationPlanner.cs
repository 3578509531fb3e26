/*
 * Computes an installation plan by comparing what is installed with what is requested, with each
 * side first reduced to one latest entry per resource identity. Subclasses supply both sources,
 * decide which resources may change version and give an ordering. Plan joins installed and
 * requested by identity, sorts matched pairs into upgrades or unchanged, and sends the unmatched
 * rest to install or uninstall. A virtual Validate hook can add errors, and Result holds all lists
 * and applies the ordering lazily when the install or uninstall lists are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Manager.Planner
{
    public abstract class AbstractInstallationPlanner<T>
    {
        /// <summary>
        /// Decides which entries are the same resource; it drives grouping, the join and both
        /// install and uninstall set differences.
        /// </summary>
        private readonly IEqualityComparer<T> _resourceIdComparer;
        /// <summary>
        /// Orders two versions of one resource, where a negative result means the left one is
        /// older.
        /// </summary>
        private readonly IComparer<T> _resourceVersionComparer;

        protected AbstractInstallationPlanner(IEqualityComparer<T> resourceIdComparer, IComparer<T> resourceVersionComparer)
        {
            _resourceIdComparer = resourceIdComparer;
            _resourceVersionComparer = resourceVersionComparer;
        }

        /// <summary>
        /// All versions compare equal here, so no pair becomes an upgrade or downgrade, and
        /// GetLatestResources keeps the first entry seen for each identity.
        /// </summary>
        protected AbstractInstallationPlanner(IEqualityComparer<T> resourceIdComparer)
            : this(resourceIdComparer, new NoVersionComparer())
        {
        }

        protected abstract IEnumerable<T> GetInstalledResources();

        protected abstract IEnumerable<T> GetRequestedResources();

        /// <summary>
        /// Only pairs whose requested side passes this check can become upgrades or downgrades;
        /// other matched pairs stay unchanged even if their versions differ.
        /// </summary>
        protected abstract bool IsAffectedResource(T resource);
        /// <summary>
        /// Handed to Result and applied only to the lists returned by GetToInstall and
        /// GetToUninstall.
        /// </summary>
        protected abstract IEnumerable<T> OrderResources(IEnumerable<T> resources);

        private class NoVersionComparer : IComparer<T>
        {
            int IComparer<T>.Compare(T x, T y)
            {
                return 0;
            }
        }

        public Result Plan()
        {
            // Example: installed A1, A2, B1 and requested A3, C1 reduce to A2, B1 and A3, C1; the
            // join then yields the pair (A2, A3), C1 goes to install and B1 to uninstall.
            var installedResourceCollection = GetLatestResources(GetInstalledResources());
            var requestedResourceCollection = GetLatestResources(GetRequestedResources());

            var joinedResources = installedResourceCollection.Join(requestedResourceCollection, i => i, r => r, (i, r) => new ResourcePair(i, r), _resourceIdComparer)
                .ToArray();
            // A negative comparison means the installed version is older, so (A2, A3) becomes an
            // upgrade when A3 is affected.
            var upgraded = joinedResources.Where(x => IsAffectedResource(x.Requested) && _resourceVersionComparer.Compare(x.Installed, x.Requested) < 0).ToArray();
            var degraded = joinedResources.Where(x => IsAffectedResource(x.Requested) && _resourceVersionComparer.Compare(x.Installed, x.Requested) > 0).ToArray();
            // A requested downgrade is not carried out: each such pair is replaced by one with the
            // installed version on both sides, keeping the newer installed one.
            var unchangedResource = new ResourcePair[degraded.Length];

            for (var index = 0; index < degraded.Length; index++)
            {
                unchangedResource[index] = new ResourcePair(degraded[index].Installed, degraded[index].Installed);
            }

            // ResourcePair has no equality override, so Except and Union compare pair instances by
            // reference; upgraded and degraded hold the same instances as joinedResources.
            var unchanged = joinedResources.Except(upgraded).Except(degraded).Union(unchangedResource)
                .ToArray();

            degraded = new ResourcePair[0];

            // Identity alone decides here; versions play no part in install or uninstall.
            var toInstall = requestedResourceCollection.Except(installedResourceCollection, _resourceIdComparer).ToArray();
            var toUninstall = installedResourceCollection.Except(requestedResourceCollection, _resourceIdComparer).ToArray();

            // A null from an overriding Validate becomes an empty error array.
            var errors = Validate(toInstall, toUninstall, upgraded, degraded, unchanged)?.ToArray() ?? new Error[0];

            return new Result(toInstall, toUninstall, upgraded, degraded, unchanged, errors, OrderResources);
        }

        /// <summary>
        /// Overrides can reject a plan; any error returned makes Result.Success false.
        /// </summary>
        protected virtual IEnumerable<Error> Validate(T[] toInstall, T[] toUninstall, ResourcePair[] toUpgrade, ResourcePair[] toDowngrade, ResourcePair[] unchanged)
        {
            return new Error[0];
        }

        private List<T> GetLatestResources(IEnumerable<T> resources)
        {
            // Aggregate only replaces the running maximum when the next entry is strictly newer,
            // so among equal versions the first in input order wins.
            return resources.GroupBy(x => x, _resourceIdComparer)
                            .Select(x => x.Aggregate((max, r) => (_resourceVersionComparer.Compare(max, r) < 0) ? r : max)).ToList();
        }

        public class ResourcePair
        {
            internal ResourcePair(T installed, T requested)
            {
                Installed = installed;
                Requested = requested;
            }

            public T Installed { get; private set; }
            public T Requested { get; private set; }

            public override string ToString()
            {
                return $"{GetType().Name} [Installed: {Installed}, Requested: {Requested}]";
            }
        }

        public class Result
        {
            /// <summary>
            /// Wraps the ordering so that a null ordering function returns the resources in their
            /// given order.
            /// </summary>
            private readonly Func<IEnumerable<T>, IEnumerable<T>> _order;
            private Lazy<IEnumerable<T>> _getToInstall;
            private Lazy<IEnumerable<T>> _getToUninstall;



            internal Result(
                T[] toInstall, T[] toUninstall, ResourcePair[] toUpgrade, ResourcePair[] toDowngrade, ResourcePair[] unchanged, Error[] errors, Func<IEnumerable<T>, IEnumerable<T>> orderFunc)
            {
                ToInstall = toInstall;
                ToUninstall = toUninstall;
                ToUpgrade = toUpgrade;
                ToDowngrade = toDowngrade;
                WithoutChange = unchanged;
                Errors = errors ?? new Error[0];
                _order = resources => orderFunc != null ? orderFunc(resources) : resources;
                InitGetters();
            }

            private void InitGetters()
            {
                // Lazy evaluates once, on first access, and caches the ordered sequence; Union
                // uses the default equality of T, so an entry present in several lists appears
                // once.
                _getToInstall = new Lazy<IEnumerable<T>>(() => _order(ToInstall.Union(ToUpgrade.Select(x => x.Requested)).Union(ToDowngrade.Select(x => x.Requested))));
                _getToUninstall = new Lazy<IEnumerable<T>>(() => _order(ToUninstall));
            }

            /// <summary>
            /// Builds a narrowed copy of a result; pairs are kept or dropped by testing only their
            /// Installed side, while Errors and the ordering are shared with the source.
            /// </summary>
            internal Result(Result result, Func<T, bool> filter)
            {
                ToInstall = result.ToInstall.Where(filter).ToArray();
                ToUninstall = result.ToUninstall.Where(filter).ToArray();
                ToUpgrade = result.ToUpgrade.Where(x => filter(x.Installed)).ToArray();
                ToDowngrade = result.ToDowngrade.Where(x => filter(x.Installed)).ToArray();
                WithoutChange = result.WithoutChange.Where(x => filter(x.Installed)).ToArray();
                Errors = result.Errors;
                _order = result._order;
                // The getters are rebuilt so the lazy lists read this copy's filtered arrays, not
                // the source's.
                InitGetters();
            }


            public T[] ToInstall { get; private set; }
            public T[] ToUninstall { get; private set; }
            public ResourcePair[] ToUpgrade { get; private set; }
            public ResourcePair[] ToDowngrade { get; private set; }
            public ResourcePair[] WithoutChange { get; private set; }
            public bool Success => !Errors.Any();
            public Error[] Errors { get; private set; }

            /// <summary>
            /// Unordered, and unlike GetToInstall it also includes the requested side of unchanged
            /// pairs.
            /// </summary>
            public IEnumerable<T> GetRequested()
            {
                return ToInstall
                    .Union(ToUpgrade.Select(x => x.Requested))
                    .Union(ToDowngrade.Select(x => x.Requested))
                    .Union(WithoutChange.Select(x => x.Requested));
            }

            /// <summary>
            /// Everything present before the plan runs: uninstalls plus the installed side of each
            /// pair, unordered.
            /// </summary>
            public IEnumerable<T> GetInstalled()
            {
                return ToUninstall
                    .Union(ToUpgrade.Select(x => x.Installed))
                    .Union(ToDowngrade.Select(x => x.Installed))
                    .Union(WithoutChange.Select(x => x.Installed));
            }

            public IEnumerable<T> GetToInstall()
            {
                return _getToInstall.Value;
            }

            public IEnumerable<T> GetToUninstall()
            {
                return _getToUninstall.Value;
            }
        }
    }


    /// <summary>
    /// Base type for planning problems; subclasses supply the message, and CreateLogMessage is only
    /// reachable inside this assembly.
    /// </summary>
    public abstract class Error
    {
        public string PackageId { get; protected set; }

        public abstract string ErrorTypeMessage { get; }

        internal abstract string CreateLogMessage();
    }
}
