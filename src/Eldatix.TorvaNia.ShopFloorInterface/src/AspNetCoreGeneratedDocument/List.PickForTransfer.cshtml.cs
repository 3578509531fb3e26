/*
 * Renders the transfer list selection page as fixed HTML for a client-side AngularJS controller.
 * ExecuteAsync writes the markup in one pass with WriteLiteral and inserts localized captions from
 * ServerResources with Write, which HTML-encodes them. The page uses no server-side model:
 * sorting, text filtering, the ui-grid list, grid scrolling and cancel are all bound to members of
 * $ctrl, which the browser evaluates after the page arrives. The output order is exactly the order
 * of the write calls, so markup opened in one literal is closed only by a later one.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (2,2)-(33,14) "Views/PickForTransfer/List.cshtml"

#line default
#line hidden
#nullable disable

    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#nullable restore
    /// <summary>
    /// Each checksum pairs a SHA-256 hash with a view path, this page and the shared _ViewImports,
    /// so the hosting layer can tell whether this class still matches its source; the identifier
    /// attribute gives the path by which the view is looked up.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"22a33b415e5e52338b0648ca681abb81f954388697a44fb6f5a0427ec9409a39", @"/Views/PickForTransfer/List.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute(@"Identifier", @"/Views/PickForTransfer/List.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickForTransfer_List : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = null;
        #pragma warning disable 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Creates the scope manager on first read and returns the same instance afterwards; it is
        /// wired to the page's own StartTagHelperWritingScope and EndTagHelperWritingScope so tag
        /// helper content can be buffered instead of going straight to the output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.HeadTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_HeadTagHelper;
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.BodyTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_BodyTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.InputTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_InputTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.DistributedCacheTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_DistributedCacheTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ImageTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ImageTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning restore 0169
        /// <summary>
        /// These injected properties are filled by the view activator from dependency injection
        /// before ExecuteAsync runs; the private setters keep other code from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// The helper is typed on dynamic because the page itself is a RazorPage of dynamic and
        /// declares no model type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #pragma warning disable 1998
        /// <summary>
        /// The body contains no await, which is why warning 1998 is switched off around it; every
        /// write goes to the page's output buffer synchronously, and the returned task finishes
        /// after the last literal.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (34,2)-(35,2) "Views/PickForTransfer/List.cshtml"
// cg-busy and promise-handler are both bound to $ctrl.resourcePromise, so the busy display and the
// error handling follow the same pending request.
WriteLiteral("\r\n<section name=\"pickFortransferList\"\r\n         promise-handler=\"{error:$ctrl.resourcePromise}\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n    <div class=\"flex-panel coldir\">\r\n\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label fill\">\r\n                    ");
#nullable restore
#line (42,21)-(42,76) "Views/PickForTransfer/List.cshtml"
               // Write HTML-encodes the localized caption, so a translation containing characters
               // such as less-than signs appears as text instead of changing the markup.
               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectTransferList);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </div>

                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""$ctrl.openSortSelector()""
                        disable-focus");
            // The title attribute is built in parts: the prefix holds the whitespace and opening
            // quote, the final argument says one value part follows, and EndWriteAttribute adds
            // the closing quote. The other numbers are offsets into the view source and never
            // appear in the HTML.
            BeginWriteAttribute("title", " \r\n                        title=\"", 733, "\"", 790, 1);
#nullable restore
#line (48,33)-(48,77) "Views/PickForTransfer/List.cshtml"
// Passing false for isLiteral makes the SortBy text encoded as an attribute value, so a quote
// inside the translation cannot end the title early.
WriteAttributeValue("", 767, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 767, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The grid element keeps the id transferList because shell-grid-scroll below names it
            // by that same string; renaming one without the other would leave the scroll control
            // pointing at nothing. The two joined string parts form one continuous literal.
            WriteLiteral(">\r\n                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                </button>\r\n\r\n                <text-filter filter=\"$ctrl.filter\"\r\n                             class=\"text-filter\"\r\n                             on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n            </div>\r\n            <div class=\"flex-item fill section-separator\">\r\n                <div class=\"flex-item-content\">\r\n                    <div id=\"transferList\" \r\n                         ui-grid=\"$ctrl.gridOptions\"\r\n                          style=\"height: 100%;\"\r\n                         ui-grid-selection\r\n                         grid-resize-watch=\"true\"\r\n                         grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n                </div>\r\n            </div>\r\n            <div class=\"flex-item end\">\r\n                <shell-grid-scroll class=\"component\" grid-element=\"\'transferList\'\" />\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div cl" +
                "ass=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (83,85)-(83,134) "Views/PickForTransfer/List.cshtml"
                                                                                // The encoded Cancel caption follows the icon span
                                                                                // inside the footer button that calls
                                                                                // $ctrl.cancel().
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Closes the button, footer, panels and section opened by the earlier literals; the
            // document is only well-formed when all writes run to this point in order.
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
