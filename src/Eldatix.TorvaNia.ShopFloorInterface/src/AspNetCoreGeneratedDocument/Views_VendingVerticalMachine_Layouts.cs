/*
 * Renders the full-page view for choosing the shelf layout of one storage module. It writes fixed
 * markup and HTML-encoded strings from Resources.ServerResources straight to the response, with no
 * tag helpers and therefore no context or scope handling. AngularJS fills in everything dynamic in
 * the browser, from a controller that supplies resourcePromise, storageModule.name, shelves,
 * shelfCount, isDirty and the onSelect, cancel and save actions.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line hidden
    using System.Runtime.Loader;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,8)-(2,10) "/Views/VendingVerticalMachine/Layouts.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources; 

#line default
#line hidden
#nullable disable
    
    #nullable restore
#line (4,11)-(5,78) "/Views/_ViewImports.cshtml"
 using Microsoft.AspNetCore.Razor; 
 using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
#nullable disable
    // Source hashes of this view and of the shared imports file, following the same scheme as the
    // other views.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"e80362f4e46b93fbde36ba9272e33c6c8a8e0d85a2b491d7a7a6e353de9f0d1d", @"/Views/VendingVerticalMachine/Layouts.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/Layouts.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_VendingVerticalMachine_Layouts : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the section top to bottom in one pass; nothing is awaited, which is why warning
        /// 1998 is switched off.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"trayLayouts\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label\">\r\n                    <span>");
#nullable restore
#line (12,27)-(12,99) "/Views/VendingVerticalMachine/Layouts.cshtml"
                     Write(Resources.ServerResources.SelectLayout);

#line default
#line hidden
#nullable disable
            // The {{...}} interpolation is sent as literal text, and AngularJS fills in the module
            // name in the browser, so this method never touches that value.
            WriteLiteral("</span>\r\n                    <span class=\"sub-label\">{{$ctrl.storageModule.name}}</span>                    \r\n                    <div class=\"description\">\r\n                        <span class=\"fa-solid fa-triangle-exclamation ssicon ssicon-messagebox-warning\"></span>\r\n                        <span class=\"small-text\">");
#nullable restore
#line (15,51)-(15,127) "/Views/VendingVerticalMachine/Layouts.cshtml"
                                            Write(Resources.ServerResources.SelectLayoutDesc);

#line default
#line hidden
#nullable disable
            // Tiles are numbered from 1. The tile at $index 0 calls onSelect(1), is active when
            // shelfCount is 1 and gets the class shelf-layout-1. With three names in shelves, the
            // third tile selects 3 and uses shelf-layout-3, so the order of shelves decides which
            // number each name stands for.
            WriteLiteral(@"</span>
                    </div>                    
                </div>

            </div>

            <div class=""flex-item fill section-separator"">
                <div id=""shelfList"" class=""flex-item-content scroll-vertically"">
                    <div class=""item-selector h-100 shelf-layout-list tiles-center"">
                        <div class=""item h-auto w-100 w-sm-2/5 w-md-3/5"" ng-repeat=""shelfName in $ctrl.shelves"">
                            <button type=""button""
                                    ng-class=""{'active' : $ctrl.shelfCount == $index + 1 }""
                                    ng-click=""$ctrl.onSelect($index + 1)"">
                                <div class=""text-center text-truncate"">{{ shelfName }}</div>
                                <div class=""shelf-layout""
                                     ng-class=""'shelf-layout-' + ($index + 1)""></div>
                            </button>
                        </div>
                    </div>
                </");
            // The closing div tag is split across two literal writes; both go to the same writer
            // in order, so the output is one ordinary tag.
            WriteLiteral(@"div>
            </div>
            <div class=""flex-item end"">
                <shell-container-scroll class=""component"" selector=""'#shelfList'"" />
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (42,87)-(42,158) "/Views/VendingVerticalMachine/Layouts.cshtml"
                                                                                 Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Set Layout stays disabled while $ctrl.isDirty is falsy; Cancel above has no such
            // condition and only calls $ctrl.cancel().
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>     
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""!$ctrl.isDirty""
                        ng-click=""$ctrl.save()"">
                    <span class=""fa-solid fa-floppy-disk ssicon ssicon-save""></span> ");
#nullable restore
#line (48,87)-(48,163) "/Views/VendingVerticalMachine/Layouts.cshtml"
                                                                                 Write(Resources.ServerResources.SetLayout);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator sets these before ExecuteAsync runs.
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
