/*
 * Renders the assembly-items pane: a heading, an info line counting restricted items, an
 * item-relation-list of $ctrl.relationItems, validation messages and a create-assembly button.
 * Only the labels come from Resources.ServerResources; every condition is a $ctrl expression
 * evaluated on the client. The validation block stays hidden until $ctrl.isSubmitted is true, and
 * the button calls $ctrl.onCreateAssembly().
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
#line 1 "/Views/ItemRelation/AssemblyItems.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The checksums and Identifier tie this view to /Views/ItemRelation/AssemblyItems.cshtml and
    /// the shared imports; RazorPage&lt;dynamic&gt; gives it no typed model.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"88a3f415f8f8f2f3214563fb912621274743f0b233e24a35309a5767e2bca620", @"/Views/ItemRelation/AssemblyItems.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/AssemblyItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ItemRelation_AssemblyItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited. Six literal writes alternate with five encoded labels in document
        /// order, so moving one call shifts the markup around it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // data-for-container on the heading names assemblyItemList, the id given to the list
            // below, so the two must change together.
            WriteLiteral("\r\n<div class=\"flex-panel coldir\"\r\n     cg-busy=\"[$ctrl.loadPromise]\">\r\n    <div class=\"section-header no-border\">\r\n        <span class=\"container-title\" data-for-container=\"assemblyItemList\">");
#nullable restore
#line 5 "/Views/ItemRelation/AssemblyItems.cshtml"
                                                                        // Encoded heading label.
                                                                        Write(Resources.ServerResources.AssemblyItems);

#line default
#line hidden
#nullable disable
            // The info line appears only for a positive restrictedItemCount. The count uses
            // AngularJS interpolation, so for 3 hidden items the browser shows 3 followed by the
            // localized message, and for 0 the line is removed.
            WriteLiteral(@"</span>
        <div ng-if=""$ctrl.restrictedItemCount > 0""
                class=""flat-line description"">
            <span class=""fa-solid fa-circle-info ssicon ssicon-messagebox-info""></span>
            <span class=""small-text"">{{$ctrl.restrictedItemCount}}</span>
            <span class=""small-text"">");
#nullable restore
#line 9 "/Views/ItemRelation/AssemblyItems.cshtml"
                                // Encoded message shown after the count.
                                Write(Resources.ServerResources.ItemsNotShownDueToRestriction);

#line default
#line hidden
#nullable disable
            // The list has no sort-by attribute. The validation summary needs isSubmitted true and
            // isValid false, and inside it each assemblyCreateErrors flag shows its own line, so
            // both messages can appear together.
            WriteLiteral("</span>\r\n        </div>        \r\n    </div>\r\n    <div class=\"flex-item fill\">\r\n        <item-relation-list \r\n                id=\"assemblyItemList\"\r\n                list-data=\"$ctrl.relationItems\"\r\n                layout-def=\"$ctrl.layoutDef\"\r\n                is-active=\"$ctrl.isActive\"\r\n                selection-change=\"$ctrl.onRowSelectionChanged(item)\"\r\n                class=\"component flex-item-content\"></item-relation-list>\r\n    </div>\r\n\r\n    <div ng-if=\"$ctrl.isSubmitted && !$ctrl.isValid\"\r\n        class=\"flex-item validation-summary\">\r\n        <div ng-if=\"$ctrl.assemblyCreateErrors.qtyNotAvailable\">");
#nullable restore
#line 24 "/Views/ItemRelation/AssemblyItems.cshtml"
                                                          // Text shown when the qtyNotAvailable flag is set.
                                                          Write(Resources.ServerResources.InsufficientAssemblyItemQty);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n        <div ng-if=\"$ctrl.assemblyCreateErrors.inaccessibleItem\">");
#nullable restore
#line 25 "/Views/ItemRelation/AssemblyItems.cshtml"
                                                                      // Text shown when the inaccessibleItem flag is set.
                                                                      Write(Resources.ServerResources.InaccessibleItem);

#line default
#line hidden
#nullable disable
            // The button block is removed when hideCreateAssembly is truthy; otherwise a primary,
            // touch-sized button calls onCreateAssembly().
            WriteLiteral("</div>\r\n    </div>\r\n    <div class=\"flex-item\"\r\n        ng-if=\"!$ctrl.hideCreateAssembly\">\r\n        <div class=\"clearfix\">\r\n            <div class=\"pull-right\">\r\n                <button type=\"button\"\r\n                        ng-click=\"$ctrl.onCreateAssembly()\"\r\n                        class=\"btn btn-default btn-touch btn-primary\">\r\n                    <div>\r\n                        <span>");
#nullable restore
#line 34 "/Views/ItemRelation/AssemblyItems.cshtml"
                         // Encoded button label.
                         Write(Resources.ServerResources.CreateAssembly);

#line default
#line hidden
#nullable disable
            // Closes the button, its block and the outer panel.
            WriteLiteral("</span>\r\n                    </div>\r\n                </button>                \r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These RazorInject properties are filled from dependency injection before rendering, and
        /// their setters are private to the page.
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
