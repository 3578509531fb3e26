/*
 * Pairs a culture, built from a culture code, with a display name given by the caller. The English
 * name, the code, the text direction and a flag image path are all derived from that culture.
 */
using System.Globalization;
using System.Windows;

namespace Eldatix.CD.Manager.Gui.Models
{
    /// <summary>
    /// Stores culture code and a display name.
    /// </summary>
    public class Language
    {
        private readonly string _name;
        private readonly CultureInfo _cultureInfo;

        public string Name => _name;

        public string EnglishName => _cultureInfo.EnglishName;
        public string Code => _cultureInfo.Name;

        public FlowDirection FlowDirection
        {
            get
            {
                if (_cultureInfo.TextInfo.IsRightToLeft)
                    return FlowDirection.RightToLeft;
                else
                    return FlowDirection.LeftToRight;
            }
        }

        public string ImagePath 
        {
            get { return string.Format("pack://application:,,,/images/flags/{0}.png", Code); }
        }
	 
        public Language(string cultureCode, string name)
        {
            // An unknown culture code makes the CultureInfo constructor throw, so no Language is
            // created.
            _cultureInfo = new CultureInfo(cultureCode);
            _name = name;
        }
    }
}
