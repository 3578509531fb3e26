/*
 * Renders the storage device page where the user picks a column before managing its locations, as
 * a fixed HTML shell for AngularJS components. Literal markup is interleaved with localized
 * strings from Resources.ServerResources; two legend labels come from one shared template with a
 * percentage substituted in. The column preview and both forward buttons depend on
 * $ctrl.currentStorageModule. The preview exists only while it is set and the buttons stay
 * disabled until then, so a module must be chosen in the layout before Show column or Setup
 * locations can act. No server-side model is used.
 */
#pragma warning restore 1591

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.Core.Enumerations;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.Core.Interfaces;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.Core.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.ViewComponents;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.ViewComponents.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/StorageDevice.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Pairs each source view path with a SHA-256 checksum of its contents, and records the view
    /// path the class is registered under as its Identifier.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"fb1db93537f1687f4d29f18daf028f5b0e65870b078c206c6c4e053dc62f0493", @"/Views/AutoCrib/StorageDevice.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/AutoCrib/StorageDevice.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_AutoCrib_StorageDevice : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Declared async but awaits nothing, so warning 1998 is disabled around it. The page is
        /// the concatenation of the chunks below, in call order.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Doubled quotes in this verbatim string become single quotes. The header label is
            // left open so the two localized strings after it land inside it.
            WriteLiteral(@"
<section name=""autocribStorageDevice""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.resourcePromise, $ctrl.loadPromise]""
         class=""module-page autocrib-management-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label"">
                    ");
            Write(Resources.ServerResources.ManageLocations);
            // This chunk is a regular string, so quotes are backslash-escaped. It opens the
            // sub-label span, which the next literal closes, wrapping the SelectColumn text.
            WriteLiteral("\r\n                    <span class=\"sub-label\">");
            Write(Resources.ServerResources.SelectColumn);
            // The layout reports clicks through on-module-click with the local storageModuleId.
            // While no module is current, ng-if removes the column preview from the DOM entirely,
            // so choosing a module builds it anew rather than only showing it.
            WriteLiteral(@"</span>
                </div>
                <div class=""flex-item fill""></div>
            </div>
            <div class=""flex-item fill"">
                <div class=""flex-item-content cutoff"">
                    <tx750-layout storage-modules=""$ctrl.storageModules""
                                on-module-click=""$ctrl.onSelectModule(storageModuleId)""
                                class=""component fill storage-device-tx750 center-axisy""></tx750-layout>
                    <column-preview ng-if=""$ctrl.currentStorageModule != null""
                                    class=""component column-preview""
                                    position-count=""$ctrl.positionCount""
                                    ranges=""$ctrl.locationRanges""></column-preview>
                </div>
            </div>

            <div class=""flex-item"">
                <ul class=""legend-list"">
                    <li>
                        <span class=""legend-color legend-50-color""></span>
                ");
            // The legend markup is split across two literal calls. Only the concatenated output
            // matters, so the split inside the leading spaces does not change the page.
            WriteLiteral("        <span>\r\n                            ");
            // Replace swaps every %VALUE% in the resource text for the given share, so a template
            // "x %VALUE% y" becomes "x 50% y". A template without the token is written unchanged.
            // Write then HTML-encodes the result.
            Write(Resources.ServerResources.LessThenPositionAvailable.Replace("%VALUE%", "50%"));
            WriteLiteral("\r\n                        </span>\r\n                    </li>\r\n                    <li>\r\n                        <span class=\"legend-color legend-75-color\"></span>\r\n                        <span>\r\n                            ");
            // The same template with 25% labels the legend-75-color entry. The percentage affects
            // only the label text; the swatch colour comes from the CSS class.
            Write(Resources.ServerResources.LessThenPositionAvailable.Replace("%VALUE%", "25%"));
            WriteLiteral("\r\n                        </span>\r\n                    </li>            \r\n                    <li>\r\n                        <span class=\"legend-color legend-occupied-color\"></span>\r\n                        <span>\r\n                            ");
            // The occupied-position entry uses its resource text as is, with no substitution.
            Write(Resources.ServerResources.OccupiedPosition);
            WriteLiteral(@"
                        </span>
                    </li>            
                </ul>
            </div>
        </div>
        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
            // Labels the button bound to $ctrl.cancel(), after the cancel icon span.
            Write(Resources.ServerResources.Cancel);
            // Both following buttons pass $ctrl.currentStorageModule.id and are disabled while
            // that module is null or undefined, because loose == matches both. This keeps the
            // click expressions from running without a module. One uses data-ng-click and the
            // other ng-click; AngularJS treats the data- prefix as the same directive.
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""$ctrl.currentStorageModule == null""
                        data-ng-click=""$ctrl.onShowColumn($ctrl.currentStorageModule.id)"">
                    ");
            Write(Resources.ServerResources.ShowColumn);
            WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""$ctrl.currentStorageModule == null""
                        ng-click=""$ctrl.onSetupLocations($ctrl.currentStorageModule.id)"">
                    <span class=""fa-solid fa-play ssicon ssicon-proceed""></span> ");
            // Setup-locations label, placed after the proceed icon span.
            Write(Resources.ServerResources.SetupLocations);
            // Closes the footer, panel and section opened at the top of the page.
            WriteLiteral(@"
                </button>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These services are set by the framework when the page is activated, before ExecuteAsync
        /// runs. The private setters keep code outside the class from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed with dynamic to match the page's RazorPage&lt;dynamic&gt; base.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
