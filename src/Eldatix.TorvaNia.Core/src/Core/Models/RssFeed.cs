/*
 * Feed-level data that RssFeedService.GetRssFeed fills from a loaded syndication feed, items
 * included.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Core.Models;

public class RssFeed
{
    public string Title { get; set; }
    public string Description { get; set; }
    public DateTimeOffset LastUpdated { get; set; }
    public ICollection<RssFeedItem> Items { get; set; }
}
