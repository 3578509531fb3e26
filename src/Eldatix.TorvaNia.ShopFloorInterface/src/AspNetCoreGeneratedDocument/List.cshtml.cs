/*
 * Renders the page listing an item's locations on a device as one block of HTML for an AngularJS
 * controller referenced as $ctrl. ExecuteAsync writes literal markup interleaved with HTML-encoded
 * localized labels from ServerResources and a title attribute on the sort button. It contains no
 * tag helpers, so nothing is buffered and output goes straight to the page writer in order.
 * Client-side bindings decide which footer actions appear and whether the quantity button is
 * enabled.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    // The checksum attributes bind this class to its view and _ViewImports, Identifier gives the
    // view path it is found under, and CreateNewOnMetadataUpdate asks that a metadata update
    // replace the type.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"8c53ecc63935f004b50f94d54ee17c65fdcffbb31eab0f2ab2996aadb375b217", @"/Views/Assignments/Edit/List.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/Edit/List.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Assignments_Edit_List : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
object
#line default
#line hidden
#nullable disable
    >
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// Each RazorInject property is set by the view activator before ExecuteAsync runs; the
        /// private setters keep page code from changing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<
#nullable restore
object
#line default
#line hidden
#nullable disable
        > Html { get; private set; }
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// ExecuteAsync contains no await, which is why warning 1998 is switched off around it; it
        /// still returns a completed task as the page contract requires.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The section tracks loadPromise through promise-handler and both loadPromise and
            // resourcePromise through cg-busy.
            WriteLiteral(@"
<section name=""assignmentSettingsList""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.loadPromise, $ctrl.resourcePromise]""
         class=""module-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div class=""flex-panel coldir module-page-box"">
                    <div class=""module-page-header"">
                        <div class=""page-label fill"">
                            <span>");
            #nullable restore
            // Write HTML-encodes each localized label, while WriteLiteral emits the surrounding
            // markup unchanged.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LocationsOf);

            #line default
            #line hidden
            #nullable disable
            WriteLiteral(@"</span>
                            <item-alias class=""sub-label"" item-identification=""$ctrl.moduleStore.item""></item-alias>
                            <div class=""description"">
                                ");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectLocationToEdit);

            #line default
            #line hidden
            #nullable disable
            WriteLiteral(@"
                            </div>
                        </div>

                        <button class=""btn btn-flat btn-icon-small mr-3""
                                type=""button""
                                ng-click=""$ctrl.openSortSelector()""
                                disable-focus");
            // The sort button's title is written as a conditional attribute: the prefix is held
            // back, the integers locate it in the view source, and 1 means one value part.
            BeginWriteAttribute("title", "\r\n                                title=\"", 1187, "\"", 1251, 1);
            #nullable restore
#line 20 "C:\_NETProjects\ShopFloor\Views\Assignments\Edit\List.cshtml"
// The SortBy text is encoded because isLiteral is false; a null value with this single part would
// drop the whole title attribute.
WriteAttributeValue("", 1228, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 1228, 23, false);

            #line default
            #line hidden
            #nullable disable
            // Writes the closing quote unless the attribute was suppressed.
            EndWriteAttribute();
            // The grid element's id locationList must match the quoted string 'locationList' given
            // to shell-grid-scroll below, since grid-element is an AngularJS expression that
            // evaluates to that literal id.
            WriteLiteral(@">
                            <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                        </button>
                    </div>

                    <div class=""flex-item fill section-separator"">
                        <div class=""flex-item-content"">
                            <div id=""locationList""
                                 ui-grid=""$ctrl.gridOptions""
                                 style=""height: 100%;""
                                 grid-resize-watch=""true""
                                 grid-resize=""$ctrl.onGridResized($event)"">
                            </div>
                        </div>
                    </div>
                    
                    <div class=""flex-item end section-separator"">
                        <shell-grid-scroll class=""component"" grid-element=""'locationList'"" />
                    </div>

                    <div class=""flex-item"" ng-if=""!$ctrl.isModal"">
                        <div class=");
            // This footer toolbar is rendered only when $ctrl.isModal is falsy.
            WriteLiteral(@"""footer-toolbar"">
                            <button class=""btn btn-default btn-touch btn-info""
                                    type=""button""
                                    ng-click=""$ctrl.showItemOverview()"">
                                <span class=""fa-solid fa-circle-info ssicon ssicon-b_locations""></span>");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Locations);

            #line default
            #line hidden
            #nullable disable
            // Edit and create actions appear only when isPurchaseInformationEditAllowed or
            // isNewAssignmentAllowed is truthy, while the remove button is always present.
            WriteLiteral(@"
                            </button>
                            <button class=""btn btn-default btn-touch btn-info""
                                    type=""button""
                                    ng-if=""$ctrl.isPurchaseInformationEditAllowed""
                                    ng-click=""$ctrl.editDeviceAssignment()"">
                                <span class=""fa-solid fa-pencil ssicon ssicon-edit_change""></span>");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PurchaseInfo);

            #line default
            #line hidden
            #nullable disable
            WriteLiteral(@"
                            </button>

                            <button class=""btn btn-default btn-touch btn-info""
                                    type=""button""
                                    ng-if=""$ctrl.isNewAssignmentAllowed""
                                    ng-click=""$ctrl.createDeviceAssignment()"">
                                <span class=""fa-solid fa-plus ssicon ssicon-add_item""></span>");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AssignItemToLocation);

            #line default
            #line hidden
            #nullable disable
            WriteLiteral(@"
                            </button>
                            <button class=""btn btn-default btn-touch btn-info""
                                    type=""button""
                                    ng-click=""$ctrl.removeAll()"">
                                <span class=""fa-solid fa-trash-can ssicon ssicon-trash""></span>");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveFromDevice);

            #line default
            #line hidden
            #nullable disable
            // With an empty itemSettingsList, length is 0 and therefore falsy, so the quantity
            // button is disabled; any entry enables it.
            WriteLiteral(@"
                            </button>

                            <button class=""btn btn-default btn-touch btn-info""
                                    type=""button""
                                    ng-disabled=""!$ctrl.itemSettingsList.length""
                                    ng-click=""$ctrl.onQuantityAdjustment()"">
                                <span class=""fa-solid fa-scale-balanced ssicon ssicon-change-quantity""></span>");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceOrWithdrawQuantity);

            #line default
            #line hidden
            #nullable disable
            // The Previous button uses data-ng-click, which AngularJS normalizes to ng-click, so
            // it behaves the same as the other handlers.
            WriteLiteral(@"
                            </button>                            
                        </div>
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-arrow-left ssicon ssicon-a_backward""></span> ");
            #nullable restore
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Previous);

            #line default
            #line hidden
            #nullable disable
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
