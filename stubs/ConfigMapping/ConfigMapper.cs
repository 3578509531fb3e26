// Stand-in for the ConfigMapping package (not the real library): maps the application's
// appSettings onto the read-only properties of an interface.
using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

namespace ConfigMapping
{
    public static class ConfigMapper
    {
        private static readonly ModuleBuilder Module = AssemblyBuilder
            .DefineDynamicAssembly(new AssemblyName("ConfigMapping.Proxies"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("ConfigMapping.Proxies");

        /// <summary>
        /// Returns an instance of the interface whose property getters read the appSettings key of
        /// the same name on every access, converted to the property type.
        /// </summary>
        public static T Map<T>()
        {
            var type = typeof(T);
            var builder = Module.DefineType(type.FullName + "Proxy" + Guid.NewGuid().ToString("N"), TypeAttributes.Public | TypeAttributes.Class);
            builder.AddInterfaceImplementation(type);
            var getValue = typeof(ConfigMapper).GetMethod(nameof(GetValue));
            var getTypeFromHandle = typeof(Type).GetMethod(nameof(Type.GetTypeFromHandle));
            foreach (var property in type.GetProperties())
            {
                var getter = builder.DefineMethod("get_" + property.Name,
                    MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.NewSlot,
                    property.PropertyType, Type.EmptyTypes);
                var il = getter.GetILGenerator();
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Ldtoken, property.PropertyType);
                il.Emit(OpCodes.Call, getTypeFromHandle);
                il.Emit(OpCodes.Call, getValue);
                il.Emit(OpCodes.Unbox_Any, property.PropertyType);
                il.Emit(OpCodes.Ret);
                builder.DefineMethodOverride(getter, property.GetGetMethod());
            }

            return (T)Activator.CreateInstance(builder.CreateType());
        }

        /// <summary>
        /// Rereads the appSettings section from the configuration file.
        /// </summary>
        public static void RefreshConfiguration()
        {
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static object GetValue(string key, Type type)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
