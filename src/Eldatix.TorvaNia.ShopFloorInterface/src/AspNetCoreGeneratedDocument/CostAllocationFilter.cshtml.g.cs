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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"dda8b99b538a4a3cffbc37f064fead9cf6c243d2f9006e7608c95ac334d3feda", @"/Views/StockModule/CAs/CostAllocationFilter.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/StockModule/CAs/CostAllocationFilter.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_StockModule_CAs_CostAllocationFilter : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 8 "/Views/StockModule/CAs/CostAllocationFilter.cshtml"
#nullable disable
            WriteLiteral(@"
<div class=""item-selector position-relative item-group-list""
     cg-busy=""$ctrl.loadPromise"">
    <div class=""item w-100 w-xs-2/5 w-sm-3/5 w-md-4/5"" ng-repeat=""group in $ctrl.groupList | orderByAlphaNumeric:'name'"">
        <button type=""button""
                ng-click=""$ctrl.onSelectCostAllocationGroup(group)"">
            <div class=""flex-panel vcenter"">                            
                <div class=""flex-item fill overflow-hidden text-truncate pr-1"">
                    <span ng-if=""group.id.length == 0 && group.parent == null"">");
#nullable restore
#line (14,82)-(14,117) 4 "/Views/StockModule/CAs/CostAllocationFilter.cshtml"
                                                                         Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocationEmpty);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n                    <span ng-if=\"group.id.length == 0 && group.parent != null\" text-format=\"{ stepname: group.parent.name }\">");
#nullable restore
#line (15,126)-(15,165) 4 "/Views/StockModule/CAs/CostAllocationFilter.cshtml"
                                                                                                                                                               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocationStepEmpty);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</span>
                    <span ng-if=""group.id.length > 0"">{{ group.name }}</span>
                </div>
                <span ng-if=""group.hasPhysical"" class=""fa-solid fa-crosshairs ssicon ssicon-set_physical""></span>
                <span class=""badge"" ng-if=""group.id.length == 0 || group.parent != null"">{{ group.count }}</span>
            </div>
        </button>
    </div>
</div>");
        }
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
