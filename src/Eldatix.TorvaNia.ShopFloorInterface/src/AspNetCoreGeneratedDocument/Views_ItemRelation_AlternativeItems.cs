/*
 * Renders the alternative-items pane as two optional sections, each made of a heading and an
 * item-relation-list, with Resources.ServerResources supplying only the two headings.
 * $ctrl.relations gates the first section, over relationItems, and $ctrl.masterRelations gates the
 * second, over masterRelationItems, so none, one or both can appear. Both lists share layoutDef,
 * isActive and the onRowSelectionChanged(item) handler and differ only in their data and id.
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
#line 1 "/Views/ItemRelation/AlternativeItems.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The checksums and Identifier tie this view to /Views/ItemRelation/AlternativeItems.cshtml
    /// and the shared imports. The untyped RazorPage&lt;dynamic&gt; base means no model is read.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"d10e38b1706ffe60b954ff2949ad27b6acb86a59eeee50d021b56d9554c26666", @"/Views/ItemRelation/AlternativeItems.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/AlternativeItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ItemRelation_AlternativeItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so the markup is written in one synchronous pass of five calls in
        /// document order.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // One busy overlay on the outer panel covers both lists while loadPromise is pending.
            // Each heading's data-for-container names the id of the list that follows it, so the
            // two must change together.
            WriteLiteral("\r\n<div class=\"flex-panel coldir\"\r\n     cg-busy=\"[$ctrl.loadPromise]\">\r\n    <div ng-if=\"$ctrl.relations\"\r\n        class=\"container-title section-header no-border\"\r\n        data-for-container=\"alternativeItemList\">\r\n        ");
#nullable restore
#line 5 "/Views/ItemRelation/AlternativeItems.cshtml"
   // Encoded heading for the relations section.
   Write(Resources.ServerResources.AlternativeItems);

#line default
#line hidden
#nullable disable
            // panel-separator is added to the first list only when the masterRelations section
            // will also show, giving a divider between the two. sort-by="null" leaves both lists
            // without a preset order.
            WriteLiteral("\r\n    </div>\r\n    <div ng-if=\"$ctrl.relations\"\r\n         ng-class=\"{\'panel-separator\' : $ctrl.masterRelations }\"\r\n         class=\"flex-item fill\">\r\n        <item-relation-list id=\"alternativeItemList\"\r\n                list-data=\"$ctrl.relationItems\"\r\n                layout-def=\"$ctrl.layoutDef\"\r\n                is-active=\"$ctrl.isActive\"\r\n                sort-by=\"null\"\r\n                selection-change=\"$ctrl.onRowSelectionChanged(item)\"\r\n                class=\"component flex-item-content\"></item-relation-list>\r\n    </div>\r\n    <div ng-if=\"$ctrl.masterRelations\"\r\n        class=\"container-title section-header no-border\"\r\n        data-for-container=\"alternativeMasterItemList\">\r\n        ");
#nullable restore
#line 20 "/Views/ItemRelation/AlternativeItems.cshtml"
   // Encoded heading for the masterRelations section.
   Write(Resources.ServerResources.AlternativeItemFor);

#line default
#line hidden
#nullable disable
            // The second list reuses the first list's layout and handler, so a row selected in
            // either list reports through the same callback.
            WriteLiteral("\r\n    </div>\r\n    <div ng-if=\"$ctrl.masterRelations\"\r\n         class=\"flex-item fill\">\r\n        <item-relation-list id=\"alternativeMasterItemList\"\r\n                list-data=\"$ctrl.masterRelationItems\"\r\n                layout-def=\"$ctrl.layoutDef\"\r\n                is-active=\"$ctrl.isActive\"\r\n                sort-by=\"null\"\r\n                selection-change=\"$ctrl.onRowSelectionChanged(item)\"\r\n                class=\"component flex-item-content\"></item-relation-list>\r\n    </div>\r\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These RazorInject properties are filled from dependency injection before rendering, and
        /// their private setters keep the page body from replacing them.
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
