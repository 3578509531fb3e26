/*
 * Renders the page for placing or withdrawing items in an open storage unit. It shows a header
 * with the device name, sort and filter controls, a selectable grid with its scroll control, and a
 * footer of action buttons. ExecuteAsync writes fixed HTML and localized labels in document order,
 * and all behaviour is bound to $ctrl in the markup. The lot-number button acts on
 * $ctrl.selectedLocation, and confirmation is gated by $ctrl.isValid.
 */
namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.ApplicationParts;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    
    #nullable restore
#line 1 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
using Resources = Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
    // The checksums are SHA-256 hashes of this view's file and the shared imports file, and the
    // identifier is the path used to find the page.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"f42316ce86929cac1ae1fdb43e9e8733c7dc52c5c21429348e3c8d2f856e6275", @"/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment_OpenStorageQuantityAdjustment : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Appends markup in call order. It has no await, hence the suppressed warning 1998.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // The busy overlay covers the page only while resourcePromise is pending.
            WriteLiteral(@"
<section name=""quantityAdjustmentOpenStorage""
         cg-busy=""$ctrl.resourcePromise""
         class=""module-page form-horizontal"">

    <div class=""flex-panel coldir module-page-box"">
        <div class=""module-page-header"">
            <div class=""page-label fill"">
                <span>");
#nullable restore
#line 15 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
                 // The alias points at the namespace, so lookups need the Resources.Resources
                 // prefix.
                 Write(Resources.Resources.ServerResources.PlaceOrWithdrawItem);

#line default
#line hidden
#nullable disable
            // ng-bind keeps the device-name span empty until AngularJS fills it, instead of
            // showing raw braces.
            WriteLiteral("</span><span class=\"sub-label\" ng-bind=\"$ctrl.deviceInfo.name\"></span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // With a single value part, Razor omits the title attribute entirely if the resource
            // string is null; otherwise it writes the string attribute-encoded.
            BeginWriteAttribute("title", "\r\n                    title=\"", 649, "\"", 701, 1);
#nullable restore
#line 19 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
WriteAttributeValue("", 678, Resources.Resources.ServerResources.SortBy, 678, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // text-filter is bound to $ctrl.filter itself, and its changes go to onFilter. The
            // grid id imageList must match the quoted grid-element value given to
            // shell-grid-scroll. The literal ends inside a class value, which the next call
            // completes.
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
        <div class=""flex-item end"">
            <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div class=""flex-item"">
            <div class=""");
            WriteLiteral(@"footer-toolbar bottom"">
                <div class=""flex-panel autosize"">
                    <button class=""btn btn-default btn-touch btn-info""
                            type=""button""
                            ng-click=""$ctrl.cancel()"">
                        <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line 45 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
                                                                                     Write(Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Open Doors is rendered only while canOpenDoor is truthy.
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-default btn-touch btn-info""
                            type=""button""
                            ng-if=""$ctrl.canOpenDoor""
                            ng-click=""$ctrl.openDoors()"">
                        <span class=""fa-solid fa-unlock ssicon ssicon-open-door""></span> ");
#nullable restore
#line 51 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
                                                                                 Write(Resources.Resources.ServerResources.OpenDoors);

#line default
#line hidden
#nullable disable
            // The button is absent when lotNumberCell.unused is truthy. It is disabled for
            // serialized locations, locations without lot tracking, and quantities of 0 or less.
            // With nothing selected, AngularJS reads the properties as undefined, !undefined is
            // true, and the button is disabled.
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-default btn-touch btn-info""
                            ng-if=""!$ctrl.lotNumberCell.unused""
                            ng-disabled=""$ctrl.selectedLocation.isSerialized || !$ctrl.selectedLocation.hasLotNumbersTracking || $ctrl.selectedLocation.quantity <= 0""
                            type=""button""
                            ng-click=""$ctrl.onSetLotNumber($ctrl.selectedLocation)"">
                        <span class=""fa-solid fa-tags ssicon ssicon-lotnumber""></span>
                        ");
#nullable restore
#line 59 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
                   Write(Resources.Resources.GlobalResources.SetLotNumber);

#line default
#line hidden
#nullable disable
            // Confirm stays disabled until $ctrl.isValid is truthy.
            WriteLiteral(@"
                    </button>
                </div>

                <div class=""flex-item fill""></div>
                
                <div class=""flex-item"">
                    <button class=""btn btn-default btn-touch btn-primary""
                            type=""button""
                            ng-disabled=""!$ctrl.isValid""
                            ng-click=""$ctrl.onConfirm()"">
                        <span class=""fa-solid fa-check ssicon ssicon-ok""></span> ");
#nullable restore
#line 70 "/Views/QuantityAdjustment/OpenStorageQuantityAdjustment.cshtml"
                                                                        Write(Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                    </button>\r\n                </div>\r\n            </div>            \r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Injected helpers are set from the request's services when the page is activated.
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
