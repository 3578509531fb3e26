/*
 * Writes a grid cell template for a lot number column. The template shows a warning icon with a
 * dash when a row has a positive quantity but no lot number, and otherwise displays the cell
 * value. Everything is one literal evaluated on the client against row.entity. No server data or
 * resources are inserted.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,48) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,40) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,55) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using static Eldatix.TorvaNia.Core.Runtime.AppConfig;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,54) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Utility;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,49) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,51) "/Views/QuantityAdjustment/_LotNumberCell.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Web.UI.ModelExpressionAccessor;

#line default
#line hidden
#nullable disable
    // Pairs a SHA-256 hash with this partial's path and with the shared imports, and names its
    // identifier.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"f5c003d53cc7e1e3e93be1a11b3cc7745faa6a96c6686a2308d7f6a5332871fd", @"/Views/QuantityAdjustment/_LotNumberCell.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/_LotNumberCell.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment__LotNumberCell : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// A single WriteLiteral call makes up the whole output, and it finishes synchronously.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The ng-switch test is true only when quantity > 0 and lotNumber is null (or
            // undefined, by loose equality) or has length 0. For example, quantity 3 with
            // lotNumber "" shows the warning, while quantity 0 with an empty lot, or quantity 3
            // with "A1", falls to the default branch. MODEL_FIELD and CUSTOM_FILTERS are written
            // unchanged inside the interpolation and are left for the template's consumer to
            // substitute.
            WriteLiteral("<div ng-switch=\"row.entity.quantity > 0 && (row.entity.lotNumber == null || row.entity.lotNumber.length <= 0)\">\r\n    <div ng-switch-when=\"true\">\r\n        <span class=\"fa-solid fa-circle-exclamation ssicon ssicon-report_problem\"></span>\r\n        <span class=\"ml-2\"> - </span>\r\n    </div>    \r\n    <div ng-switch-default>{{ MODEL_FIELD CUSTOM_FILTERS }}</div>\r\n</div>    ");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Injected helpers are set by the runtime from dependency injection before ExecuteAsync
        /// and cannot be reassigned from page code.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
