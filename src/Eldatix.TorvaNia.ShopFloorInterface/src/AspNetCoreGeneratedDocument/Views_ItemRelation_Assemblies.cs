/*
 * Renders a single section: a localized IsInAssembly heading above an item-relation-list bound to
 * $ctrl.relationItems, under a busy overlay tied to $ctrl.loadPromise. Unlike the
 * alternative-items lists, this one has no id, no sort-by attribute and no data-for-container
 * link, and it is shown without any ng-if condition.
 */
namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;

#line 1 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.TagHelpers; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "/Views/ItemRelation/Assemblies.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The checksums and Identifier tie this view to /Views/ItemRelation/Assemblies.cshtml and the
    /// shared imports; RazorPage&lt;dynamic&gt; gives it no typed model.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"50d1d228aaf4e09985201cb51d9b6f8da51f3a991ee7c6c44c03c14b6b35627f", @"/Views/ItemRelation/Assemblies.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/Assemblies.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ItemRelation_Assemblies : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the markup in three calls in fixed order: the opening markup, the encoded
        /// heading, then the list and closing tags.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The heading span sits in a section header without the container-title class that the
            // other relation views use.
            WriteLiteral("\r\n<div class=\"flex-panel coldir\"\r\n     cg-busy=\"[$ctrl.loadPromise]\">\r\n    <div class=\"section-header no-border\">\r\n        <span>");
#nullable restore
#line 5 "/Views/ItemRelation/Assemblies.cshtml"
         // Write HTML-encodes the localized heading.
         Write(Resources.ServerResources.IsInAssembly);

#line default
#line hidden
#nullable disable
            // The list takes its layout, active flag and selection handler from the controller; no
            // sort-by is passed here.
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
        /// These RazorInject properties are set from dependency injection before ExecuteAsync runs,
        /// and their setters are private to the page.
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
