/*
 * Renders the page for withdrawing or moving items at one location as HTML that an AngularJS
 * component controller, referred to as $ctrl, binds in the browser. ExecuteAsync writes it top to
 * bottom in one pass: a header whose title switches between move and withdraw wording, an item
 * grid beside an item-location-state component, and a footer with cancel and confirm buttons.
 * Labels are read from ServerResources while the page renders on the server. Visibility, enabling
 * and clicks are decided later in the browser. The one assembled server-side value is the
 * state-messages attribute, which needs the injected Html helper.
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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"44ce0a0deda2f0d371235fea5a406b90dc4fc9eb28a79f5ebc53d08d7ae2465a", @"/Views/Assignments/Withdraw.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/Withdraw.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Assignments_Withdraw : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in document order through WriteLiteral, Write and the attribute
        /// calls, so moving a call moves its HTML. The method contains no await, which is why
        /// warning CS1998 is turned off around it. It therefore runs to the end before returning an
        /// already finished task, or a faulted one if a call throws.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the page box and its header; cg-busy is bound to $ctrl.resourcePromise. The
            // ng-switch on $ctrl.moduleStore.isMoving keeps one of the two spans that follow: the
            // ng-switch-when="true" case matches when the value is true. Any other value,
            // including undefined, falls to the ng-switch-default span.
            WriteLiteral("\r\n<div name=\"assignmentWithdrawLocation\"\r\n     class=\"stretch-vertically form-horizontal module-page\"\r\n     cg-busy=\"[$ctrl.resourcePromise]\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label\"\r\n                ng-switch=\"$ctrl.moduleStore.isMoving\">\r\n                <span ng-switch-when=\"true\">");
            // Both titles are written into the page on every render, HTML-encoded by Write, and
            // the switch then keeps just one. A new mode needs both a span here and a matching
            // case.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MoveItem);
            WriteLiteral("</span>\r\n                <span ng-switch-default>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.WithdrawItems);
            // The left column holds the ui-grid bound to $ctrl.gridOptions with row selection, and
            // grid-resize calls $ctrl.onGridResized() with no arguments. The grid's id, imageList,
            // is the same text that is passed to the scroll component just below, so the two have
            // to change together.
            WriteLiteral("</span>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n\r\n                <div class=\"row stretch-vertically\">\r\n                    <div class=\"col-sm-7 row-sm-10 row-xs-3 bordered-right\">\r\n                        <div class=\"flex-panel coldir\">\r\n                            <div class=\"flex-item fill section-separator\">\r\n                                <div class=\"flex-item-content\">\r\n                                    <div id=\"imageList\"\r\n                                        ui-grid=\"$ctrl.gridOptions\"\r\n                                        style=\"height: 100%;\"\r\n                                        ui-grid-selection\r\n                                        grid-resize=\"$ctrl.onGridResized()\"\r\n                                        grid-resize-watch=\"true\"></div>\r\n                                </div>\r\n                            </div>\r\n                            <div class=\"flex-item end\">\r\n                               ");
            // This literal continues the previous one without a gap; the two calls write one
            // unbroken stream. grid-element holds the quoted Angular string 'imageList'. The right
            // column starts item-location-state, bound to the controller's current location and
            // storage device, and is left open for the state-messages attribute.
            WriteLiteral(" <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"col-sm-5 row-sm-10 row-xs-7\">\r\n                        <item-location-state class=\"component fill\"\r\n                                        item-location=\"$ctrl.currentLocation\"\r\n                                        storage-device=\"$ctrl.currentStorageDevice\"");
            // Starts state-messages with a declared count of 23 pieces, and exactly 23
            // WriteAttributeValue calls follow before EndWriteAttribute. The numbers are source
            // offsets: the prefix starts at 2069 and is 82 characters long, so the first piece
            // sits at 2151, and the last piece ends at 2902, where the closing quote is placed.
            // The assembled value is an Angular object literal mapping four state keys to
            // messages.
            BeginWriteAttribute("state-messages", "                        \r\n                                        state-messages=\"", 2069, "\"", 2902, 23);
            // Literal pieces pass true as the last argument and are copied as written. Each prefix
            // carries the space or line break that separated the tokens in the view, and each
            // length spans prefix plus value: 2152 plus 20 gives 2172, where the next piece
            // starts.
            WriteAttributeValue("", 2151, "{", 2151, 1, true);
            WriteAttributeValue(" ", 2152, "dispenseInProgress:", 2153, 20, true);
            WriteAttributeValue(" ", 2172, "'", 2173, 2, true);
            // Each message goes through JavaScriptEncoder.Default, which escapes quotes,
            // backslashes and HTML-sensitive characters, so an apostrophe in the text cannot end
            // the single-quoted literal around it. Html.Raw wraps the result as IHtmlContent,
            // which WriteAttributeValue writes without a second HTML encoding.
            WriteAttributeValue("", 2174, Html.Raw(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ItemIsDispensing)), 2174, 77, false);
            WriteAttributeValue("", 2251, "',", 2251, 2, true);
            WriteAttributeValue(" \r\n                                            ", 2253, "areaOpened:", 2300, 58, true);
            WriteAttributeValue(" ", 2311, "'", 2312, 2, true);
            WriteAttributeValue("", 2313, Html.Raw(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PickItemFromCabinet)), 2313, 80, false);
            WriteAttributeValue("", 2393, "',", 2393, 2, true);
            WriteAttributeValue(" \r\n                                            ", 2395, "locationOpened:", 2442, 62, true);
            // locationOpened is not a fixed string. This conditional is evaluated by Angular in
            // the browser, so the message follows $ctrl.currentStorageDevice.allowsConfirm. When
            // the flag is true it gives the PickItemAndConfirm text; when it is false or missing
            // it gives the PickItemAndClose text.
            WriteAttributeValue(" ", 2457, "$ctrl.currentStorageDevice.allowsConfirm", 2458, 41, true);
            WriteAttributeValue(" ", 2498, "?", 2499, 2, true);
            WriteAttributeValue("\r\n                                                ", 2500, "'", 2550, 51, true);
            WriteAttributeValue("", 2551, Html.Raw(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PickItemAndConfirm)), 2551, 79, false);
            WriteAttributeValue("", 2630, "'", 2630, 1, true);
            WriteAttributeValue(" ", 2631, ":", 2632, 2, true);
            WriteAttributeValue("\r\n                                                ", 2633, "'", 2683, 51, true);
            WriteAttributeValue("", 2684, Html.Raw(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PickItemAndClose)), 2684, 77, false);
            WriteAttributeValue("", 2761, "',", 2761, 2, true);
            WriteAttributeValue("\r\n                                            ", 2763, "locationCode:'", 2809, 60, true);
            // locationCode is the last key; the final piece adds the closing brace.
            WriteAttributeValue("", 2823, Html.Raw(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UseLocationCode)), 2823, 76, false);
            WriteAttributeValue("", 2899, "'", 2899, 1, true);
            WriteAttributeValue(" ", 2900, "}", 2901, 2, true);
            // Writes the closing quote and ends the attribute; it must come before any further
            // literal output.
            EndWriteAttribute();
            // The cancel button uses ng-show, so it stays in the DOM and is only hidden while
            // $ctrl.deviceInfo.isVendingInProgress is falsy. ng-disabled blocks further clicks
            // while $ctrl.isCancellingManipulation is set.
            WriteLiteral("></item-location-state>\r\n\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <button class=\"btn btn-default btn-touch btn-info inline-visibility\"\r\n                        ng-show=\"$ctrl.deviceInfo.isVendingInProgress\"\r\n                        ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                    ");
#nullable restore
#line (124, 20) - (124, 61) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\Withdraw.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The confirm button uses ng-if and exists only while the device allows confirmation
            // and the current location is open. It depends on the same allowsConfirm flag that
            // selects the confirm wording in state-messages. It shares the cancelling flag with
            // the cancel button, so neither can be clicked while a cancellation runs.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button class=""btn btn-default btn-touch btn-primary""
                        ng-if=""$ctrl.currentStorageDevice.allowsConfirm && $ctrl.isCurrentLocationOpen""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        type=""button""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span>
                    ");
#nullable restore
#line (135, 20) - (135, 61) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\Withdraw.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes the footer, the page box and the outer container opened at the start.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the view activator before ExecuteAsync runs;
        /// their private setters keep other code from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Must be set before rendering, because every encoded message in state-messages calls
        /// Html.Raw on it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
