/*
 * Renders the closing summary of a quantity adjustment. It shows a header with the summary label
 * and device name, a sort button, a grid and its scroll control, and a single Close button.
 * ExecuteAsync writes fixed HTML and localized labels in order, and the sorting, grid data and
 * closing are bound to $ctrl.
 */
namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.ApplicationParts;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    
    #nullable restore
#line 1 "/Views/QuantityAdjustment/Summary.cshtml"
using Resources = Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
    // The checksums are SHA-256 hashes of this view's file and the shared imports, and the
    // identifier is the path the page is found by.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"62ceeef66f26e276be3ab5d607aa3c0df39da1fc94e298584770e9100d3bddd7", @"/Views/QuantityAdjustment/Summary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/Summary.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment_Summary : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Appends markup in call order. There is no await, hence warning 1998 is disabled.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral(@"
<section name=""quantityAdjustmentSummary""
         class=""module-page form-horizontal"">

    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label fill"">
                    <span>");
#nullable restore
#line 14 "/Views/QuantityAdjustment/Summary.cshtml"
                     Write(Resources.ServerResources.AdjustmentSummary);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</span>
                    <span class=""sub-label"">{{$ctrl.deviceInfo.name}}</span>
                </div>

                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""$ctrl.openSortSelector()""
                        disable-focus");
            // The prefix begins with a space and a line break before title, keeping it separate
            // from disable-focus. If the single value is null, Razor drops the attribute entirely.
            BeginWriteAttribute("title", " \r\n                        title=\"", 729, "\"", 786, 1);
#nullable restore
#line 22 "/Views/QuantityAdjustment/Summary.cshtml"
WriteAttributeValue("", 763, Resources.ServerResources.SortBy, 763, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // No ui-grid-selection is attached, so grid rows here cannot be selected the way they
            // can in the other adjustment pages. This literal ends partway through the close()
            // call name, so it and the next call must stay adjacent.
            WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>
            </div>

            <div class=""flex-item fill section-separator"">
                <div class=""flex-item-content"">
                    <div id=""imageList""
                         ui-grid=""$ctrl.gridOptions""
                         style=""height: 100%""
                         grid-resize-watch=""true""
                         grid-resize=""$ctrl.onGridResized($event)"">
                    </div>
                </div>
            </div>

            <div class=""flex-item end"">
                    <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.c");
            WriteLiteral("lose()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line 61 "/Views/QuantityAdjustment/Summary.cshtml"
                                                                                 // The button's label is the Close resource string,
                                                                                 // HTML-encoded by Write.
                                                                                 Write(Resources.ServerResources.Close);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>        \r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Injected helpers are set from the request's services when the page is activated, before
        /// rendering.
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
