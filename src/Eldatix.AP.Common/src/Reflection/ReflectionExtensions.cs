/*
 * Reads assembly version attributes, and gets, sets or invokes an object's members by name through
 * reflection. A missing attribute gives an empty string, and a missing member is skipped or gives
 * null rather than throwing, so a misspelled name fails silently. The expression overloads take a
 * lambda such as () => x.Prop and use the member name from its body.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Eldatix.AP.Common.Reflection
{
    public static class ReflectionExtensions
    {
        public static string GetAssemblyInformationalVersion(this Assembly assembly)
        {
            AssemblyInformationalVersionAttribute assemblyInformationalVersionAttribute =
                assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

            // Returns an empty string, not null, when the assembly has no informational version
            // attribute.
            if (assemblyInformationalVersionAttribute == null)
            {
                return string.Empty;
            }

            return assemblyInformationalVersionAttribute.InformationalVersion;
        }

        public static string GetAssemblyFileVersion(this Assembly assembly)
        {
            AssemblyFileVersionAttribute assemblyInformationalVersionAttribute =
                assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();

            if (assemblyInformationalVersionAttribute == null)
            {
                return string.Empty;
            }

            return assemblyInformationalVersionAttribute.Version;
        }

        public static string GetAssemblyVersion(this Assembly assembly)
        {
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        ///     Gets the name of the property.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyExpression">The property expression.</param>
        public static string GetPropertyName<T, TVal>(this T obj,
            Expression<Func<TVal>> propertyExpression)
        {
            // The cast throws InvalidCastException if the lambda body isn't a plain member access,
            // such as a method call or a conversion. obj only makes this an extension method; the
            // name comes from the expression alone.
            var membExpr = (MemberExpression) propertyExpression.Body;
            return membExpr.Member.Name;
        }

        /// <summary>
        ///     Sets the property value.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyExpression">The property expression.</param>
        /// <param name="value">The value.</param>
        public static void SetPropertyValue<T, TVal>(this T obj,
            Expression<Func<TVal>> propertyExpression, object value)
        {
            // The name is looked up again on obj's runtime type, so this works only if that type
            // has a public instance property with the same name.
            var propName = GetPropertyName(obj, propertyExpression);
            SetPropertyValue(obj, propName, value);
        }

        /// <summary>
        ///     Sets the property value.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        public static void SetPropertyValue<T>(this T obj, string propertyName, object value)
        {
            // Only public instance properties are found. A missing or read-only property is
            // ignored without any error.
            var prop = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (null != prop && prop.CanWrite)
            {
                prop.SetValue(obj, value, null);
            }
        }

        public static object GetPropertyValue(this object obj, string propertyName)
        {
            // Unlike SetPropertyValue, this default also finds non-public properties.
            return GetPropertyValue(obj, propertyName,
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        public static object GetPropertyValue(this object obj, string propertyName, BindingFlags bindingFlags)
        {
            // GetProperty throws AmbiguousMatchException if the type has more than one property
            // with this name, as when a derived class hides one.
            var prop = obj.GetType().GetProperty(propertyName, bindingFlags);

            if (null == prop)
            {
                return null;
            }

            return prop.GetValue(obj);
        }

        public static object GetFieldValue(this object obj, string fieldName)
        {
            // Defaults to non-public instance fields only, so a public field returns null unless
            // flags are passed.
            return GetFieldValue(obj, fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        public static object GetFieldValue(this object obj, string fieldName, BindingFlags bindingFlags)
        {
            var fld = obj.GetType().GetField(fieldName, bindingFlags);

            if (null == fld)
            {
                return null;
            }

            return fld.GetValue(obj);
        }

        public static void SetFieldValue(this object obj, string fieldName, object value)
        {
            // Only non-public instance fields can be set; any other name is ignored.
            var fld = obj.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (fld == null) return;
            fld.SetValue(obj, value);
        }

        public static object InvokeMethod(this object obj, string methodName, object[] parameters)
        {
            // Only public methods are found. An overloaded name makes GetMethod throw
            // AmbiguousMatchException, and a missing method returns null, just as a method that
            // itself returns null would.
            var method = obj.GetType().GetMethod(methodName);
            if (method == null) return null;

            return method.Invoke(obj, parameters);
        }
    }
}
