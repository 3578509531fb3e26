/*
 * Renders the matching-items panel, made of a header with the localized MatchingItems caption and
 * one item-relation-list component. The list takes its rows from $ctrl.relationItems and its
 * columns from $ctrl.layoutDef. It forwards $ctrl.isActive and reports row selection through
 * $ctrl.onRowSelectionChanged(item). The busy overlay follows $ctrl.loadPromise, and everything
 * apart from the caption is literal text that AngularJS processes in the browser.
 */
namespace AspNetCoreGeneratedDocument
{
    #line 1 "Views/ItemRelation/MatchingItems.cshtml"
    
    #line default
    #line hidden
    #nullable restore
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable restore
#line 3 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable restore
#line 4 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.SystemTest;

#line default
#line hidden
#nullable restore
#line 5 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable restore
#line 6 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable restore
#line 7 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models.Lists;

#line default
#line hidden
#nullable restore
#line 8 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Filters;

#line default
#line hidden
#nullable restore
#line 9 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers;

#line default
#line hidden
#nullable restore
#line 10 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Settings;

#line default
#line hidden
#nullable restore
#line 11 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Admin;

#line default
#line hidden
#nullable restore
#line 12 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Demo;

#line default
#line hidden
#nullable restore
#line 13 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable restore
#line 14 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable restore
#line 15 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Localization;

#line default
#line hidden
#nullable restore
#line 16 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable restore
#line 17 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
#nullable restore
#line 18 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable restore
#line 19 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden
#nullable restore
#line 20 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable restore
#line 21 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
#line 22 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.RateLimiting;

#line default
#line hidden
#nullable restore
    #nullable restore
    #line 1 "Views/ItemRelation/MatchingItems.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
    // Pairs SHA-256 checksums with the paths of this panel's .cshtml source and of the shared
    // _ViewImports file.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"c120282395b9aa6e68d951a3a55bb0a730bbf457e4c08815deebd776df1e18f9", @"/Views/ItemRelation/MatchingItems.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/MatchingItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_ItemRelation_MatchingItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the panel in one pass. It awaits nothing, which is why warning 1998 is switched
        /// off around it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The outer flex column carries cg-busy, so the overlay covers the header and the list
            // while $ctrl.loadPromise is pending.
            WriteLiteral("\r\n<div class=\"flex-panel coldir\"\r\n     cg-busy=\"[$ctrl.loadPromise]\">\r\n    <div class=\"section-header no-border\">\r\n        <span>");
#nullable restore
#line 5 "Views/ItemRelation/MatchingItems.cshtml"
         // Write HTML-encodes the MatchingItems caption before it goes into the header span.
         Write(ServerResources.MatchingItems);

#line default
#line hidden
#nullable disable
            // item-relation-list fills the remaining height. Its selection-change expression
            // passes the selected row as item to the controller's onRowSelectionChanged.
            WriteLiteral(@"</span>
    </div>
    <div class=""flex-item fill"">
        <item-relation-list list-data=""$ctrl.relationItems""
                layout-def=""$ctrl.layoutDef""
                is-active=""$ctrl.isActive""
                selection-change=""$ctrl.onRowSelectionChanged(item)""
                class=""component flex-item-content""></item-relation-list>
    </div>
</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled in by the view activator through dependency injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Injected URL helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// Injected view component helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// Injected JSON helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Injected HTML helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
