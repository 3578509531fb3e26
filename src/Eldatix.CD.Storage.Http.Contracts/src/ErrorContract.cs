/*
 * Carries an error code and message, serialized as an Error element.
 */
namespace Eldatix.CD.Storage
{
    using System.Xml.Serialization;

    [XmlRoot("Error")]
    public sealed class ErrorContract
    {
        /// <summary>
        /// XmlSerializer requires a parameterless constructor; without it this type cannot be
        /// serialized.
        /// </summary>
        public ErrorContract()
        {
        }

        public ErrorContract(string code, string message)
        {
            this.Code = code;
            this.Message = message;
        }

        [XmlElement]
        public string Code { get; set; }

        [XmlElement]
        public string Message { get; set; }
    }
}
