namespace Eldatix.AP.Common.Configuration
{
    /// <summary>
    /// Conversion to T and the result for an unknown key are up to each implementation.
    /// </summary>
    public interface IConfigurationReader
    {
        /// <summary>
        /// Provides a setting of a given name.
        /// </summary>
        /// <typeparam name="T">Expected type of a setting value.</typeparam>
        /// <param name="key">Required.</param>
        /// <returns>Value of a setting converted to T.</returns>
        T GetSetting<T>(string key);
    }
}
