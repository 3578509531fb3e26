#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Views/_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "/Views/PickList/ItemStep.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#line hidden
    /// <summary>
    /// Pairs this view and the shared imports file with SHA-256 checksums of their content.
    /// CreateNewOnMetadataUpdate makes the runtime build a new instance of the type when code
    /// changes while the app runs.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"c671eee8bd580469e86c201c9561382493a566e62169523da49af5e5a77d413a", @"/Views/PickList/ItemStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/PickList/ItemStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickList_ItemStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, which is why warning 1998 for async methods without await is turned
        /// off around it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // While $ctrl.loadPromise is pending the page shows as busy, and an error from it is
            // reported by promise-handler.
            WriteLiteral(@"
<div promise-handler=""{error:$ctrl.loadPromise}""
     cg-busy=""[$ctrl.loadPromise]""
     class=""stretch-vertically module-page-box"">
    <div class=""flex-panel coldir"">
        <div class=""flex-item"">
            <div class=""module-page-header"">
                <div class=""page-label fill"">
                    <span>");
#nullable restore
#line 12 "/Views/PickList/ItemStep.cshtml"
                     Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.PickListSummary);

#line default
#line hidden
#nullable disable
            // The notice appears only when restrictedItemCount is above 0. For example, a count of
            // 2 shows "2" followed by the not-shown-due-to-restriction text.
            WriteLiteral("</span>\r\n                    <div ng-if=\"$ctrl.wizardContext.itemStep.restrictedItemCount > 0\"\r\n                         class=\"flat-line description\">\r\n                        <span class=\"fa-solid fa-circle-info ssicon ssicon-messagebox-info\"></span>\r\n                        <span class=\"small-text\">{{$ctrl.wizardContext.itemStep.restrictedItemCount}}</span>\r\n                        <span class=\"small-text\">");
#nullable restore
#line 17 "/Views/PickList/ItemStep.cshtml"
                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ItemsNotShownDueToRestriction);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</span>
                    </div>
                </div>
               
                <text-filter 
                        filter=""$ctrl.wizardContext.itemStep.itemFilter""
                        class=""text-filter""
                        on-filter-changed=""$ctrl.onFilter(filter)"">
                    <button class=""btn btn-flat btn-icon-small mr-3""
                            type=""button""
                            ng-click=""$ctrl.openSortSelector()""
                            disable-focus");
            // The text before the value includes a line break and indentation, so the title
            // attribute starts on its own line in the output.
            BeginWriteAttribute("title", " \r\n                            title=\"", 1401, "\"", 1462, 1);
#nullable restore
#line 28 "/Views/PickList/ItemStep.cshtml"
WriteAttributeValue("", 1439, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 1439, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The grid's id, itemList, must match the grid-element value given to
            // shell-grid-scroll below, which finds the grid by that id. Grid resizes are reported
            // to onGridResized.
            WriteLiteral(@">
                        <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                    </button>
                </text-filter>
            </div>
        </div>

        <div class=""flex-item fill section-separator"">
            <div class=""flex-item-content"">
                    <div id=""itemList""
                        ui-grid=""$ctrl.gridOptions"" 
                        style=""height: 100%"" 
                        ui-grid-expandable
                        ui-grid-selection 
                        grid-resize-watch
                        grid-resize=""$ctrl.onGridResized($event)""></div>

            </div>
        </div>

        <div class=""flex-item end"">
                <shell-grid-scroll class=""component"" grid-element=""'itemList'"" />
        </div>

        <div clas=""flex-item"">
            <div class=""footer-toolbar"">
                <div class=""flex-item fill""></div>
                <div class=""flex-item"">
                    ");
            // The Pick button stays disabled while $ctrl.isValid is falsy and calls onConfirm when
            // clicked.
            WriteLiteral(@"<button type=""button""
                            ng-disabled=""!$ctrl.isValid""
                            class=""btn btn-default btn-touch btn-primary""
                            ng-click=""$ctrl.onConfirm()"">
                        <span class=""fa-solid fa-eject ssicon ssicon-eject""></span>
                        <div>");
#nullable restore
#line 62 "/Views/PickList/ItemStep.cshtml"
                         Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Pick);

#line default
#line hidden
#nullable disable
            // Closes the footer, the flex panel and the outer busy div, in that order.
            WriteLiteral("</div>\r\n                    </button>\r\n\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n    </div>\r\n</div>\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helpers are set by the framework when the page is activated and cannot be
        /// reassigned from outside.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
