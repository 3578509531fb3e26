/*
 * Holds the title, summary, authors, links and publication date that RssFeedService copies from
 * one syndication item.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Core.Models;

/// <summary>
/// Represents a single RSS item.
/// </summary>
public class RssFeedItem
{
    public string Title { get; set; }
    public string Description { get; set; }
    public ICollection<RssFeedAuthor> Authors { get; set; }
    /// <summary>
    /// Each link is stored already resolved to an absolute Uri.
    /// </summary>
    public ICollection<Uri> Links { get; set; }
    public DateTimeOffset PublicationDate { get; set; }
}
