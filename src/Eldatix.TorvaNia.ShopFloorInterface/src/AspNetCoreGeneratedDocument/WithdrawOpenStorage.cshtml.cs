/*
 * Renders the withdrawal page for open storage, a list-only variant with no item-location panel.
 * ExecuteAsync writes the header with the withdraw title, sort button and text filter, then a
 * selectable grid filling the page, then a footer toolbar. The footer's left group has a cancel
 * button that is always present. Angular adds the open-doors and mark-as-removed buttons only
 * while $ctrl.canOpenDoor and $ctrl.canDisplayProcessedButton are truthy. A spacer pushes the
 * finish button, which calls $ctrl.save(), to the right. Text comes from ServerResources at render
 * time, and every action is a controller method.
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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"461c09ff84b5e5a4fb9a63aa00c34b885ad963ca34e8b75c46919398e386e83d", @"/Views/Assignments/WithdrawOpenStorage.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/WithdrawOpenStorage.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Assignments_WithdrawOpenStorage : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
            // span for the text written next.
            WriteLiteral("\r\n<section name=\"assignmentWithdrawOpenStorage\"\r\n         class=\"stretch-vertically module-page\"\r\n         cg-busy=\"$ctrl.resourcePromise\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
#nullable restore
#line (9, 22) - (9, 63) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.WithdrawItems);

#line default
#line hidden
#nullable disable
            // The sort button calls openSortSelector(); its title is written as an attribute
            // below.
            WriteLiteral("</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // One-value title attribute: value offset 612 plus length 23 reaches 635, the suffix
            // offset of the closing quote.
            BeginWriteAttribute("title", "\r\n                    title=\"", 583, "\"", 635, 1);
#nullable restore
#line (14, 40) - (14, 82) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            // isLiteral is false, so the SortBy text is HTML-encoded in the attribute.
            WriteAttributeValue("", 612, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 612, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The filter handler receives the filter local supplied by the text-filter component.
            // This grid has no id and no scroll component below it, so nothing here refers to it
            // by name. The cancel button has neither ng-show nor ng-disabled, so it is present and
            // clickable in every state. The literal breaks inside its indentation, and the next
            // call continues it.
            WriteLiteral(@"
                    disable-focus>
                <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
            </button>

            <text-filter filter=""$ctrl.filter"" 
                         class=""text-filter""
                         on-filter-changed=""$ctrl.onFilter(filter)""></text-filter>             
        </div>

        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div ui-grid=""$ctrl.gridOptions""
                        style=""height: 100%;""
                        ui-grid-selection
                        grid-resize-watch=""true""
                        grid-resize=""$ctrl.onGridResized($event)""></div>
            </div>
        </div>

        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <div class=""flex-panel autosize"">
                    <button class=""btn btn-default btn-touch btn-info""
                            type=""button""
                            ng-click=""$ctrl.cancel()"">
                  ");
            WriteLiteral("      <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                        ");
#nullable restore
#line (41, 24) - (41, 65) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            // Cancel label, HTML-encoded by Write.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // ng-if removes the open-doors button from the DOM whenever $ctrl.canOpenDoor is
            // falsy, rather than hiding it, so it is recreated each time the flag turns truthy.
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-default btn-touch btn-info""
                            type=""button""
                            ng-if=""$ctrl.canOpenDoor""
                            ng-click=""$ctrl.openDoors()"">
                        <span class=""fa-solid fa-unlock ssicon ssicon-open-door""></span>
                        ");
#nullable restore
#line (48, 24) - (48, 66) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.OpenDoors);

#line default
#line hidden
#nullable disable
            // The processed button calls setAsProcessed() and carries the MarkAsRemoved text
            // written next. It exists only while $ctrl.canDisplayProcessedButton is truthy.
            WriteLiteral(@"
                    </button>

                    <button type=""button""
                            ng-if=""$ctrl.canDisplayProcessedButton""
                            ng-click=""$ctrl.setAsProcessed()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-reply-all ssicon ssicon-select_all""></span> ");
#nullable restore
#line (55, 95) - (55, 143) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MarkAsRemoved);

#line default
#line hidden
#nullable disable
            // The fill spacer between the groups pushes the finish button to the far right. That
            // button calls $ctrl.save() and has no condition, so it is offered in every state.
            WriteLiteral("\r\n                    </button>\r\n                </div>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <div class=\"flex-item\">\r\n                    <button class=\"btn btn-default btn-touch btn-primary\"\r\n                            type=\"button\"\r\n                            ng-click=\"$ctrl.save()\">\r\n                        <span class=\"fa-solid fa-arrow-right ssicon ssicon-save\"></span>\r\n                        ");
#nullable restore
#line (66, 24) - (66, 64) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawOpenStorage.cshtml"
            // Finish label, HTML-encoded by Write.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Finish);

#line default
#line hidden
#nullable disable
            // Closes the footer, the page box and the section.
            WriteLiteral(@"
                    </button>
                </div>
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
