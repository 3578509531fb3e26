/*
 * Renders a two-line grid cell: the row entity's name in bold above its reference. Both values are
 * filled in by AngularJS interpolation from row.entity, which ui-grid supplies to cell templates.
 */
namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Razor;
    using global::System;
    using System.Threading.Tasks;
    using global::System.Linq;
    using global::System.Collections.Generic;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.RazorPages;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line default
    #line hidden
    #nullable disable
    // The checksums hash the view source and the shared imports, and the identifier binds this
    // class to its view path.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"33cfa278114cfc46deca6a4875ad46e35917e3e07561f19fe46a422f84633383", @"/Views/Restock/_PurchaseOrderCell.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/_PurchaseOrderCell.cshtml")]
    #nullable restore
    internal sealed class Views_Restock__PurchaseOrderCell : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// Assigned by MVC view activation after construction, and null until then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
        #pragma warning disable 1998
        /// <summary>
        /// Writes a single literal and returns a task that is already complete; no model and no
        /// resource text are involved.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
// Interpolation renders null or undefined name and reference values as empty text, so the bold
// element or the div can be blank.
WriteLiteral("<b>{{row.entity.name}}</b>\r\n<div>{{row.entity.reference}}</div>\r\n");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
