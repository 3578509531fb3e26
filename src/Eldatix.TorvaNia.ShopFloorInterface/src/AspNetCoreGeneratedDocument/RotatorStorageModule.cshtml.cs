/*
 * Renders the rotator storage module page as a fixed HTML shell for a client-side AngularJS
 * component, interleaving literal markup with three localized labels from
 * Resources.ServerResources. The server supplies no data of its own: the module name, its
 * locations and the selection are all bound in the browser through the $ctrl controller alias.
 * Because there is no model and a single ExecuteAsync pass, the only order that matters is the
 * order of the Write and WriteLiteral calls, which is the order of the resulting HTML.
 */
#pragma warning restore 1591

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.Core.Enumerations;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.Core.Interfaces;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.Core.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.ViewComponents;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.ViewComponents.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (1,2)-(35,2) "/Views/AutoCrib/RotatorStorageModule.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Pairs each source view path with a SHA-256 checksum of its contents, and records the
    /// application-relative view path the class is registered under as its Identifier.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"6ebb8e94e075254ee050776e28ecbb832cf924f01d7e9777ccf6165b691a78ec", @"/Views/AutoCrib/RotatorStorageModule.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/AutoCrib/RotatorStorageModule.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_AutoCrib_RotatorStorageModule : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Declared async but awaits nothing, so warning 1998 is disabled around it. Moving a Write
        /// call between literals moves where its text lands in the page.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // In this verbatim string each doubled quote is one quote in the output. The section's
            // busy and error attributes watch $ctrl.loadPromise and $ctrl.resourcePromise. The
            // header label is left open so the resource text below lands inside it.
            WriteLiteral(@"
<section name=""rotatorStorageModule""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.resourcePromise, $ctrl.loadPromise]""
         class=""module-page autocrib-management-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div class=""flex-panel coldir module-page-box"">
                    <div class=""module-page-header"">
                        <div class=""page-label"">
                            ");
            // Write HTML-encodes the resource string, unlike WriteLiteral, so any markup
            // characters in the text show as text rather than tags.
            Write(Resources.ServerResources.ManageLocations);
            // The {{ }} expression is filled by AngularJS in the browser, not here. The rotator
            // column component gets locations, module and selection by binding and reports back
            // through the on-* callbacks. The argument names in each callback (locations,
            // location, range, segmentCount, segmentSize) must match the locals the component
            // passes, so renaming either side breaks the call.
            WriteLiteral(@"
                            <span class=""sub-label"">{{ $ctrl.model.name }}</span>
                        </div>
                        <div class=""flex-item fill""></div>
                    </div>
                    <div class=""flex-item fill"">
                        <autocrib-rotator-column class=""component flex-item-content""
                                    locations=""$ctrl.locations""
                                    storage-module=""$ctrl.model""
                                    selection=""$ctrl.selection""
                                    on-create-locations=""$ctrl.onCreateLocations(locations)""
                                    on-remove-location=""$ctrl.onRemoveLocation(location)""
                                    on-selection-changed=""$ctrl.onSelectionChanged(range, segmentCount, segmentSize)""
                                    on-assign-item=""$ctrl.onAssignItem(location)""
                                    on-remove-assignments=""$ctrl.onRemoveAssignments(location)""></autocrib-rotator-column>
                    </div>
                </div>
            </div>
        </div>
        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
            Write(Resources.ServerResources.Previous);
            // The open-doors button stays disabled while $ctrl.storageDeviceId is null. Loose ==
            // also matches undefined, so the button is also disabled before the id has been set.
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""$ctrl.storageDeviceId == null""
                        data-ng-click=""$ctrl.onOpenDoors()"">
                    ");
            Write(Resources.ServerResources.OpenDoors);
            // This chunk is a regular string with escaped \r\n. With the earlier chunks, it closes
            // every element opened at the start of the page.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These services are set by the framework when the page is activated, before ExecuteAsync
        /// runs. The private setters keep code outside the class from replacing them.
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
