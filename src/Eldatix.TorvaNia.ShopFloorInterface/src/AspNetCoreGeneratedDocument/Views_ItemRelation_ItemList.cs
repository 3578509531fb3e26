/*
 * Renders a single list-data element with no localized text, so no resource alias is imported and
 * ExecuteAsync makes one WriteLiteral call. All of its inputs come from the client controller:
 * data, layoutDef, cellDefs, sortCells and rowHeight as values, and onRowSelectionChanged,
 * getRowClass and isEntitySelectable as per-row callbacks.
 */
namespace AspNetCoreGeneratedDocument
{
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
    /// <summary>
    /// Only the shared _ViewImports checksum and this view's own path are recorded, since the view
    /// has no using directive of its own.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9f170a50cb749e189aa097dc6943e4497bf5974935f0c151dbcb861c8133dc0e", @"/Views/ItemRelation/ItemList.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/ItemList.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ItemRelation_ItemList : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited; the whole element is written in one call.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // hide-selection, no-unselect and show-scrolls are fixed to the string true. row-click
            // and row-selectable pass the row's entity local, while row-class passes the row
            // itself, so the controller functions receive different arguments.
            WriteLiteral(@"<list-data list-data=""$ctrl.data""
        layout=""$ctrl.layoutDef""
        cells=""$ctrl.cellDefs""
        sort-by=""$ctrl.sortCells""
        hide-selection=""true""
        show-scrolls=""true""
        no-unselect=""true""
        row-height=""$ctrl.rowHeight""
        row-click=""$ctrl.onRowSelectionChanged(entity)""
        is-active=""$ctrl.isActive""
        row-class=""$ctrl.getRowClass(row)""
        row-selectable=""$ctrl.isEntitySelectable(entity)""
        class=""component fill""></list-data>

");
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
