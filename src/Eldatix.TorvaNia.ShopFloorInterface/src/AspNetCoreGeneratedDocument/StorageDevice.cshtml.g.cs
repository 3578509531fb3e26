#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using AngularJS.Services.BusyIndicator;

    #line default
    using Microsoft.AspNetCore.Identity;

    #line default
    using Microsoft.AspNetCore.Mvc;

    #line default
    using Microsoft.AspNetCore.Mvc.Localization;

    #line default
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    using Microsoft.Extensions.Options;

    #line default
    using TorvaNia.ShopFloorInterface.Resources;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Helpers;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Helpers.TagHelpers;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Services.Module;

    #line default
    using Eldatix.TorvaNia.Shopfloor.Modules.ng;

    #line default
    using Eldatix.TorvaNia.Shopfloor.Services.Servant;

    #line default
    using Eldatix.TorvaNia.Storage.App;

    #line default
    #nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"a576280a440901358ca3aecec3ba85a70791ea987f4ea8edf0f058bc2a15fe80", @"/Views/Signifi/StorageDevice.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Signifi/StorageDevice.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Signifi_StorageDevice : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (17,1)-(266,12) 4 "/Views/Signifi/StorageDevice.cshtml"
WriteLiteral(@"
<section name=""storageDevice""
         cg-busy=""[$ctrl.resourcePromise]""
         class=""module-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label"">
                    ");
Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ManageLocations);
WriteLiteral(@"
                    <span class=""sub-label"">{{::$ctrl.model.name}}</span>
                </div>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-if=""$ctrl.model.storageModules.length >= 1""
                        ng-click=""$ctrl.listCtrl.openSortSelector()""
                        disable-focus");
BeginWriteAttribute("title", "\r\n                        title=\"", 869, "\"", 925, 1);
#nullable restore
#line (26,56)-(26,79) 4 "/Views/Signifi/StorageDevice.cshtml"
WriteAttributeValue("", 902, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 902, 23, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>                
            </div>
            <div class=""flex-item fill""
                 ng-switch=""$ctrl.model.storageModules.length >= 1"">

                <div ng-switch-when=""true"" class=""flex-item-content"">
                    <storage-module-info-list ref-var=""$ctrl.listCtrl""
                                            is-controlled=""true""");
BeginWriteAttribute("controlled-display-name", "\r\n                                            controlled-display-name=\"", 1416, "\"", 1525, 1);
#nullable restore
#line (36,108)-(36,146) 4 "/Views/Signifi/StorageDevice.cshtml"
WriteAttributeValue("", 1487, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UncontrolledLocations, 1487, 38, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(@"
                                            ref-var-read=""storageModuleInfoList""
                                            list-data=""$ctrl.model.storageModules""
                                            class=""component fill""></storage-module-info-list>
                </div>                                            

                <div ng-switch-default
                     class=""flex-panel coldir center"">
                        <span class=""fa-solid fa-play ssicon ssicon-proceed font-size-icon-large""></span>
                        <h3>");
#nullable restore
#line (43,29)-(43,75) 4 "/Views/Signifi/StorageDevice.cshtml"
                       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RescanConfigurationDescription);

#line default
#line hidden
#nullable disable
WriteLiteral(@"</h3>
                </div>
            </div>
        </div>
        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (50,21)-(50,43) 4 "/Views/Signifi/StorageDevice.cshtml"
                                                                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.onRescan()"">
                    <span class=""fa-solid fa-play ssicon ssicon-proceed""></span> ");
#nullable restore
#line (56,21)-(56,56) 4 "/Views/Signifi/StorageDevice.cshtml"
                                                                                  Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RescanConfiguration);

#line default
#line hidden
#nullable disable
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
#nullable restore
#line (264,1)-(266,10) 4 "/Views/Signifi/StorageDevice.cshtml"

}

#line default
#line hidden
#nullable disable
#pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
