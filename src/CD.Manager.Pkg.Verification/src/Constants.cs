/*
 * Holds the fixed names the package verifier looks up: the name of the checksum manifest entry
 * inside the archive and the XML element names read from that manifest.
 */
namespace Eldatix.CD.Manager.Pkg.Verification
{
    class Constants
    {
        public class FileNames
        {
            /// <summary>
            /// This is matched against the entry's file name without its folders, so an entry with
            /// this name in any folder is treated as the manifest and left out of the content
            /// checks.
            /// </summary>
            public const string SignatureFile = "checksum.xml";
        }

        public class XmlElementNames
        {
            public const string Signature = "Signature";

            public const string Root = "Root";
            public const string Item = "Item";
            public const string Uri = "Uri";
            public const string Checksum = "Checksum";
        }

        public class RSA
        {
            public const string PublicKey = "<RSAKeyValue><Modulus>wYjU5SDXW9vYEH/XIGTqaShPqrGDhsn8JdRt5mazj4JoK1EgMmf6PhgKmbN7ddZUDiZcPeyEzIqLkE37jLBEDLRNUPUnFNS23BgwZ7seVN0VzOM4639WYKeYAI0Ia8it1byVSEFPS5yBrOD5RMc1wXcW9ua1aUvWD7XIvRiOYNE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            public const string KeyContainerName = "XML_DSIG_RSA_KEY";
        }
    }
}
