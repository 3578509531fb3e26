using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// The property a selector expression reads: its dotted path from the entity and its type.
    /// </summary>
    public sealed class ExpressionPropertyInfo
    {
        public ExpressionPropertyInfo(string propertyName, Type propertyType)
        {
            PropertyName = propertyName;
            PropertyType = propertyType;
        }

        /// <summary>
        /// For example "Address.City" for x => x.Address.City. Null when the expression reads no
        /// property, such as x => null.
        /// </summary>
        public string PropertyName { get; }

        public Type PropertyType { get; }
    }

    public static class ExpressionExtensions
    {
        public static ExpressionPropertyInfo GetPropertyInfo(this LambdaExpression expression)
        {
            return GetPropertyInfo(expression.Body);
        }

        internal static ExpressionPropertyInfo GetPropertyInfo(Expression body)
        {
            // Boxing to object wraps the member access in a Convert node.
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            var names = new Stack<string>();
            Type type = null;
            var member = body as MemberExpression;
            while (member?.Member is PropertyInfo || member?.Member is FieldInfo)
            {
                type = type ?? (member.Member as PropertyInfo)?.PropertyType ?? ((FieldInfo)member.Member).FieldType;
                names.Push(member.Member.Name);
                member = member.Expression as MemberExpression;
            }

            return new ExpressionPropertyInfo(names.Count == 0 ? null : string.Join(".", names), type ?? body.Type);
        }
    }
}
