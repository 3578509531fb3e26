using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// One exported/imported column of an entity: which property it reads, how it is shown and from
    /// which version it is supplied. The fluent methods change this configuration and return it.
    /// </summary>
    public class PropertyConfiguration<T> : IPropertyConfiguration where T : class
    {
        private readonly Func<T, object> _getValue;

        private PropertyConfiguration(string name, Type type, Func<T, object> getValue)
        {
            Name = name;
            DisplayName = name;
            TypeType = type;
            _getValue = getValue;
        }

        public string Name { get; }

        public string DisplayName { get; private set; }

        public Type TypeType { get; }

        public bool Required { get; private set; }

        public bool IsInvisible { get; private set; }

        /// <summary>
        /// An invisible column that is still written to the export package.
        /// </summary>
        public bool ShouldExport { get; private set; }

        public bool IsHidden { get; private set; }

        public bool IsForExport { get; private set; } = true;

        public bool ContainsStreamContent { get; private set; }

        public string StreamPathProperty { get; private set; }

        public bool IsDynamicPropertiesContainer { get; private set; }

        public bool IsCurrency { get; private set; }

        public string CurrencyMetadata { get; private set; }

        public Version SupplyFromVersion { get; private set; }

        public IDictionary<object, Version> ValuesSuppliedFromVersion { get; private set; }

        public object GetValue(T entry)
        {
            return _getValue(entry);
        }

        public static PropertyConfiguration<T> FromExpression(Expression<Func<T, object>> expression)
        {
            var info = expression.GetPropertyInfo();
            return new PropertyConfiguration<T>(info.PropertyName, info.PropertyType, NullSafe(expression).Compile());
        }

        /// <summary>
        /// A nested path (x => x.Units.PurchaseUnit) reads null when an object on the way is null, as
        /// an entity without that navigation or complex value has no value there.
        /// </summary>
        private static Expression<Func<T, object>> NullSafe(Expression<Func<T, object>> expression)
        {
            var body = expression.Body is UnaryExpression convert && convert.NodeType == ExpressionType.Convert ? convert.Operand : expression.Body;
            Expression isNull = null;
            for (var member = (body as MemberExpression)?.Expression as MemberExpression; member != null; member = member.Expression as MemberExpression)
            {
                if (!member.Type.IsValueType || Nullable.GetUnderlyingType(member.Type) != null)
                {
                    var check = Expression.Equal(member, Expression.Constant(null, member.Type));
                    isNull = isNull == null ? check : Expression.OrElse(check, isNull);
                }
            }

            return isNull == null
                ? expression
                : Expression.Lambda<Func<T, object>>(Expression.Condition(isNull, Expression.Constant(null), Expression.Convert(body, typeof(object))), expression.Parameters);
        }

        /// <summary>
        /// The expression reads one key of a dictionary property (x => x.CustomFields["C1"]); the
        /// column is named "CustomFields.C1", and an entry without the key gives null.
        /// </summary>
        public static PropertyConfiguration<T> FromExpressionAsDynamicProperty(Expression<Func<T, object>> expression, string propertyName, Type propertyType, int uniqueId)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            var containerExpression = body is MethodCallExpression call ? call.Object : body;
            var containerName = ExpressionExtensions.GetPropertyInfo(containerExpression).PropertyName;
            var getContainer = Expression.Lambda<Func<T, object>>(Expression.Convert(containerExpression, typeof(object)), expression.Parameters).Compile();

            return new PropertyConfiguration<T>(
                containerName == null ? propertyName : containerName + "." + propertyName,
                propertyType,
                entry => getContainer(entry) is IDictionary container && container.Contains(propertyName) ? container[propertyName] : null);
        }

        public PropertyConfiguration<T> IsRequired()
        {
            Required = true;
            return this;
        }

        public PropertyConfiguration<T> IsOptional()
        {
            Required = false;
            return this;
        }

        public PropertyConfiguration<T> AsInvisible(bool shouldExport = false)
        {
            IsInvisible = true;
            ShouldExport = shouldExport;
            return this;
        }

        public PropertyConfiguration<T> AsHidden()
        {
            IsHidden = true;
            return this;
        }

        public PropertyConfiguration<T> ForImportOnly()
        {
            IsForExport = false;
            return this;
        }

        public PropertyConfiguration<T> WithDisplayName(string displayName)
        {
            DisplayName = displayName;
            return this;
        }

        /// <summary>
        /// The column holds file content; the optional path property names the file.
        /// </summary>
        public PropertyConfiguration<T> WithStream(Expression<Func<T, object>> streamPathProperty = null)
        {
            ContainsStreamContent = true;
            StreamPathProperty = streamPathProperty?.GetPropertyInfo().PropertyName;
            return this;
        }

        public PropertyConfiguration<T> AsDynamicPropertyContainer()
        {
            IsDynamicPropertiesContainer = true;
            return this;
        }

        public PropertyConfiguration<T> AddedFromVersion(Version version)
        {
            SupplyFromVersion = version;
            return this;
        }
    }
}
