// Stand-in for the EntityFramework.DynamicFilters package (not the real library).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace EntityFramework.DynamicFilters
{
    /// <summary>
    /// Filters are declared on the model builder (global, shared by every context of that model) and
    /// can be disabled or given another value for one context instance.
    /// </summary>
    public static class DynamicFilterExtensions
    {
        private static readonly ConcurrentDictionary<string, DynamicFilterDefinition> Definitions = new ConcurrentDictionary<string, DynamicFilterDefinition>();
        private static readonly ConditionalWeakTable<DbContext, ContextState> States = new ConditionalWeakTable<DbContext, ContextState>();

        private sealed class ContextState
        {
            public readonly HashSet<string> Disabled = new HashSet<string>();
            public readonly Dictionary<string, Func<object>> ScopedValues = new Dictionary<string, Func<object>>();
        }

        public static void Filter<TEntity, TProperty>(this DbModelBuilder modelBuilder, string filterName, Expression<Func<TEntity, TProperty>> path, TProperty value)
        {
            Definitions[filterName] = new DynamicFilterDefinition(filterName, typeof(TEntity), path, () => value);
        }

        public static void Filter<TEntity, TProperty>(this DbModelBuilder modelBuilder, string filterName, Expression<Func<TEntity, TProperty>> path, Func<TProperty> valueFunc)
        {
            Definitions[filterName] = new DynamicFilterDefinition(filterName, typeof(TEntity), path, () => valueFunc());
        }

        public static void DisableFilter(this DbContext context, string filterName)
        {
            lock (States.GetOrCreateValue(context)) States.GetOrCreateValue(context).Disabled.Add(filterName);
        }

        public static void EnableFilter(this DbContext context, string filterName)
        {
            lock (States.GetOrCreateValue(context)) States.GetOrCreateValue(context).Disabled.Remove(filterName);
        }

        public static void SetFilterScopedParameterValue(this DbContext context, string filterName, Func<object> func)
        {
            var state = States.GetOrCreateValue(context);
            lock (state) state.ScopedValues[filterName] = func;
        }

        public static void SetFilterScopedParameterValue(this DbContext context, string filterName, object value)
        {
            SetFilterScopedParameterValue(context, filterName, () => value);
        }

        public static bool IsFilterEnabled(this DbContext context, string filterName)
        {
            var state = States.GetOrCreateValue(context);
            lock (state) return Definitions.ContainsKey(filterName) && !state.Disabled.Contains(filterName);
        }

        /// <summary>
        /// The value in force for the context: a scoped value when one is set (a null function means
        /// no value), else the model's.
        /// </summary>
        public static object GetFilterParameterValue(this DbContext context, string filterName)
        {
            var state = States.GetOrCreateValue(context);
            lock (state)
            {
                if (state.ScopedValues.TryGetValue(filterName, out var scoped))
                {
                    return scoped?.Invoke();
                }
            }

            return Definitions.TryGetValue(filterName, out var definition) ? definition.ValueFunc() : null;
        }

        /// <summary>
        /// The enabled filters of the context that apply to entities of the type.
        /// </summary>
        public static IReadOnlyCollection<DynamicFilterDefinition> GetFilters(this DbContext context, Type clrType)
        {
            return Definitions.Values.Where(x => x.AppliesTo(clrType) && context.IsFilterEnabled(x.FilterName)).ToArray();
        }
    }
}
