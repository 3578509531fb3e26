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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"c677b0c3d0f5caf8adca8ad4511d8dca1f94d6fdfbc6a7c46f3080c6ce47319a", @"/Views/Lantario/LantarioRescan.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Lantario/LantarioRescan.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Lantario_LantarioRescan : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (17,1)-(129,12) 4 "/Views/Lantario/LantarioRescan.cshtml"
WriteLiteral(@"
<section name=""lantarioRescan""
         promise-handler=""{error:$ctrl.resourcePromise}""
         cg-busy=""[$ctrl.resourcePromise, $ctrl.rescanPromise, $ctrl.loadPromise]""
         class=""module-page form-horizontal"">
    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label"">
                    ");
Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LantarioRescanTitle);
WriteLiteral(@"
                    <span class=""sub-label"">{{::$ctrl.storageDevice.name}}</span>
                </div>
                <div class=""flex-item fill""></div>
                <button type=""button""
                        data-ng-click=""$ctrl.selectAll()""
                        class=""btn btn-flat""");
BeginWriteAttribute("title", "\r\n                        title=\"", 834, "\"", 893, 1);
#nullable restore
#line (21,66)-(21,92) 4 "/Views/Lantario/LantarioRescan.cshtml"
WriteAttributeValue("", 867, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectAll, 867, 26, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(">\r\n                    <span class=\"fa-solid fa-reply-all ssicon ssicon-select_all\"></span>\r\n                </button>\r\n            </div>\r\n            <div class=\"flex-item fill\">\r\n                <lantario-layout layout=\"$ctrl.lantarioLayout\"\r\n                                id=\"lantarioLayout\"\r\n                                scroll-to=\"\'100\'\"\r\n                                row-click=\"$ctrl.onRowClick(row)\"\r\n                                selected=\"$ctrl.selectedRows\"\r\n                                class=\"component flex-item-content lantario\"></lantario-layout>\r\n            </div>\r\n            <div class=\"flex-item clearifx\">\r\n                <div class=\"pull-right\">\r\n                    <shell-container-scroll class=\"component\" selector=\"\'#lantarioLayout\'\" />\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        dat");
WriteLiteral(@"a-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (48,21)-(48,43) 4 "/Views/Lantario/LantarioRescan.cshtml"
                                                                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>


                <button class=""btn btn-navigation""
                        type=""button""
                        ng-click=""$ctrl.rescanVertical()"">
                    <span class=""fa-solid fa-play ssicon ssicon-proceed""></span> ");
#nullable restore
#line (56,21)-(56,53) 4 "/Views/Lantario/LantarioRescan.cshtml"
                                                                                  Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RescanNewShelves);

#line default
#line hidden
#nullable disable
WriteLiteral(@"
                </button>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""$ctrl.selectedRows.length <= 0""
                        ng-click=""$ctrl.rescanRows()"">
                    <span class=""fa-solid fa-play ssicon ssicon-proceed""></span> ");
#nullable restore
#line (61,21)-(61,52) 4 "/Views/Lantario/LantarioRescan.cshtml"
                                                                                  Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RescanLocations);

#line default
#line hidden
#nullable disable
WriteLiteral(@"
                </button>
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""!$ctrl.isAssignCodeEnabled""
                        ng-click=""$ctrl.assignShelfCode()"">
                    ");
#nullable restore
#line (66,21)-(66,52) 4 "/Views/Lantario/LantarioRescan.cshtml"
               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AssignShelfCode);

#line default
#line hidden
#nullable disable
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
#nullable restore
#line (127,1)-(129,10) 4 "/Views/Lantario/LantarioRescan.cshtml"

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
