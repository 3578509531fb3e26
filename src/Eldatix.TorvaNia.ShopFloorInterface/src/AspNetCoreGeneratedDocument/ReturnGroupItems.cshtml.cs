/*
 * Renders the page listing the items to return, as literal AngularJS markup interleaved with
 * HTML-encoded localized labels. The header shows $ctrl.storageModule beside the title, and the
 * items sit in a ui-grid with row selection. The footer offers cancel and mark-as-returned
 * actions, plus a prompt telling the user what to close before continuing. The browser picks that
 * prompt from $ctrl.isDoorDevice and $ctrl.isControlledStorageModule.
 */
namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "..\..\Views\_ViewImports.cshtml"
using System.Text.Encodings.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "..\..\Views\_ViewImports.cshtml"
using System.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "..\..\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Logic;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Module;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Pairs the view path and the shared imports path with a SHA-256 checksum of each file. The
    /// Identifier metadata maps /Views/Return/ReturnGroupItems.cshtml to this class, and
    /// CreateNewOnMetadataUpdate has hot reload create a replacement type.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7471f2498fdef8b5a25a2962b281d373b6edebfe898be4ae87053ca57b6feb2c", @"/Views/Return/ReturnGroupItems.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Return/ReturnGroupItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Return_ReturnGroupItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so it runs synchronously. The dynamic model is never read.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The busy overlay here tracks only $ctrl.resourcePromise.
            WriteLiteral("\r\n<section name=\"returnGroupItems\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ItemsToReturn);
            // {{$ctrl.storageModule}} is written out unchanged and filled in by AngularJS in the
            // browser.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // The prefix starts at 621 and is 29 characters long (CRLF, 20 spaces and title="), so
            // the value starts at 650. Adding its length 23 ends at 673, where the closing quote
            // sits.
            BeginWriteAttribute("title", "\r\n                    title=\"", 621, "\"", 673, 1);
            WriteAttributeValue("", 650, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 650, 23, false);
            EndWriteAttribute();
            // The grid id imageList must match the 'imageList' literal given to shell-grid-scroll.
            // This literal breaks inside the word class and the next write completes it, so the
            // two writes must stay adjacent.
            WriteLiteral("\r\n                    disable-focus>\r\n                <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n            </button>\r\n\r\n            <text-filter filter=\"$ctrl.filter\" \r\n                         class=\"text-filter\"\r\n                         on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>            \r\n        </div>\r\n\r\n        <div class=\"flex-item fill section-separator\">\r\n            <div class=\"flex-item-content\">\r\n                <div id=\"imageList\"\r\n                        ui-grid=\"$ctrl.gridOptions\"\r\n                        style=\"height: 100%\"\r\n                        ui-grid-selection                        \r\n                        grid-resize-watch=\"true\"\r\n                        grid-resize=\"$ctrl.onGridResized($event)\">\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item end section-separator\">\r\n            <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n        </div>\r\n\r\n        <div cl");
            WriteLiteral("ass=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <div class=\"flex-item autosize\">\r\n                    <button type=\"button\"\r\n                            ng-show=\"$ctrl.deviceInfo.isVendingInProgress\"\r\n                            ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                            ng-click=\"$ctrl.onCancel()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
            // Cancel uses ng-show, so it stays in the DOM and is only hidden when no vending is in
            // progress. It is disabled while $ctrl.isCancellingManipulation is true, which stops
            // repeated cancel requests.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // data-ng-if and data-ng-click are the data-prefixed forms of ng-if and ng-click, so
            // the mark-as-returned button exists only while $ctrl.canDisplayProcessedButton is
            // true.
            WriteLiteral("\r\n                    </button>\r\n\r\n                    <button type=\"button\"\r\n                            data-ng-if=\"$ctrl.canDisplayProcessedButton\"\r\n                            data-ng-click=\"$ctrl.setAsProcessed()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-reply-all ssicon ssicon-select_all\"></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MarkAsReturned);
            WriteLiteral(@"
                    </button>
                </div>

                <div class=""flex-item fill""></div>

                <div class=""primary-icon-container"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                    <div ng-if=""$ctrl.isDoorDevice"">");
            // The three prompts use mutually exclusive conditions. A door device shows
            // CloseDoorToContinue, and otherwise a controlled storage module shows
            // CloseDrawerToContinue, with CloseLocationToContinue for the rest.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDoorToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDrawerToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseLocationToContinue);
            // Closes the footer, panel and section opened earlier, keeping the nesting balanced.
            WriteLiteral(@"</div>                    
                </div>
            </div>
        </div>
    </div>

</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the MVC view activator through property injection. It stays null before
        /// activation, because default! only silences the nullable warning.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Typed to dynamic to match the page's model type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
