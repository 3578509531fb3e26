using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System;

namespace Eldatix.CD.Reflection
{
	/// <summary>
	/// Extends the methods of the PropertyInfo class.
	/// </summary>
	public static class PropertyInfoExtension
	{
		/// <summary>
		/// Sets the value of a property converting provided value to a type accepted by the property if needed.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">Value of '<paramref name="obj" />' cannot be null.
		///<para>– or –</para>
		///Value of '<paramref name="property" />' cannot be null.
		/// </exception>
		/// <exception cref="System.InvalidOperationException"> <paramref name="value" /> is not null but <paramref name="property" /> type is not assignable from <paramref name="value" />'s type and <see cref="TypeConverter"/> of <paramref name="property" />'s type cannot convert from it. </exception>
		/// <param name="property"></param>
		/// <param name="obj">Object to set the value on.</param>
		/// <param name="value">Value to be set.</param>
		public static void SetValueConverted( this PropertyInfo property, object obj , object value)
		{
			if ( obj == null )
				throw new ArgumentNullException( "obj" );

			if ( property == null )
				throw new ArgumentNullException( "property" );

            // Registers the FileInfo and DirectoryInfo converters before GetConverter runs.
            // Without this, the default converters for those types would be returned, and a string
            // path would hit the exception below.
            CDTypeDescriptors.EnsureInitialized();

            object setValue = value;

            // A null value, or one already of the property's type, is passed to SetValue
            // unchanged. Only a mismatched non-null value is converted.
            if ( value != null && !property.PropertyType.IsInstanceOfType( value ) )
			{
				TypeConverter converter = TypeDescriptor.GetConverter( property.PropertyType );

				// Checking first makes an unconvertible value fail with an
				// InvalidOperationException that names the property and both types.
				if ( ! converter.CanConvertFrom( value.GetType() ) )
				{
					throw new InvalidOperationException(
						String.Format( "Property {0}.{1} ", property.DeclaringType, property.Name ) +
						String.Format( "is of type {0} whose ", property.PropertyType) +
						String.Format( "TypeConverter cannot convert from {0}.", value.GetType() ) );
				}

				setValue = converter.ConvertFrom( value );
			}

			property.SetValue( obj, setValue, null );
		}
	}

    /// <summary>
    /// Class needed because of type initialization issues.
    /// </summary>
    internal static class CDTypeDescriptors
    {
        /// <summary>
        /// Flag determining whether TypeDescriptors are already initialized.
        /// </summary>
        private static int _initialized = 0;

        /// <summary>
        /// Ensures that type descriptors are initialized. As a result users can
        /// call our methods from within their static contructors.
        /// </summary>
        public static void EnsureInitialized()
        {
            // Only the call that moves the flag from 0 to 1 registers the converters. Every later
            // call returns here, so the attributes are added once.
            if ( Interlocked.CompareExchange(ref _initialized, 1, 0) != 0 )
                return;

            //enables us to pass DirectoryInfo and FileInfo as default parameters with .NET ConfigurationProperty attribute
            TypeDescriptor.AddAttributes( typeof( FileInfo ), new TypeConverterAttribute( typeof( ConstructorTypeConverter<FileInfo> ) ) );
            TypeDescriptor.AddAttributes( typeof( DirectoryInfo ), new TypeConverterAttribute( typeof( ConstructorTypeConverter<DirectoryInfo> ) ) );
        }
    }
}
