/*
 * Author name and email, copied per author by RssFeedService.
 */
namespace Eldatix.TorvaNia.Core.Models;

public class RssFeedAuthor
{
    public string Name { get; set; }
    public string Email { get; set; }
}
