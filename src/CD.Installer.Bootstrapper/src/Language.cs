/*
 * Pairs a display name with a CultureInfo built from a culture code, and builds the pack URI of a
 * flag image named after the culture's name.
 */
using System.Globalization;
using System.Reflection;

namespace Eldatix.CD.Installer.Bootstrapper
{
    public class Language
    {
        private readonly string _name;
        private readonly CultureInfo _cultureInfo;

        public string Name
        {
            get { return _name; }
        }

        public string Code
        {
            get { return _cultureInfo.Name; }
        }

        public string ImagePath
        {
            get
            {
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                // For code "de-DE" this gives "/<assembly>;component/images/flags/de-DE.png".
                return "/" + assemblyName + ";component/images/flags/" + Code + ".png";
            }
        }

        public Language(string cultureCode, string name)
        {
            // An unknown culture code throws CultureNotFoundException here.
            _cultureInfo = new CultureInfo(cultureCode);
            _name = name;
        }
    }
}
