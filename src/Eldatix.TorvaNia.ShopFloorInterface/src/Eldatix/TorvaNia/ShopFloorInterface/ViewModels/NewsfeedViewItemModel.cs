/*
 * Carries one news feed entry to a view. Description is an HtmlString, so Razor writes it without
 * HTML-encoding, unlike the plain string fields.
 */
using Microsoft.AspNetCore.Html;

namespace Eldatix.TorvaNia.ShopFloorInterface.ViewModels
{
    public class NewsfeedViewItemModel
    {
        public string Title { get; set; }
        public HtmlString Description { get; set; }
        public string PublicationDate { get; set; }
        public string Authors { get; set; }
        public string Link { get; set; }
    }
}
