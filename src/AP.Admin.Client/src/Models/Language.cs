/*
 * A selectable UI language; ImagePath derives the flag image from the code, so "de" gives
 * "images/flags/de.png".
 */
using System.Windows;

namespace Eldatix.CD.Admin.Client.Models
{
    public class Language
    {
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public string Code { get; set; }
        public string ImagePath
        {
            get
            {
                return "images/flags/" + Code + ".png";
            }
        }
        public FlowDirection FlowDirection { get; set; }
    }
}
