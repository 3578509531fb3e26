/*
 * Renders the page that lists storage items to pick for a transfer, as fixed HTML driven by a
 * client-side AngularJS controller. ExecuteAsync writes literal markup and HTML-encoded captions
 * from ServerResources in one fixed sequence, with no server-side model or branching. Which footer
 * buttons appear and when picking can finish is decided in the browser by ng-if and ng-disabled
 * expressions over $ctrl flags, such as canChangeQuantityDuringPick, canChangeQuantity,
 * canDisplayProcessedButton and isValid. The header holds the caption, a sort button and a text
 * filter, and the middle holds a ui-grid with row selection.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (2,2)-(34,14) "Views/PickForTransfer/PickOpenStorageItems.cshtml"

#line default
#line hidden
#nullable disable

    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#nullable restore
    /// <summary>
    /// The two SHA-256 checksums tie this class to the current text of its view and of
    /// _ViewImports, so the hosting layer can detect a mismatch; the identifier is the view path
    /// used for lookup.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7d78e95f519efb97959d61d343636fe568b2a8660456a713c578af65ac9790ef", @"/Views/PickForTransfer/PickOpenStorageItems.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute(@"Identifier", @"/Views/PickForTransfer/PickOpenStorageItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickForTransfer_PickOpenStorageItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
        /// Builds the scope manager on first access and keeps it in the backing field, wiring it to
        /// this page's writing-scope methods so tag helper output can be captured into a buffer.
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
        /// Filled by the view activator from dependency injection before rendering; the private
        /// setters stop other code from swapping the helpers.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #pragma warning disable 1998
        /// <summary>
        /// No await occurs in the body, so warning 1998 is suppressed; all writes are synchronous
        /// and the task completes once the closing section tag is written.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (35,2)-(38,2) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
// cg-busy on the section is tied to $ctrl.resourcePromise, so the page shows as busy while that
// promise is pending.
WriteLiteral("\r\n<section name=\"pickForTransferOpenstorage\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
#nullable restore
#line (44,23)-(44,77) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                 // The ItemsToPick caption is HTML-encoded by Write and placed inside the header
                 // span.
                 Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ItemsToPick);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</span>
            </div>

            <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""$ctrl.openSortSelector()""");
            // Starts the title attribute on the sort button; the last argument, 1, announces one
            // value part, and the other numbers are offsets into the view source rather than
            // output.
            BeginWriteAttribute("title", "\r\n                        title=\"", 583, "\"", 639, 1);
#nullable restore
#line (48,33)-(48,77) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
// With isLiteral false the SortBy translation is attribute-encoded, so quotes or angle brackets in
// it cannot break the button tag.
WriteAttributeValue("", 616, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 616, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Here the title is written before disable-focus, so this literal finishes the opening
            // tag. The grid is bound to $ctrl.gridOptions with row selection, and grid-resize
            // passes resize events to $ctrl.onGridResized.
            WriteLiteral(@"
                        disable-focus>
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
             </button>

            <text-filter filter=""$ctrl.filter"" 
                        class=""text-filter""
                        on-filter-changed=""$ctrl.onFilter(filter)""></text-filter>  
        </div>

        <div class=""flex-item fill section-separator"">
            <div class=""flex-item-content"">
                <div ui-grid=""$ctrl.gridOptions""
                    ui-grid-selection
                    style=""height: 100%;""
                    grid-resize-watch=""true""
                    grid-resize=""$ctrl.onGridResized($event)""></div>
            </div>
        </div>

        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <div class=""flex-panel autosize"">
                    <button type=""button""
                            ng-click=""$ctrl.cancel()""
                            class=""btn");
            // This write continues the class attribute left open by the previous literal, so the
            // two together produce class btn btn-default btn-touch btn-info; nothing may be
            // written between them.
            WriteLiteral(" btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> \r\n                        ");
#nullable restore
#line (81,25)-(81,74) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                   // Encoded Cancel caption for the button that calls $ctrl.cancel().
                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The revert button shows only when both canChangeQuantityDuringPick and
            // canChangeQuantity are true.
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-if=""$ctrl.canChangeQuantityDuringPick && $ctrl.canChangeQuantity""
                            ng-click=""$ctrl.onRevertChangedQuantities()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-backward-step ssicon ssicon-revert""></span>
                        ");
#nullable restore
#line (86,25)-(86,92) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                   // Encoded caption for the revert button, which calls
                   // $ctrl.onRevertChangedQuantities().
                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RevertChangedQuantities);

#line default
#line hidden
#nullable disable
            // This condition negates canChangeQuantity, so with canChangeQuantityDuringPick true
            // exactly one of the two quantity buttons shows. For example, canChangeQuantity false
            // shows only this button, and once it turns true only the revert button shows. With
            // canChangeQuantityDuringPick false, neither appears.
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-if=""$ctrl.canChangeQuantityDuringPick && !$ctrl.canChangeQuantity""
                            ng-click=""$ctrl.onChangePickedQuantity()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-scale-balanced ssicon ssicon-change-quantity""></span>
                        ");
#nullable restore
#line (91,25)-(91,91) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                   // Encoded caption for the button that calls $ctrl.onChangePickedQuantity().
                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ChangePickedQuantity);

#line default
#line hidden
#nullable disable
            // The mark-as-picked button depends only on canDisplayProcessedButton, independent of
            // the two quantity buttons, and calls $ctrl.setAsProcessed().
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-if=""$ctrl.canDisplayProcessedButton""
                            ng-click=""$ctrl.setAsProcessed()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-reply-all ssicon ssicon-select_all""></span>
                        ");
#nullable restore
#line (96,25)-(96,85) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                   // Encoded MarkAsPicked caption inside that button.
                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MarkAsPicked);

#line default
#line hidden
#nullable disable
            // The empty fill item pushes the finish button to the far end of the toolbar.
            // ng-disabled keeps the button visible but unclickable while $ctrl.isValid is false,
            // so $ctrl.pickItems() can only run from a valid state.
            WriteLiteral(@"
                    </button>

                </div>

                <div class=""flex-item fill""></div>
                <button type=""button""
                        ng-disabled=""!$ctrl.isValid""
                        ng-click=""$ctrl.pickItems()""
                        class=""btn btn-default btn-touch btn-primary"">
                    <span class=""fa-solid fa-arrow-up ssicon ssicon-pick""></span> ");
#nullable restore
#line (105,85)-(105,137) "Views/PickForTransfer/PickOpenStorageItems.cshtml"
                                                                                // Encoded PickingFinished caption placed after the
                                                                                // pick icon.
                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PickingFinished);

#line default
#line hidden
#nullable disable
            // Closes the toolbar, panels and section opened by earlier writes, so the markup
            // balances only after the whole sequence has run.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
