/*
 * Holds the news feed settings for form binding. Address must be present but may be an empty
 * string, and DateTimeFormat is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldatix.TorvaNia.ShopFloorInterface.ViewModels
{
    public class NewsFeedSettingsViewModel
    {
        [Required]
        public bool IsEnabled { get; set; }
        [Required(AllowEmptyStrings = true)]
        public string Address { get; set; }
        public string DateTimeFormat { get; set; }
    }
}
