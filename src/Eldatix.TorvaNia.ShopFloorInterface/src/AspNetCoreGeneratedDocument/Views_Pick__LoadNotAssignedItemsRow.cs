/*
 * Renders a ui-grid row that holds one full-width button. The button asks the page controller,
 * reached through grid.appScope.$ctrl, to load the items not yet assigned. Its label is the
 * HTML-encoded ShowNotAssignedItems text.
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
    // Records SHA-256 digests of the _LoadNotAssignedItemsRow.cshtml markup and of
    // _ViewImports.cshtml, plus the Identifier used to look the page up.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"be8217e01ac0a219574600d4077045a161a5b754964f95c2e4bb7a7b518bc35d", @"/Views/Pick/_LoadNotAssignedItemsRow.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/_LoadNotAssignedItemsRow.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Pick__LoadNotAssignedItemsRow : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The busy overlay watches loadNotAssignedItemsPromise, so the button is covered while
            // that load runs. position-fill, stretch-vertically and width:100% make the button
            // take the whole row instead of sitting like a link inside it.
            WriteLiteral(@"
<div class=""position-fill"">
    <div class=""stretch-vertically""
         cg-busy=""grid.appScope.$ctrl.loadNotAssignedItemsPromise"">
        <button type=""button""
                style=""width:100%;""
                ng-click=""grid.appScope.$ctrl.onLoadNotAssignedItems()""
                class=""btn btn-link no-decore stretch-vertically font-bold"">
                ");
            // Write encodes the resource text before placing it inside the button.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowNotAssignedItems);
            WriteLiteral(@"
            </button>
    </div>
</div>

");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The page activator sets this before ExecuteAsync, like every RazorInject property below
        /// it.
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
