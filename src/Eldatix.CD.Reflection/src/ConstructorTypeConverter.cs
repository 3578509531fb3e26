using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Eldatix.CD.Reflection
{
    /// <summary>
    /// Used to create instances of classes that have constructors compatible with converted value.
    /// </summary>
    /// <typeparam name="T">Type that is converted to.</typeparam>
    /// <seealso href="https://msdn.microsoft.com/en-us/library/system.componentmodel.typeconverter.aspx">TypeConverter</seealso>
    internal sealed class ConstructorTypeConverter<T> : TypeConverter
    {
        /// <summary>
        /// Sees if there are constructors of converted class that are compatible with source type.
        /// <para>Compatibility is not only type equality. E.g. <c>sourceType = Object</c> is compatible with constructor <c>Constructor(Int32 i)</c> as type <c>Object</c> is assignable from type <c>Int32</c></para>
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns>True if there is a compatible constructor. False otherwise.</returns>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            // The context is ignored, so the answer depends only on the source type. For example,
            // a string is accepted for FileInfo because FileInfo has a public constructor taking a
            // string.
            return HasCompatibleConstructor( sourceType );
        }

        /// <summary>
        /// Converts from <paramref name="value"/> to instance of <see cref="T"/> by calling one of compatible constructors.
        /// <para>Experience tells us sometimes providing different default value converter will be more sensible. In that case create new class that will derive from <see cref="TypeConverter"/> and override desired method.</para>
        /// <para>See: <ul> <item><see href="https://msdn.microsoft.com/en-us/library/system.componentmodel.attributecollection.aspx">AttributeCollection</see> - for better understanding of what attributes are.</item>
        ///  <item> <see href="http://social.msdn.microsoft.com/Forums/vstudio/en-US/cf459164-1624-4d09-9556-742f8e2ed80f/propertygrid-polymorphic-support-with-microsoft-configurationelements?forum=csharpgeneral">PropertyGrid polymorphic support with Microsoft ConfigurationElements </see> <item/> </item> </ul> </para>
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
        {
            // Context and culture are ignored. Activator picks the constructor by the runtime type
            // of value. If no constructor matches, it throws MissingMethodException. If the
            // constructor itself throws, the error arrives wrapped in TargetInvocationException.
            return Activator.CreateInstance( typeof( T ), value );
        }

        /// <summary>
        /// Search for compatible constructors.
        /// </summary>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        private bool HasCompatibleConstructor( Type sourceType )
        {
            // GetConstructors returns only public instance constructors. A parameter of type
            // Object matches every source type.
            return typeof( T ).GetConstructors()
                .Select( ctor => ctor.GetParameters() )
                .Any( p =>
                    p.Length == 1 &&
                    p[0].ParameterType.IsAssignableFrom( sourceType )
                    );
        }
    }
}
