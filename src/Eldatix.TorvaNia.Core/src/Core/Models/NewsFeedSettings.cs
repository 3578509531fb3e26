/*
 * Plain settings: an enable flag, a feed address and a date format.
 */
namespace Eldatix.TorvaNia.Core.Models;

public class NewsFeedSettings
{
    public bool IsEnabled { get; set; }
    public string Address { get; set; }
    public string DateTimeFormat { get; set; }
}
