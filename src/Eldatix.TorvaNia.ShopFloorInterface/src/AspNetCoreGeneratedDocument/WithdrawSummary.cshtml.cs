/*
 * Renders the withdrawal summary page with its title, an item grid and scroll component, an
 * optional inventory-changes panel, and a footer with main-menu and continue buttons. ExecuteAsync
 * writes one fixed block of markup with four ServerResources labels. Which panel and separator
 * appear is decided in the browser from $ctrl.inventoryChanges. The footer buttons only call
 * $ctrl.close() and $ctrl.continue().
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.TagHelpers;
#nullable restore
#line 1 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Commands;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Hubs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Routing;

#line default
#line hidden
#nullable disable
    #line hidden
    /// <summary>
    /// Class generated to capture compile-time metadata
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"a827328b3c9c28d8255d28b2f92d1f9fa99fd4520edb53ea1c8cc39e6c668bab", @"/Views/Assignments/WithdrawSummary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/WithdrawSummary.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Assignments_WithdrawSummary : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in document order with no await, hence the CS1998 suppression; the
        /// returned task is already finished, or faulted if a write throws.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the section, with cg-busy tied to $ctrl.resourcePromise, and starts the title
            // span.
            WriteLiteral("\r\n<section name=\"assignmentWithdrawSummary\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label\">\r\n                <span>");
#nullable restore
#line (9, 22) - (9, 66) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawSummary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.WithdrawSummary);

#line default
#line hidden
#nullable disable
            // The two conditions keep a single separator under the grid area. With
            // inventoryChanges.length 0, the scroll row gets section-separator and the changes
            // panel is absent. With length 3, the row drops the class and the panel appears with
            // its own separator. If inventoryChanges is undefined, Angular evaluates both
            // comparisons as false, so neither appears. The literal stops before the footer div's
            // closing bracket, which the next call writes.
            WriteLiteral(@"</span>
            </div>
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

        <div class=""flex-item end""
                ng-class=""{'section-separator' : $ctrl.inventoryChanges.length <= 0 }"">
            <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div ng-if=""$ctrl.inventoryChanges.length > 0""
                class=""flex-item fill section-separator"">
            <inventory-changes class=""component flex-item-content""
                                inventory-list=""$ctrl.inventoryChanges""></inventory-changes>
        </div>

        <div class=""flex-item""");
            // The main-menu button calls $ctrl.close() and has no condition, so it is always
            // shown.
            WriteLiteral(@">
            <div class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-click=""$ctrl.close()""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-house ssicon ssicon-home""></span>
                    ");
#nullable restore
#line (48, 20) - (48, 60) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawSummary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MainMenu);

#line default
#line hidden
#nullable disable
            // The fill spacer pushes the continue button, which calls $ctrl.continue(), to the
            // right; it is also unconditional.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button class=""btn btn-default btn-touch btn-info""
                        type=""button""
                        ng-click=""$ctrl.continue()"">
                    <span class=""fa-solid fa-check ssicon ssicon-continue""></span> ");
#nullable restore
#line (55, 85) - (55, 125) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawSummary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Continue);

#line default
#line hidden
#nullable disable
            // Closes the footer, the page box and the section.
            WriteLiteral(@"
                </button>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the view activator before ExecuteAsync runs, as are the other RazorInject
        /// properties below; the private setters keep other code from replacing them.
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
