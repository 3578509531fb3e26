/*
 * Renders the group withdrawal page as HTML with AngularJS bindings to a component controller
 * named $ctrl. ExecuteAsync writes a header with the withdraw title, the controller's
 * storageModule text, a sort button and a text filter. It then writes a selectable item grid with
 * its scroll component, and a footer. The footer holds a cancel button for an active vend and a
 * status area telling the operator to close a door, a drawer or a location, picked in the browser
 * from two controller flags. Labels come from ServerResources at render time.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Linq;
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
using System.Linq;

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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8db2ba66fa69e64db073cf74f812d5fb8d97b218524f0d2b5cf9d44bf8a6a991", @"/Views/Assignments/WithdrawGroup.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/WithdrawGroup.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Assignments_WithdrawGroup : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes every piece in document order with no await, hence the CS1998 suppression. The
        /// returned task is already finished, or faulted if a write throws.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the section, with cg-busy tied to $ctrl.resourcePromise, and leaves the title
            // span open for the resource text written next.
            WriteLiteral("\r\n<section name=\"assignmentWithdrawGroup\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
#nullable restore
#line (9, 22) - (9, 63) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.WithdrawItems);

#line default
#line hidden
#nullable disable
            // storageModule is filled in by Angular interpolation in the browser, not on the
            // server, so the sub-label follows later changes to that controller value. The sort
            // button calls openSortSelector().
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span>\r\n            </div>\r\n\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // The title attribute has a single value, the SortBy text. Its value offset 659 plus
            // length 23 gives 682, the suffix offset where the closing quote goes.
            BeginWriteAttribute("title", "\r\n                    title=\"", 630, "\"", 682, 1);
#nullable restore
#line (15, 40) - (15, 82) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            // isLiteral is false, so the resource string is HTML-encoded inside the attribute
            // rather than copied raw.
            WriteAttributeValue("", 659, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 659, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The text-filter callback is written as $ctrl.onFilter(filter), so filter is looked
            // up in the locals the component supplies when it calls the handler; renaming either
            // side breaks it. The grid passes $event to onGridResized, and the scroll component
            // gets 'imageList', the grid's id. The literal ends inside a tag name that the next
            // call completes.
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
            <d");
            // Cancel appears only during an active vend and is disabled while a cancellation is
            // already running.
            WriteLiteral(@"iv class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-click=""$ctrl.cancel()""
                        class=""btn btn-default btn-touch btn-info inline-visibility"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
#nullable restore
#line (42, 20) - (42, 61) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The three status lines are mutually exclusive. A truthy isDoorDevice picks the door
            // message whatever the second flag is. Otherwise a truthy isControlledStorageModule
            // picks the drawer message, and with both falsy the location message shows. For
            // example, isDoorDevice false and isControlledStorageModule true leaves only the
            // drawer line, so a new case must adjust every condition.
            WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <div class=\"primary-icon-container\">\r\n                    <span class=\"fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened\"></span>\r\n                    <div ng-if=\"$ctrl.isDoorDevice\">");
#nullable restore
#line (49, 55) - (49, 105) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            // Door message, written whenever the page renders and kept by Angular only for door
            // devices.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDoorToContinue);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
#nullable restore
#line (50, 88) - (50, 141) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            // Drawer message for controlled storage modules that are not door devices.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDrawerToContinue);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
#nullable restore
#line (51, 91) - (51, 146) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\WithdrawGroup.cshtml"
            // Location message when neither flag is truthy.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseLocationToContinue);

#line default
#line hidden
#nullable disable
            // Closes the status area, the footer and the section.
            WriteLiteral(@"</div>                    
                </button>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the view activator before ExecuteAsync runs, like the other RazorInject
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
