/*
 * Resolves the long command-line option name of an options property from an expression such as o
 * => o.NoSelfUpdate, for use in log messages and restart arguments. The abstract properties here
 * carry no attributes, so the lookup can be pointed at a concrete options type, and its attributed
 * override is found by property name. The expression is reduced to a PropertyInfo, whose
 * OptionAttribute supplies the name. An expression that names no property, or a property with no
 * attribute, ends in an ArgumentException.
 */
using CommandLine;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Eldatix.CD.Manager
{
    /// <summary>
    /// Options shared by the console and GUI front ends; a derived class overrides each property
    /// and supplies the command-line attributes used by GetOptionName.
    /// </summary>
    public abstract class CommonOptions
    {
        public abstract bool NoSelfUpdate { get; set; }

        public abstract bool NoRestartAfterSelfUpdate { get; set; }

        public abstract string RunFrom { get; set; }

        public abstract bool InstallationContinuesAfterWindowsRestart { get; set; }

        public abstract string LogFileName { get; set; }

        public abstract string Language { get; set; }

        public abstract string InstallerDir { get; set; }

        public abstract bool StartClient { get; set; }

        public abstract bool ForcePackageDownload { get; set; }

        /// <summary>
        /// Prefixes the attribute's LongName with two dashes, so a LongName of "noselfupdate"
        /// yields "--noselfupdate". Pass typeHint when the lambda's parameter is CommonOptions,
        /// because the abstract declarations have no OptionAttribute and would otherwise hit the
        /// exception below.
        /// </summary>
        public static string GetOptionName<TSource, TProperty>(Expression<Func<TSource, TProperty>> propertyLambda, Type typeHint = null)
        {
            var attribute = GetAttribute<TSource, TProperty, OptionAttribute>(propertyLambda, typeHint);
            if (attribute == null)
                throw new ArgumentException($"Cannot find commandline option name {propertyLambda}");

            return "--" + attribute.LongName;
        }

        private static TAttribute GetAttribute<TSource, TProperty, TAttribute>(Expression<Func<TSource, TProperty>> propertyLambda, Type typeHint) where TAttribute : Attribute
        {
            var propInfo = GetPropertyInfo(propertyLambda, typeHint);
            if (propInfo == null)
                return default(TAttribute);
            else
                return propInfo.GetCustomAttribute<TAttribute>();
        }

        /// <summary>
        /// Accepts only a lambda whose body is a member access, or a member access wrapped in a
        /// Convert node, which the compiler inserts when the result is converted to the lambda's
        /// declared type; any other shape throws.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Expression propertyExpression, Type typeHint)
        {
            if (propertyExpression is null)
                throw new ArgumentNullException(nameof(propertyExpression));

            var lambda = propertyExpression as LambdaExpression;

            if (lambda is null)
                throw new ArgumentException("Invalid property expression '" + propertyExpression + "'.");

            MemberExpression memberExpr = null;
            if (lambda.Body.NodeType == ExpressionType.Convert)
                memberExpr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
            else if (lambda.Body.NodeType == ExpressionType.MemberAccess)
                memberExpr = lambda.Body as MemberExpression;

            if (memberExpr is null)
                throw new ArgumentException("Invalid property expression '" + propertyExpression + "'.");

            if (memberExpr.Member is PropertyInfo)
            {
                var prop = (PropertyInfo)memberExpr.Member;
                // A same-named property on the hint type takes priority, which is how the
                // attributed override in the concrete options class replaces the abstract
                // declaration.
                if (typeHint != null)
                {
                    var propInHint = typeHint.GetProperties().FirstOrDefault(p => p.Name == prop.Name);
                    if (propInHint != null)
                        return propInHint;
                }

                // A static property is returned as is, because it has no receiver expression to
                // re-resolve against below.
                var method = GetPropertyGetter(prop) ?? GetPropertySetter(prop);
                if (method != null && method.IsStatic)
                    return prop;
            }

            // For an instance property, looks the name up again on the static type of the
            // receiver, so o => o.NoSelfUpdate with o typed as TOptions resolves on TOptions.
            var propertyName = memberExpr.Member.Name;
            var propertyInfo = memberExpr.Expression.Type.GetProperty(propertyName);
            if (propertyInfo is null)
                throw new ArgumentException("Invalid property expression '" + propertyExpression + "'.");
            return propertyInfo;
        }

        private static MethodInfo GetPropertyGetter(PropertyInfo property)
        {
            return GetPropertyMethodCore(property, prop => prop.GetGetMethod(true));
        }

        private static MethodInfo GetPropertySetter(PropertyInfo property)
        {
            return GetPropertyMethodCore(property, prop => prop.GetSetMethod(true));
        }

        /// <summary>
        /// Asks for accessors including non-public ones; if the property has none, retries on the
        /// same-named property found on its declaring type.
        /// </summary>
        private static MethodInfo GetPropertyMethodCore(PropertyInfo property, Func<PropertyInfo, MethodInfo> method)
        {
            if (property is null)
                return null;

            var result = method(property);
            if (result == null)
            {
                var propertyInHint = property.DeclaringType.GetProperties().FirstOrDefault(p => p.Name == property.Name);
                if (propertyInHint != null)
                {
                    result = method(propertyInHint);
                }
            }

            return result;
        }
    }
}
