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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"72e8450666abbadd1446ddd2566e2f1cc8492b08c0603d53e967c425c411a0d7", @"/Views/Signifi/StorageDevicePreview.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Signifi/StorageDevicePreview.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Signifi_StorageDevicePreview : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (17,1)-(237,12) 4 "/Views/Signifi/StorageDevicePreview.cshtml"
WriteLiteral(@"
<section name=""storageDevicePreview""
         cg-busy=""[$ctrl.resourcePromise]""
         class=""module-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label"">
                    ");
Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.NewConfiguration);
WriteLiteral(@"
                    <span class=""sub-label"">{{::$ctrl.model.name}}</span>
                </div>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""listCtrl.openSortSelector()""
                        disable-focus");
BeginWriteAttribute("title", "\r\n                        title=\"", 799, "\"", 855, 1);
#nullable restore
#line (26,56)-(26,79) 4 "/Views/Signifi/StorageDevicePreview.cshtml"
WriteAttributeValue("", 832, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 832, 23, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>
            </div>
            <div class=""flex-item fill"">
                <storage-module-info-list ref-var=""listCtrl""
                                        is-controlled=""true""");
BeginWriteAttribute("controlled-display-name", "\r\n                                        controlled-display-name=\"", 1174, "\"", 1279, 1);
#nullable restore
#line (34,104)-(34,142) 4 "/Views/Signifi/StorageDevicePreview.cshtml"
WriteAttributeValue("", 1241, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UncontrolledLocations, 1241, 38, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(@"
                                        ref-var-read=""storageModuleInfoList""
                                        list-data=""$ctrl.storageModules""
                                        class=""component flex-item-content""></storage-module-info-list>
            </div>
        </div>
        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.onCancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (44,21)-(44,43) 4 "/Views/Signifi/StorageDevicePreview.cshtml"
                                                                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.onApply()"">
                    <span class=""fa-solid fa-floppy-disk ssicon ssicon-save""></span> ");
#nullable restore
#line (50,21)-(50,50) 4 "/Views/Signifi/StorageDevicePreview.cshtml"
                                                                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UpdateModules);

#line default
#line hidden
#nullable disable
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
#nullable restore
#line (235,1)-(237,10) 4 "/Views/Signifi/StorageDevicePreview.cshtml"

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
