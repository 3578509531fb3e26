/*
 * Renders the pick summary screen as AngularJS markup. The screen has a header with the localized
 * title, the device name and a sort button, then a ui-grid list with a scroll control, an optional
 * inventory-changes panel, and a footer toolbar of actions. ExecuteAsync interleaves raw markup
 * writes with HTML-encoded writes of localized ServerResources strings, and builds one title
 * attribute through the attribute-writer calls. The grid rows, the change list and which footer
 * buttons appear are all driven by $ctrl in the browser; the server fixes only labels and layout.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"b3cbd9b3e6674b69ef64f2730ab4b50b837cda6824b5b7a071de4899f46070c4", @"/Views/Pick/Summary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/Summary.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Pick_Summary : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, hence warning 1998 is disabled around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // WriteLiteral emits its text unencoded, so Angular expressions such as
            // {{$ctrl.deviceInfo.name}} reach the browser intact and are bound there.
            WriteLiteral("\r\n<section name=\"pickSummary\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label fill\">\r\n                    <span>");
            // Write HTML-encodes the resource string, so a localized title containing < or & shows
            // as text instead of breaking the markup.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PickSummary);
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.deviceInfo.name}}</span>\r\n                </div>\r\n\r\n                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.openSortSelector()\"");
            // Opens the title attribute. 690 and 746 are the character offsets of the prefix and
            // of the closing quote in the markup, and 1 is the number of value parts that follow.
            BeginWriteAttribute("title", "\r\n                        title=\"", 690, "\"", 746, 1);
#nullable restore
#line (16,34)-(16,81) "/Pick/Summary.cshtml"
// The value part starts at offset 723, which is 690 plus the 33-character prefix (a line break, 24
// spaces and title="). It spans 23 characters, so it ends at 746, where the suffix begins. false
// marks it as non-literal, so the SortBy text is HTML-encoded.
WriteAttributeValue("", 723, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 723, 23, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote. Without it, the title attribute and the button tag would
            // be left open.
            EndWriteAttribute();
            // The grid's id "imageList" is also the grid-element value of shell-grid-scroll, so
            // the two must be renamed together. The scroll row gets section-separator only when
            // there are no inventory changes. When changes exist, the changes panel carries that
            // class instead, so one separator follows the grid either way. The text runs on into
            // the next call in the middle of a tag name; both writes go to the same output in
            // order, so the tag arrives whole.
            WriteLiteral("\r\n                        disable-focus>\r\n                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                </button>\r\n\r\n            </div>\r\n\r\n            <div class=\"flex-item fill section-separator\">\r\n                <div class=\"flex-item-content\">\r\n                    <div id=\"imageList\"\r\n                         ui-grid=\"$ctrl.gridOptions\"\r\n                         style=\"height: 100%\"\r\n                         grid-resize-watch=\"true\"\r\n                         grid-resize=\"$ctrl.onGridResized($event)\">\r\n                    </div>\r\n                </div>\r\n            </div>\r\n\r\n            <div class=\"flex-item end\"\r\n                 ng-class=\"{'section-separator' : $ctrl.inventoryChanges.length <= 0 }\">\r\n                    <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n            </div>\r\n\r\n            <div ng-if=\"$ctrl.inventoryChanges.length > 0\"\r\n                 class=\"flex-item fill section-separator\">\r\n                <inven");
            WriteLiteral("tory-changes class=\"component flex-item-content\"\r\n                                    inventory-list=\"$ctrl.inventoryChanges\"></inventory-changes>\r\n            </div>\r\n\r\n            <div class=\"flex-item\">\r\n                <div class=\"footer-toolbar\">\r\n                    <button type=\"button\"\r\n                            ng-if=\"$ctrl.allowReopenLocations\"\r\n                            ng-click=\"$ctrl.reopenLocations()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened\"></span>\r\n                        ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ReopenLocation);
            // The Rolo button repeats the location-reopen pattern, gated by allowReopenRolo. The
            // comment button exists only when allowComment is true and stays disabled until
            // isCommentEnabled is true.
            WriteLiteral("\r\n                    </button>\r\n                    <button type=\"button\"\r\n                            ng-if=\"$ctrl.allowReopenRolo\"\r\n                            ng-click=\"$ctrl.reopenRolo()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened\"></span>\r\n                        ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ReopenRolo);
            WriteLiteral("\r\n                    </button>                    \r\n                    <button type=\"button\"\r\n                            ng-if=\"$ctrl.allowComment\"\r\n                            ng-click=\"$ctrl.comment()\"\r\n                            ng-disabled=\"!$ctrl.isCommentEnabled\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-comment ssicon ssicon-comment\"></span>\r\n                        ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Comment);
            // Logout uses a plain onClick that calls window.logout(), not ng-click, so it runs
            // outside the Angular controller.
            WriteLiteral("\r\n                    </button>\r\n                    <button class=\"btn btn-default btn-touch btn-info\"\r\n                            onClick=\"javascript: window.logout();\">\r\n                        <span class=\"fa-solid fa-right-from-bracket ssicon ssicon-signout\"></span>\r\n                        ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Logout);
            // The main menu button hands control back through $ctrl.close().
            WriteLiteral("\r\n                    </button>\r\n                    <button type=\"button\"\r\n                            ng-click=\"$ctrl.close()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-house ssicon ssicon-home\"></span>\r\n                        ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MainMenu);
            WriteLiteral("\r\n                    </button>                    \r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Set by the page activator before rendering, like the other RazorInject properties below.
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
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
