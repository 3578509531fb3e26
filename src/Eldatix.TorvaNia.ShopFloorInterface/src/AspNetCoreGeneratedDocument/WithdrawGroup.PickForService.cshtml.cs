/*
 * Renders the withdrawal page for picking items for service, as fixed HTML bound to a client-side
 * AngularJS controller. ExecuteAsync writes literal markup in order and inserts HTML-encoded
 * captions from ServerResources; the server makes no decisions and uses no model. In the browser,
 * the header shows the storage module name through Angular interpolation, the grid lists items
 * with selection and a linked scroll control, and the footer shows a cancel button while vending
 * is in progress. It also shows one of three close prompts, chosen by the isDoorDevice and
 * isControlledStorageModule flags.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (2,2)-(33,14) "Views/PickForService/WithdrawGroup.cshtml"

#line default
#line hidden
#nullable disable

    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#nullable restore
    /// <summary>
    /// Checksums of this view and of _ViewImports let the hosting layer detect when the class no
    /// longer matches its source; the identifier gives the lookup path.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"ca978c27a7da4470bf184bdf391bfef9a122becd39f63b9abaa9e55a0b30265a", @"/Views/PickForService/WithdrawGroup.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute(@"Identifier", @"/Views/PickForService/WithdrawGroup.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickForService_WithdrawGroup : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
        /// Lazily creates one scope manager bound to this page's writing-scope methods and returns
        /// it on every later read.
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
        /// Set by the view activator through dependency injection before rendering; the private
        /// setters keep outside code from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        #pragma warning disable 1998
        /// <summary>
        /// The body never awaits, hence the 1998 suppression; every write is synchronous and the
        /// task ends after the last literal.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (34,2)-(35,2) "Views/PickForService/WithdrawGroup.cshtml"
// cg-busy ties the section's busy state to $ctrl.resourcePromise.
WriteLiteral("\r\n<section name=\"pickForServiceWithdrawGroup\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
#nullable restore
#line (41,17)-(41,71) "Views/PickForService/WithdrawGroup.cshtml"
          // Write HTML-encodes the ItemsToPick caption before it goes into the header span.
          Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ItemsToPick);

#line default
#line hidden
#nullable disable
// The double braces around $ctrl.storageModule are not processed on the server and reach the
// browser as typed, where Angular interpolation replaces them with the module name.
WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // Opens the title attribute of the sort button; the trailing 1 says one value part
            // follows, and the remaining numbers are offsets into the view source, not output.
            BeginWriteAttribute("title", "\r\n                    title=\"", 630, "\"", 682, 1);
#nullable restore
#line (46,33)-(46,77) "Views/PickForService/WithdrawGroup.cshtml"
// isLiteral false means the SortBy translation is attribute-encoded, so a quote in it cannot close
// the title.
WriteAttributeValue("", 659, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 659, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The grid's id imageList must match the string given to shell-grid-scroll further
            // down, or the scroll control has no grid to drive. The cancel button uses ng-show, so
            // it stays in the DOM and is only hidden while isVendingInProgress is false.
            // ng-disabled blocks repeated clicks while isCancellingManipulation is true.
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
                <div id=""imageList""
                        ui-grid=""$ctrl.gridOptions""
                        ui-grid-selection
                        style=""height: 100%""
                        grid-resize-watch=""true""
                        grid-resize=""$ctrl.onGridResized($event)"">
                </div>
            </div>
        </div>

        <div class=""flex-item end section-separator"">
            <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-click=""$ctrl.cancel()""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
#nullable restore
#line (76,21)-(76,70) "Views/PickForService/WithdrawGroup.cshtml"
               // Encoded Cancel caption inside the button that calls $ctrl.cancel().
               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The fill item pushes the prompt container to the end of the toolbar; the first
            // prompt is for door devices.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <div class=""primary-icon-container"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                    <div ng-if=""$ctrl.isDoorDevice"">");
#nullable restore
#line (81,54)-(81,113) "Views/PickForService/WithdrawGroup.cshtml"
                                // Encoded CloseDoorToContinue text, shown when $ctrl.isDoorDevice
                                // is true.
                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDoorToContinue);

#line default
#line hidden
#nullable disable
            // The second prompt needs a non-door device with a controlled storage module.
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
#nullable restore
#line (82,88)-(82,150) "Views/PickForService/WithdrawGroup.cshtml"
                                                                                 // Encoded CloseDrawerToContinue text for that case.
                                                                                 Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDrawerToContinue);

#line default
#line hidden
#nullable disable
            // The three ng-if conditions cover every pair of flag values exactly once. For
            // example, isDoorDevice false with isControlledStorageModule true shows only the
            // drawer prompt, and both flags false leave only the location prompt.
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
#nullable restore
#line (83,89)-(83,152) "Views/PickForService/WithdrawGroup.cshtml"
                                                                                  // Encoded CloseLocationToContinue text, the fallback
                                                                                  // when neither flag is set.
                                                                                  Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseLocationToContinue);

#line default
#line hidden
#nullable disable
            // Ends the prompt and closes the toolbar, panels and section, which completes the page
            // markup.
            WriteLiteral(@"</div>                    
                </button>
            </div>
        </div>
    </div>

</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
