/*
 * Emits the tray detail page. It has a heading with the storage module's name and a shelf
 * navigator for modules with several shelves. A read-only tray shows the visible locations and
 * reports clicks and zoom changes, a panel describes the selected location, and a footer holds
 * back, fetch, rename and edit buttons. ExecuteAsync alternates literal markup with resource
 * strings, written both as encoded text and as encoded title attributes. The panel uses ng-switch
 * on whether $ctrl.currentLocation is set: if so, an action column and a list of the location's
 * item assignments appear; otherwise a hint does. All state, bindings and handlers belong to the
 * AngularJS controller in the browser.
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
    /// The checksums let the Razor runtime notice edits to the view and imports files. The
    /// Identifier is the view path this type is registered under.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7d03b3041a2c27767a36fb2f7447076a1a3f87b69ce68f5c0e83519aa42534b5", @"/Views/VendingVerticalMachine/Detail.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/Detail.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_Detail : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Renders synchronously with no await. Each call's text lands where it sits in the
        /// sequence, so reordering calls reorders the page.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy is given an array, so the overlay covers both loadPromise and
            // resourcePromise. The chunk ends inside the heading span.
            WriteLiteral("\r\n<section name=\"trayDetail\"\r\n         cg-busy=\"[$ctrl.loadPromise, $ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir vending-vertical-machine-tray-container\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label text-truncate\">\r\n                    <span>");
#nullable restore
#line (10,28)-(10,78) "/Views/VendingVerticalMachine/Detail.cshtml"
                     // The heading text is HTML-encoded; the module name beside it is interpolated
                     // in the browser.
                     Write(Resources.ServerResources.ManageLocations);

#line default
#line hidden
#nullable disable
            // shelf-nav is rendered only when shelfCount is above 1: a module with 2 shelves shows
            // it, one with 1 does not. It reports the chosen shelf number and a grid-layout flag
            // to onShelfChange. The tray is readonly and binds its margin, visible locations,
            // selected location and zoom state, keeping the zoom level and origin on moduleStore.
            WriteLiteral("</span>\r\n                    <span class=\"sub-label\">{{$ctrl.moduleStore.storageModule.name}}</span>\r\n                </div>\r\n            </div>\r\n\r\n            <shelf-nav class=\"component\" \r\n                        change=\"$ctrl.onShelfChange(shelfNumber, isGridLayout)\"\r\n                        ng-if=\"$ctrl.moduleStore.storageModule.shelfCount > 1\"></shelf-nav>\r\n\r\n            <div class=\"flex-item fill cutoff\">\r\n                <tray class=\"component flex-item-content\"\r\n                    readonly=\"true\"\r\n                    margin=\"$ctrl.margin\"\r\n                    locations=\"$ctrl.visibleLocations\"\r\n                    selected=\"$ctrl.currentLocation\"\r\n                    zoom-origin=\"$ctrl.moduleStore.zoomOrigin\"\r\n                    zoom-level=\"$ctrl.moduleStore.zoomLevel\"\r\n                    zoom-change=\"$ctrl.onZoomChange(level, origin)\"\r\n                    click=\"$ctrl.onClick(location)\">\r\n                </tray>\r\n            </div>\r\n            <div class=\"flex-panel tray-detail-container\"\r\n        ");
            // Continues the previous chunk with nothing written in between. The detail panel has
            // its own busy overlay on detailPromise. Its ng-switch expression,
            // $ctrl.currentLocation != null, yields true or false.
            WriteLiteral(@"         cg-busy=""$ctrl.detailPromise""
                 ng-switch=""$ctrl.currentLocation != null"">
                <div class=""flex-item fill""
                     ng-switch-when=""true"">
                     <div class=""flex-item-content flex-panel coldir"">
                            <div class=""section-separator"">
                                <button class=""btn no-decore btn-default btn-icon"" 
                                    id=""btnAssignItem""");
            // Prefix at 1997 plus its 45 characters gives the value offset 2042, and 2042 + 27 =
            // 2069 is where the closing quote sits.
            BeginWriteAttribute("title", "\r\n                                    title=\"", 1997, "\"", 2069, 1);
#nullable restore
#line (34,37)-(34,106) "/Views/VendingVerticalMachine/Detail.cshtml"
// AssignItem serves both as this tooltip and as the label text below; both uses are encoded.
WriteAttributeValue("", 2042, Resources.ServerResources.AssignItem, 2042, 27, false);

#line default
#line hidden
#nullable disable
            // Closes the title attribute on the assign button, which has no ng-disabled and so
            // stays enabled whenever the panel is shown.
            EndWriteAttribute();
            // The label's for attribute matches the id btnAssignItem, tying the visible text to
            // the button.
            WriteLiteral("\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    ng-click=\"$ctrl.onAssignItem()\">\r\n                                    <span class=\"fa-solid fa-plus ssicon ssicon-add_item\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnAssignItem\">");
#nullable restore
#line (40,87)-(40,125) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                // Encoded label text for the assign button.
                                                                                Write(Resources.ServerResources.AssignItem);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
                            </div>

                            <div class=""section-separator"">
                                <button class=""btn no-decore btn-default btn-icon"" 
                                    id=""btnRemoveAssignment""");
            // Value offset 2753 + 45 = 2798, and 2798 + 33 = 2831 for the closing quote.
            BeginWriteAttribute("title", "\r\n                                    title=\"", 2753, "\"", 2831, 1);
#nullable restore
#line (46,41)-(46,116) "/Views/VendingVerticalMachine/Detail.cshtml"
WriteAttributeValue("", 2798, Resources.ServerResources.RemoveAssignment, 2798, 33, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Remove stays disabled while $ctrl.currentItemAssignment is null, so it only acts on
            // an assignment picked in the list below.
            WriteLiteral("\r\n                                    ng-disabled=\"$ctrl.currentItemAssignment == null\"\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    ng-click=\"$ctrl.onRemoveAssignment()\">\r\n                                    <span class=\"fa-solid fa-trash-can ssicon ssicon-trash\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnRemoveAssignment\">");
#nullable restore
#line (52,95)-(52,139) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                    // Label for btnRemoveAssignment, reusing the tooltip
                                                                                    // string.
                                                                                    Write(Resources.ServerResources.RemoveAssignment);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
                            </div>

                            <div class=""section-separator"">
                                <button class=""btn no-decore btn-default btn-icon"" 
                                    id=""btnEditAssignment""");
            // Value offset 3620 + 45 = 3665, and 3665 + 31 = 3696.
            BeginWriteAttribute("title", "\r\n                                    title=\"", 3620, "\"", 3696, 1);
#nullable restore
#line (58,37)-(58,113) "/Views/VendingVerticalMachine/Detail.cshtml"
WriteAttributeValue("", 3665, Resources.ServerResources.EditAssignment, 3665, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Edit follows the same rule as remove: disabled until an assignment is selected.
            WriteLiteral("\r\n                                    ng-disabled=\"$ctrl.currentItemAssignment == null\"\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    ng-click=\"$ctrl.onEditAssignment()\">\r\n                                    <span class=\"fa-solid fa-pencil ssicon ssicon-edit_change\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnEditAssignment\">");
#nullable restore
#line (64,89)-(64,129) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                Write(Resources.ServerResources.EditAssignment);

#line default
#line hidden
#nullable disable
            // The legend pairs each colour swatch class with a resource label, empty locations
            // first and then assigned ones.
            WriteLiteral(@"</label>
                            </div>

                            <div class=""flex-item fill""></div>

                            <ul class=""legend-list"">
                                <li>
                                    <span class=""legend-color legend-empty-location-color""></span>
                                    <span>
                                        ");
#nullable restore
#line (71,41)-(71,89) "/Views/VendingVerticalMachine/Detail.cshtml"
                                   // Encoded legend text for the empty-location swatch.
                                   Write(Resources.ServerResources.EmptyLocation);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                                    </span>
                                </li>
                                <li>
                                    <span class=""legend-color legend-assigned-location-color""></span>
                                    <span>
                                        ");
#nullable restore
#line (77,41)-(77,89) "/Views/VendingVerticalMachine/Detail.cshtml"
                                   // Encoded legend text for the assigned-location swatch.
                                   Write(Resources.ServerResources.ItemAssigned);

#line default
#line hidden
#nullable disable
            // A second ng-switch-when="true" case: AngularJS shows every case that matches, so the
            // action column and this list appear together. selected-entity binds
            // currentItemAssignment, the same value that enables remove and edit. row-click passes
            // the clicked entity to onItemAssignmentListClick.
            WriteLiteral(@"
                                    </span>
                                </li>            
                            </ul>
                    </div>
                </div>
                <div class=""flex-item fill""
                     ng-switch-when=""true"">
                        <list-data list-data=""$ctrl.itemAssignmentList""
                            layout=""$ctrl.layoutDef""
                            show-scrolls=""true""
                            selected-entity=""$ctrl.currentItemAssignment""
                            row-height=""$ctrl.rowHeight""
                            row-click=""$ctrl.onItemAssignmentListClick(entity)""
                            class=""component flex-item-content""></list-data>     
                </div>
                <div class=""flex-item fill""
                     ng-switch-default>
                     ");
#nullable restore
#line (97,22)-(97,76) "/Views/VendingVerticalMachine/Detail.cshtml"
                // The ng-switch-default content: a hint shown while no location is selected.
                Write(Resources.ServerResources.SelectLocationDesc);

#line default
#line hidden
#nullable disable
            // The back button uses data-ng-click, the data- prefixed form of ng-click, and calls
            // $ctrl.cancel().
            WriteLiteral(@"
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-chevron-left ssicon ssicon-a_backward""></span> ");
#nullable restore
#line (107,92)-(107,135) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                        // Encoded label following the icon in the back
                                                                                        // button.
                                                                                        Write(Resources.ServerResources.BackToTrays);

#line default
#line hidden
#nullable disable
            // The fill div separates the back button from the remaining buttons. The next button
            // calls onFetchTray.
            WriteLiteral("\r\n                </button>\r\n                <div class=\"flex-item fill\"></div>\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.onFetchTray()\">\r\n                    <span class=\"fa-solid fa-download ssicon ssicon-download\"></span> ");
#nullable restore
#line (111,86)-(111,127) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                // Encoded label of the fetch button.
                                                                                Write(Resources.ServerResources.FetchTray);

#line default
#line hidden
#nullable disable
            // The rename button calls onRenameTray with no arguments.
            WriteLiteral(@"
                </button>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.onRenameTray()"">
                    <span class=""fa-solid fa-pencil ssicon ssicon-edit_change""></span> ");
#nullable restore
#line (115,87)-(115,130) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                 // Encoded label of the rename button.
                                                                                 Write(Resources.ServerResources.RenameTray);

#line default
#line hidden
#nullable disable
            // The edit button calls onEdit and shares the pencil icon with rename, so only the
            // label tells them apart.
            WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.onEdit()"">
                    <span class=""fa-solid fa-pencil ssicon ssicon-edit_change""></span> ");
#nullable restore
#line (120,87)-(120,132) "/Views/VendingVerticalMachine/Detail.cshtml"
                                                                                 // Encoded label of the edit button.
                                                                                 Write(Resources.ServerResources.EditLocations);

#line default
#line hidden
#nullable disable
            // Closes the footer and every container opened by the first chunk, ending with the
            // section.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor activator sets these before rendering; the markup reads none of them.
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
