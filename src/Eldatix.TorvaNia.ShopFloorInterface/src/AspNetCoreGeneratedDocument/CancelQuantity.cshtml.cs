#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (2,2)-(36,14) "Views/PickForTransfer/CancelQuantity.cshtml"

#line default
#line hidden
#nullable disable

    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#nullable restore
    /// <summary>
    /// Each checksum attribute pairs an algorithm name and a SHA-256 hex digest with the path of a
    /// source view this page depends on, first the view itself and then _ViewImports. The
    /// identifier attribute gives the path under which MVC resolves this page, so a request for
    /// that view path reaches this class. CreateNewOnMetadataUpdate asks hot reload to build a new
    /// type rather than patch this one in place. With a dynamic model type, any model passed in is
    /// accepted, and the markup below reads nothing from it.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"393c419437255e1a04dd72fa62ac5ba17425f6b31200f992369768dd9258bcce", @"/Views/PickForTransfer/CancelQuantity.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute(@"Identifier", @"/Views/PickForTransfer/CancelQuantity.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickForTransfer_CancelQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
        /// Created on first access and reused for the life of this page instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    // The manager receives this page's StartTagHelperWritingScope and
                    // EndTagHelperWritingScope methods as delegates, so a scope it opens buffers
                    // output on this page until the matching end call.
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
        /// MVC's page activator sets these before rendering. The private setters keep other code
        /// from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// With ModelExpressionProvider above, these are the helpers MVC's activator fills on every
        /// Razor page: Url for building links, Component for view components, Json for serializing
        /// values into script and Html for HTML helpers.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is typed IHtmlHelper&lt;dynamic&gt; to match the page's dynamic model type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so it completes synchronously. The HTML comes out in exactly the
        /// order of these calls.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (37,2)-(40,2) "Views/PickForTransfer/CancelQuantity.cshtml"
// cg-busy gets an array, so the busy overlay stays while either resourcePromise or loadPromise is
// still pending. promise-handler receives only loadPromise, under its error key.
WriteLiteral("\r\n<section name=\"cancelQuantity\"\r\n         class=\"stretch-vertically module-page\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.resourcePromise, $ctrl.loadPromise]\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"module-page-header\">\r\n                        <span class=\"page-label fill\">\r\n                            <span>");
#nullable restore
#line (50,29)-(50,99) "Views/PickForTransfer/CancelQuantity.cshtml"
                       // Write HTML-encodes the label, so characters such as angle brackets show
                       // as text.
                       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CancelItemsForTransferList);

#line default
#line hidden
#nullable disable
            // The + splits this constant inside 'itemsList'; the two halves join into one string.
            // Renaming the grid means editing the id attribute and both halves of the quoted name.
            // The single quotes make the name a string inside the AngularJS expression.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.displayDeviceInfo}}</span>\r\n                        </span>\r\n\r\n                        <text-filter filter=\"$ctrl.filter\" \r\n                                     class=\"text-filter\"\r\n                                     on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"itemsList\" class=\"image-list multline-header\"\r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%;\"\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n                        </div>\r\n                    </div>\r\n                    <div class=\"flex-item end\">\r\n                        <shell-grid-scroll class=\"component\" grid-element=\"\'itemsLis" +
                "t\'\" />\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.close()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (76,85)-(76,134) "Views/PickForTransfer/CancelQuantity.cshtml"
                                                                                // The label lands after the xmark icon and the
                                                                                // single space that the preceding literal ends with.
                                                                                // The button's behaviour is wired on the client
                                                                                // through ng-click, so the server supplies only this
                                                                                // encoded text.
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Confirm stays disabled while $ctrl.isValid is falsy, so a click cannot reach save()
            // in that state. Cancel calls close(), not a method named cancel.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        ng-disabled=""!$ctrl.isValid""
                        ng-click=""$ctrl.save()"">
                    <span class=""fa-regular fa-pen-to-square ssicon ssicon-ok""></span> ");
#nullable restore
#line (82,85)-(82,134) "Views/PickForTransfer/CancelQuantity.cshtml"
                                                                                // Follows the same pattern as the Cancel label: the
                                                                                // icon and its trailing space come from the literal,
                                                                                // then the encoded Confirm text. Whether the button
                                                                                // can be clicked is decided only by ng-disabled on
                                                                                // the client, so the server writes the same text in
                                                                                // every state.
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes, in order, the confirm button, the footer toolbar, the footer, the outer
            // coldir flex panel and the section, which balances every element still open from the
            // earlier literals. An element added anywhere above needs its closing tag placed so
            // this nesting still holds, because no code checks it.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
