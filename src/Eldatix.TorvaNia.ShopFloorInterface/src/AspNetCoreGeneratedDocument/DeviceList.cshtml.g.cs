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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3b4b0304d2e1ff1fa0bed929156230d7a17f48e98e506996c9cc7fcba73211e2", @"/Views/StockModule/Device/DeviceList.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/StockModule/Device/DeviceList.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_StockModule_Device_DeviceList : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (15,1)-(42,9) 4 "/Views/StockModule/Device/DeviceList.cshtml"
WriteLiteral(@"
<section name=""deviceList""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.loadPromise]""
         class=""module-page module-page-transparent position-relative app-entry-component"">
    <tile-list class=""component fill stock-device-list"">
        <div class=""position-top-right mr-3"">
                <input id=""rememberLastDevice""
                        class=""icon-checkbox form-control""
                        type=""checkbox""
                        ng-model=""$ctrl.userSettings.rememberLastDevice"" />
                <label class=""control-label"" for=""rememberLastDevice"">");
#nullable restore
#line (23,73)-(23,103) 4 "/Views/StockModule/Device/DeviceList.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RememberChoice);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
        </div>

        <div class=""tile""
            ng-repeat=""device in $ctrl.deviceList track by device.id""
            ng-class=""{'tile-disabled' : device.isLocked }""                
            ng-click=""$ctrl.selectDevice(device)""
            id=""tile_{{::device.id}}""
            title=""{{::device.name}}"">
            <div class=""tile-icon-container"">
                <span class=""fa-solid fa-desktop ssicon ssicon-device""></span>
            </div>
            <div  class=""title"">
                <div data-for-container=""tile_{{::device.id}}""
                     class=""container-title text-truncate"">{{::device.name}}</div>
                <div class=""block-visibility""
                     ng-show=""device.isLocked"">(");
#nullable restore
#line (40,45)-(40,73) 4 "/Views/StockModule/Device/DeviceList.cshtml"
                                    Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.DeviceLocked);

#line default
#line hidden
#nullable disable
            WriteLiteral(")</div>\r\n            </div>\r\n        </div>\r\n    </tile-list>\r\n</section>\r\n");
#nullable restore
#line (45,1)-(47,8) 4 "/Views/StockModule/Device/DeviceList.cshtml"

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
