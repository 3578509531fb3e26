/*
 * Renders the confirm-available-quantities screen: a localized title, then a ui-grid driven
 * entirely by the client controller's `gridOptions`, then Cancel and Confirm buttons. The buttons
 * call `onCancel` and `pick`. No tag helpers are involved, so the page is a straight sequence of
 * unencoded literal markup interleaved with HTML-encoded resource strings. Row data, selection and
 * resizing all come from the AngularJS controller, not from server-side values.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    /// <summary>
    /// Links this class to /Views/Pick/ConfirmQuantity.cshtml so the view engine can resolve that
    /// path to it.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/ConfirmQuantity.cshtml")]
    internal sealed class Views_Pick_ConfirmQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the section top to bottom in one pass, with no awaits and no branching.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("\r\n<section name=\"confirmQuantity\"\r\n         class=\"stretch-vertically module-page\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"module-page-header\">\r\n                        <div class=\"page-label\">\r\n                            <span>");
                            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ConfirmAvailableQuantities);
// The grid element's id must match the `'imageList'` string given to shell-grid-scroll, which
// finds the grid by that id. The grid also supports row selection and calls `onGridResized` with
// the resize event.
WriteLiteral("</span>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"imageList\"\r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%\"\r\n                                 ui-grid-selection\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\">\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item end\">\r\n                            <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.onCancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
                                                                                      Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
// A spacer that fills the footer between the Cancel and Confirm buttons, pushing Confirm to the
// far end.
WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button class=\"btn btn-navigation\"\r\n                        data-ng-click=\"$ctrl.pick()\">\r\n                    <span class=\"fa-solid fa-comment ssicon ssicon-return\"></span> ");
                                                                                      Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by page activation before rendering, as are the other injected helpers below. None
        /// of them is read while this page renders.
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
