/*
 * Emits the fixed markup of a storage module picker. The picker has a header with a heading, a
 * sort button and a text filter, then an alphabetically sorted list of modules, then a footer with
 * cancel and select-all buttons. ExecuteAsync writes literal HTML chunks in order and splices
 * strings from Resources.ServerResources between them; no other server value enters the output.
 * Every ng-* attribute, the {{$ctrl...}} interpolation and the custom elements pass through as
 * text for the AngularJS controller in the browser. That controller supplies the list, the filter
 * handling and the click handlers.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using System.Dynamic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Primitives;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
#nullable restore
#line (2,1)-(2,22) "/Views/_ViewImports.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,1)-(3,36) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,1)-(4,21) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The SHA-256 values let the Razor runtime notice edits to the view file or the shared imports
    /// file. The Identifier is the view path this type is registered and found under. With hot
    /// reload, an edit creates a new type instead of patching this one.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"a4ce9ed6e20a5f3eacc737d5f3757abed98d65cb6f0d21c14e4c152eab571e17", @"/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_StockModule_StorageDevices_StorageModuleSelection : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Renders synchronously: nothing is awaited, which is why warning CS1998 (async without
        /// await) is disabled around it. The dynamic model is never read. Write HTML-encodes what
        /// it is given, while WriteLiteral copies text as is, so a resource string containing &lt;
        /// or &amp; cannot break the surrounding markup.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The chunk stops inside an open span, so the next Write becomes that span's text. The
            // pieces only form valid HTML when emitted in exactly this order.
            WriteLiteral("\r\n<section name=\"storageModuleSelection\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        \r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"flex-item\">\r\n                        <div class=\"module-page-header\">\r\n                            <div class=\"page-label fill\">\r\n                                <div>\r\n                                    <span>");
#nullable restore
#line (14,45)-(14,106) "/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml"
                                     // The heading text is HTML-encoded, so a value such as "A &
                                     // B" is sent as "A &amp; B".
                                     Write(Resources.ServerResources.SelectStockLocationOn);

#line default
#line hidden
#nullable disable
            // {{$ctrl.deviceInfo.name}} goes out unchanged for AngularJS to fill in. The chunk
            // ends inside the button's open tag, so the title attribute written next lands on that
            // button.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.deviceInfo.name}}</span>\r\n                                </div>\r\n                            </div>\r\n\r\n                            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                    type=\"button\"");
            // Opens the title attribute. The prefix is the newline, the indentation and title="
            // and the suffix is the closing quote. The numbers are character offsets and lengths
            // in the view file: 904 plus the 45-character prefix gives the value offset 949, and
            // 949 plus the value length 23 gives the suffix offset 972. The final 1 says one value
            // piece follows.
            BeginWriteAttribute("title", "\r\n                                    title=\"", 904, "\"", 972, 1);
#nullable restore
#line (18,84)-(18,107) "/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml"
// isLiteral is false, so the resource value is HTML-encoded as an attribute value. The empty first
// argument means nothing is written between the prefix and the value.
WriteAttributeValue("", 949, Resources.ServerResources.SortBy, 949, 23, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote. Each BeginWriteAttribute needs this matching call before
            // further markup, or the attribute is left open.
            EndWriteAttribute();
            // sort-by and sort-type give list-data its initial ascending alphanumeric order by
            // name. row-click hands the clicked entity to onStorageModuleSelected, and text-filter
            // reports changes through onFilter(filter).
            WriteLiteral(@"
                                    ng-click=""$ctrl.openSortSelector()""
                                    disable-focus>
                                <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                            </button>

                            <text-filter filter=""$ctrl.filter"" 
                                         class=""text-filter""
                                         on-filter-changed=""$ctrl.onFilter(filter)""></text-filter>
    
                        </div>
                    </div>

                    <div class=""flex-item fill"">
                        <list-data
                            sort-by=""{ name: 'name', direction: 'asc' }""
                            sort-type=""AlphaNumeric""
                            class=""component flex-item-content""
                            layout=""$ctrl.layoutDef""
                            list-data=""$ctrl.storageModuleList""
                            show-scrolls=""true""
                            row-click=""$ctrl.onStorageModuleSelected(entity)"" />
                    </div>
                </div>
            </div>
        </div>
        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.isCancelVisible""
                        ng-click=""$ctrl.onCancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    <span>");
#nullable restore
#line (50,26)-(50,66) "/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml"
                     // Label of the cancel button, which ng-if keeps out of the page unless
                     // $ctrl.isCancelVisible is truthy.
                     Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Closes the cancel button. The select-all button that follows calls onSelectAll with
            // no arguments and has no ng-if, so it is always present.
            WriteLiteral(@"</span>
                </button>

                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.onSelectAll()"">
                    <span class=""fa-solid fa-reply-all ssicon ssicon-select_all""></span> ");
#nullable restore
#line (57,88)-(57,131) "/Views/StockModule/StorageDevices/StorageModuleSelection.cshtml"
                                                                                    // The label follows the icon span after a single
                                                                                    // space inside the same button.
                                                                                    Write(Resources.ServerResources.SelectAll);

#line default
#line hidden
#nullable disable
            // Closes every element opened by the first chunk, ending with the section.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor page activator sets these helpers before ExecuteAsync runs, hence the private
        /// setters. The markup of this page uses none of them.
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
