#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (2,2)-(33,14) "Views/PickForTransfer/ItemList.cshtml"

#line default
#line hidden
#nullable disable

    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#nullable restore
    /// <summary>
    /// The _ViewImports checksum carries the same digest as the one on the cancel-quantity page,
    /// because both pages import that one file; the first attribute covers this view alone. The
    /// identifier path is the key under which MVC resolves this page. The dynamic model type means
    /// the page accepts any model, though its markup reads none.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"6469fe9a801dc53f33d55889d6fabe92c1a82a346dac73290ff77acfac685aa2", @"/Views/PickForTransfer/ItemList.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute(@"Identifier", @"/Views/PickForTransfer/ItemList.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickForTransfer_ItemList : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
                    // Passing StartTagHelperWritingScope and EndTagHelperWritingScope as delegates
                    // lets the manager redirect output into buffers owned by this page while a
                    // scope is open.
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
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is typed with dynamic to match the page's model type; the activator fills it and
        /// the four helpers above before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so it completes synchronously. Output order is the call order.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (34,2)-(35,2) "Views/PickForTransfer/ItemList.cshtml"
// AngularJS treats != as loose inequality, so stockName hides its span when it is null or
// undefined. The parentheses therefore never appear empty. The busy overlay waits on both
// promises, but promise-handler reports errors only from loadPromise.
WriteLiteral("\r\n<section name=\"pickfortransferItemList\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.resourcePromise, $ctrl.loadPromise]\"\r\n         class=\"module-page form-horizontal\">\r\n    <div class=\"flex-panel coldir\">\r\n\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label fill\">\r\n                    <span>{{$ctrl.actionList.deviceName}}</span>\r\n                    <span ng-if=\"$ctrl.actionList.stockName != null\">({{$ctrl.actionList.stockName}})</span>\r\n                </div>\r\n\r\n                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.openSortSelector()\"\r\n                        disable-focus");
            // One title value, with offsets that do not affect the HTML. The prefix is 33
            // characters, so 873 + 33 = 906. The value is 23 characters, so 906 + 23 = 929. A null
            // SortBy drops the title attribute entirely.
            BeginWriteAttribute("title", "\r\n                        title=\"", 873, "\"", 929, 1);
#nullable restore
#line (49,33)-(49,77) "Views/PickForTransfer/ItemList.cshtml"
// The empty prefix puts nothing between the opening quote and the value. The final false marks the
// value as code rather than literal text, so Write HTML-encodes it, and a label containing a quote
// or an ampersand still leaves the attribute well formed.
WriteAttributeValue("", 906, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 906, 23, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote that BeginWriteAttribute received as its suffix.
            // BeginWriteAttribute was told to expect exactly one value, so it holds the prefix
            // back until that value arrives. That is how a null SortBy removes the attribute
            // rather than leaving an empty title. The count there and the number of
            // WriteAttributeValue calls in between have to stay equal.
            EndWriteAttribute();
            // The button's bracket closes at the start of this literal, which is why disable-focus
            // comes before the title here. The id pickTransferList must equal the quoted name
            // passed to shell-grid-scroll.
            WriteLiteral(">\r\n                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                </button>\r\n\r\n                <text-filter filter=\"$ctrl.filter\"\r\n                             class=\"text-filter\"\r\n                             on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n            </div>\r\n\r\n            <div class=\"flex-item fill section-separator\">\r\n                <div class=\"flex-item-content\">\r\n                    <div id=\"pickTransferList\"\r\n                         ui-grid=\"$ctrl.gridOptions\" \r\n                         style=\"height: 100%;\"\r\n                        grid-resize-watch=\"true\"\r\n                        grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n                </div>\r\n            </div>\r\n            <div class=\"flex-item end section-separator\">\r\n                   <shell-grid-scroll class=\"component\" grid-element=\"\'pickTransferList\'\" />\r\n            </div>\r\n            \r\n            <div class=\"flex-item\">\r\n ");
            // Continues straight on from the previous literal. The leading spaces are the rest of
            // the indentation that string began. data-ng-click is the same directive as ng-click,
            // because AngularJS strips the data- prefix.
            WriteLiteral(@"               <div class=""footer-toolbar"">
                    <div class=""flex-item bottom"">
                        <button class=""btn btn-default btn-touch btn-info""
                                type=""button""
                                data-ng-click=""$ctrl.selectAllForPick()"">
                            <span class=""fa-solid fa-check ssicon ssicon-ok""></span> ");
#nullable restore
#line (88,89)-(88,141) "Views/PickForTransfer/ItemList.cshtml"
                                                                                // The Select All label follows the check icon and
                                                                                // the trailing space of the previous literal.
                                                                                // selectAllForPick() runs on the client, so the
                                                                                // server supplies only this text.
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectAll);

#line default
#line hidden
#nullable disable
            // Closes the Select All button, its bottom flex item, the inner footer-toolbar, the
            // flex item around it and the module-page-box panel, then opens the page footer. The
            // footer-toolbar class therefore appears twice, once inside the list box and once in
            // the footer, so a selector using that class alone matches both.
            WriteLiteral(@"
                        </button>
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-chevron-left ssicon ssicon-a_backward""></span> ");
#nullable restore
#line (99,85)-(99,136) "Views/PickForTransfer/ItemList.cshtml"
                                                                                // The Previous label sits on a button whose handler
                                                                                // is $ctrl.cancel().
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Previous);

#line default
#line hidden
#nullable disable
            // Confirm calls pick() and stays disabled while pickAllowed is falsy.
            WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-disabled=\"!$ctrl.pickAllowed\"\r\n                        data-ng-click=\"$ctrl.pick()\">\r\n                    <span class=\"fa-solid fa-arrow-up ssicon ssicon-pick\"></span> ");
#nullable restore
#line (106,85)-(106,134) "Views/PickForTransfer/ItemList.cshtml"
                                                                                // The Confirm label follows the arrow-up icon.
                                                                                // Whether the button is enabled comes only from
                                                                                // data-ng-disabled on the client, so the server
                                                                                // writes the same text whether or not picking is
                                                                                // allowed.
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes the Confirm button, the footer toolbar, the footer, the outer coldir flex
            // panel and the section, which balances every element still open from the earlier
            // literals.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>                                              \r\n</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
