/*
 * Renders a single edit button sized to fill one ui-grid cell, not a full page. Clicking it calls
 * editAssignment on the $ctrl of the scope that hosts the grid, reached through grid.appScope. It
 * passes row.entity, the data object of the row the cell belongs to. The button's title is the
 * EditAssignment text, HTML-encoded on the server.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.TagHelpers;
#nullable restore
#line 1 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Commands;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Hubs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "C:\src\TorvaNia\shopfloor-module\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Routing;

#line default
#line hidden
#nullable disable
    #line hidden
    /// <summary>
    /// Class generated to capture compile-time metadata
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"84f7dd778529e9b3579abe66b675f70ae69cef5efda7928be6009958bda7f94b", @"/Views/Assignments/_EditAssignmentCell.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/_EditAssignmentCell.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Views_Assignments__EditAssignmentCell : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the button in document order with no await, hence the CS1998 suppression. The
        /// returned task is already finished, or faulted if a write throws.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // There is no wrapper element: the button itself is the whole cell content.
            WriteLiteral("\r\n<button type=\"button\"");
            // Single-value title attribute. The prefix at 90 is 17 characters long: a line break,
            // eight spaces, the attribute name, the equals sign and the quote. So the value starts
            // at 107, and adding its length 31 gives 138, the offset of the closing quote.
            BeginWriteAttribute("title", "\r\n        title=\"", 90, "\"", 138, 1);
#nullable restore
#line (16, 25) - (16, 67) "C:\src\TorvaNia\shopfloor-module\Views\Assignments\_EditAssignmentCell.cshtml"
            // isLiteral is false, so the resource text is HTML-encoded inside the attribute.
            WriteAttributeValue("", 107, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.EditAssignment, 107, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Angular normalizes data-ng-click to ng-click. grid.appScope and row.entity are names
            // ui-grid provides inside a cell template, so this markup only binds when rendered
            // within a grid row. The stretch classes make the button cover the whole cell.
            WriteLiteral(@"
        data-ng-click=""grid.appScope.$ctrl.editAssignment(row.entity)""
        class=""btn btn-flat text-center stretch-vertically stretch-horizontally"">
    <span class=""fa-solid fa-pencil ssicon ssicon-edit_change""></span>
</button>
");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the view activator before ExecuteAsync runs, as are the other RazorInject
        /// properties below; the private setters keep other code from replacing them.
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
