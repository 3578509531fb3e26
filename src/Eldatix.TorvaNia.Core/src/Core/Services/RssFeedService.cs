using System.Linq;
using System.Xml;
using Eldatix.TorvaNia.Core.Models;

namespace Eldatix.TorvaNia.Core.Services;

public class RssFeedService
{
    /// <summary>
    /// feedUri goes straight to XmlReader.Create and the feed loads synchronously. A feed or item
    /// without a title, description or summary gets null for that value.
    /// </summary>
    public RssFeed GetRssFeed(string feedUri)
    {
        using var rssreader = XmlReader.Create(feedUri);
        var items = System.ServiceModel.Syndication.SyndicationFeed.Load(rssreader);

        return new RssFeed
        {
            Title = items.Title?.Text,
            Description = items.Description?.Text,
            LastUpdated = items.LastUpdatedTime,
            Items = items.Items.Select(x => new RssFeedItem
            {
                Title = x.Title?.Text,
                Description = x.Summary?.Text,
                PublicationDate = x.PublishDate,
                Authors = x.Authors?.Select(author => new RssFeedAuthor
                {
                    Name = author.Name,
                    Email = author.Email,
                })?.ToArray(),
                Links = x.Links?.Select(link => link.GetAbsoluteUri())?.ToArray()
            }).ToArray()
        };
    }
}
