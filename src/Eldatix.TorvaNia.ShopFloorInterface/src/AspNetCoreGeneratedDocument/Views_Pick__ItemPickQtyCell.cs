/*
 * Renders the pick-quantity cell of a ui-grid row as a single Angular interpolation over
 * row.entity. The server writes it unchanged, and the browser decides which quantity text to show.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"c70dc75d05cfbb1e3246cfdf888deb3f120f9de3f2c27ff8c2653c4bfb75de9f", @"/Views/Pick/_ItemPickQtyCell.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/_ItemPickQtyCell.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Pick__ItemPickQtyCell : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The expression chooses one of three displays. If originalQuantity is 0 or less and
            // alternativeQuantity is above 0, only the alternative shows: 0 and 4 give "4".
            // Otherwise, when originalQuantity differs from totalQuantity, both appear separated
            // by a slash, because adding '/' turns the sum into string concatenation: 3 and 5 give
            // "3/5". When they are equal, the single value shows: 5 and 5 give "5". An original of
            // -1 with no alternative falls through to the comparison and gives, for instance,
            // "-1/5".
            WriteLiteral(@"<span class=""ui-grid-cell-value"">
    {{ row.entity.originalQuantity <= 0 && row.entity.alternativeQuantity > 0 ? row.entity.alternativeQuantity : (row.entity.originalQuantity != row.entity.totalQuantity ? row.entity.originalQuantity + '/' + row.entity.totalQuantity : row.entity.originalQuantity) }}
</span>        
");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Razor's page activator assigns this and the following RazorInject properties before
        /// rendering; default! only quiets the nullable warning until then.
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
    }
}
#pragma warning restore 1591
