/*
 * Converts int or uint values to enum T; undefined values are not rejected.
 */
using System;

namespace Eldatix.CD.Core
{
	public static class Tools
	{
		#region Methods

		public static T GetEnum<T>(int value) => (T)Enum.ToObject(typeof(T), value);

		public static T GetEnum<T>(uint value) => (T)Enum.ToObject(typeof(T), value);

		#endregion
	}
}
