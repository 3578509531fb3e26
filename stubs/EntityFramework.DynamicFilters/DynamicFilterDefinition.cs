// Stand-in for the EntityFramework.DynamicFilters package (not the real library).
using System;
using System.Linq.Expressions;

namespace EntityFramework.DynamicFilters
{
    /// <summary>
    /// One named filter: entities of CLR type EntityType (or derived from it / implementing it) are
    /// kept where the property at Path equals the filter value.
    /// </summary>
    public class DynamicFilterDefinition
    {
        public DynamicFilterDefinition(string filterName, Type entityType, LambdaExpression path, Func<object> valueFunc)
        {
            FilterName = filterName;
            EntityType = entityType;
            Path = path;
            ValueFunc = valueFunc;
        }

        public string FilterName { get; }

        public Type EntityType { get; }

        public LambdaExpression Path { get; }

        /// <summary>
        /// Evaluated each time the filter value is needed.
        /// </summary>
        public Func<object> ValueFunc { get; }

        public bool AppliesTo(Type clrType) => EntityType.IsAssignableFrom(clrType);
    }
}
