/*
 * Renders a button grid of the current category's child categories. The list is sorted client-side
 * by `name` through the `orderByAlphaNumeric` filter. Each button shows the category name,
 * truncated if too long, with its `itemCount` in a badge. Clicking a button passes that category
 * to `onSelectCategory`. The output is one fixed literal with no server-side values, so an empty
 * or missing `children` list simply leaves the container empty.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/ItemCategoryFilter.cshtml")]
    internal sealed class Views_Pick_ItemCategoryFilter : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Emits the markup in one WriteLiteral call. The AngularJS repeat expands it in the
        /// browser, not on the server.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("<div class=\"item-selector\">\r\n    <div class=\"item w-100 w-xs-2/5 w-sm-3/5 w-md-4/5\" ng-repeat=\"category in $ctrl.category.children | orderByAlphaNumeric:\'name\'\">\r\n        <button type=\"button\"\r\n                ng-click=\"$ctrl.onSelectCategory(category)\">\r\n            <div class=\"flex-panel vcenter\">                            \r\n                <div class=\"flex-item fill overflow-hidden text-truncate pr-1\">{{ category.name }}</div>\r\n                <span class=\"badge\">{{ category.itemCount }}</span>\r\n            </div>\r\n        </button>\r\n    </div>\r\n</div>\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Injected before rendering, as are the other helpers below. None of them is read by this
        /// page.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
