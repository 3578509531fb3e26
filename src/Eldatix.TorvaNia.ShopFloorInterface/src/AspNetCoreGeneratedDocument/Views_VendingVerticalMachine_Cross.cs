/*
 * Emits a cross-shaped panel of buttons that move or resize a location. Resize-up and move-up sit
 * above a middle row, which has resize and move buttons on each side of a width x height readout;
 * move-down and resize-down sit below. Each button calls one of four controller handlers with a
 * signed step: -1 toward the top or left, 1 toward the bottom or right. Each is disabled through
 * its own flag in $ctrl.isMoveEnabled or $ctrl.isResizeEnabled. The server adds only the resource
 * strings used as button titles; AngularJS evaluates the readout and all bindings in the browser.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using System.Dynamic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Primitives;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
#nullable restore
#line (2,1)-(2,22) "/Views/_ViewImports.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,1)-(3,36) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,1)-(4,21) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The checksums let the Razor runtime notice edits to the view and imports files. The
    /// Identifier is the view path this type is registered under.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"1a716cdfe765b104b46677d0bd95d0c526bcaabf9acfcb67551ac438e9d54306", @"/Views/VendingVerticalMachine/Cross.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/Cross.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_Cross : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Renders synchronously. Eight title attributes are written, each with the same Begin,
        /// Value and End calls placed between literal chunks. The order of the calls is the order
        /// of the markup, so moving one call moves its text.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The chunk ends inside the resize-up button tag, just before its title attribute.
            WriteLiteral(@"
<div class=""text-center"">
    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnResizeUp""
        ng-disabled=""!$ctrl.isResizeEnabled.up""
        type=""button""
        disable-focus");
            // The prefix is 17 characters: a newline, eight spaces and title=". So the value
            // starts at 272 + 17 = 289, and 289 + 25 = 314 is where the closing quote sits.
            BeginWriteAttribute("title", "\r\n        title=\"", 272, "\"", 314, 1);
#nullable restore
#line (8,19)-(8,57) "/Views/VendingVerticalMachine/Cross.cshtml"
// Encoded as an attribute value because isLiteral is false.
WriteAttributeValue("", 289, Resources.ServerResources.ResizeUp, 289, 25, false);

#line default
#line hidden
#nullable disable
            // Closes the quote so the chunk that follows continues the same button tag.
            EndWriteAttribute();
            // Resize-up passes -1 to onResizeVertical and carries the minus icon. The move-up
            // button then opens, disabled unless isMoveEnabled.up is truthy.
            WriteLiteral(@"
        ng-click=""$ctrl.onResizeVertical(-1)"">
        <span class=""fa-solid fa-minus ssicon ssicon-minus""></span>
    </button>    
</div>

<div class=""text-center"">
    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnMoveUp""
        ng-disabled=""!$ctrl.isMoveEnabled.up""
        type=""button""");
            // Same 17-character prefix: 639 + 17 = 656 for the value, and 656 + 23 = 679 for the
            // closing quote.
            BeginWriteAttribute("title", "\r\n        title=\"", 639, "\"", 679, 1);
#nullable restore
#line (17,19)-(17,55) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 656, Resources.ServerResources.MoveUp, 656, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Move-up passes -1 to onMoveVertical. The middle row then starts with resize-left,
            // disabled unless isResizeEnabled.left is truthy.
            WriteLiteral(@"
        disable-focus
        ng-click=""$ctrl.onMoveVertical(-1)"">
        <span class=""fa-solid fa-angle-up ssicon ssicon-arrow_up""></span>
    </button>    
</div>

<div>
    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnResizeLeft""
        ng-disabled=""!$ctrl.isResizeEnabled.left""
        type=""button""");
            // Value offset 1019 + 17 = 1036, and 1036 + 27 = 1063 for the suffix.
            BeginWriteAttribute("title", "\r\n        title=\"", 1019, "\"", 1063, 1);
#nullable restore
#line (28,19)-(28,59) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 1036, Resources.ServerResources.ResizeLeft, 1036, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Resize-left passes -1 to onResizeHorizontal with a minus icon. No whitespace
            // separates this button from move-left, so no text node is rendered between them.
            WriteLiteral(@"
        disable-focus
        ng-click=""$ctrl.onResizeHorizontal(-1)"">
        <span class=""fa-solid fa-minus ssicon ssicon-minus""></span>
    </button><button class=""btn no-decore btn-default btn-icon"" 
        id=""btnMoveLeft""");
            // Value offset 1315, length 25, closing quote at 1340.
            BeginWriteAttribute("title", "\r\n        title=\"", 1298, "\"", 1340, 1);
#nullable restore
#line (38,19)-(38,55) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 1315, Resources.ServerResources.MoveLeft, 1315, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Move-left passes -1 to onMoveHorizontal. The readout shows $ctrl.value.width and
            // $ctrl.value.height joined by an x; for example, width 3 and height 2 read as 3 x 2
            // after AngularJS interpolates them.
            WriteLiteral(@"
        ng-disabled=""!$ctrl.isMoveEnabled.left""
        type=""button""
        disable-focus
        ng-click=""$ctrl.onMoveHorizontal(-1)"">
        <span class=""fa-solid fa-angle-left ssicon ssicon-arrow_left""></span>
    </button>

    <div class=""d-inline-block text-center align-middle text-truncate location-dimension-container"">
        <span>{{$ctrl.value.width}}</span>
        <span>x</span>
        <span>{{$ctrl.value.height}}</span>
    </div>        

    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnMoveRight""
        ng-disabled=""!$ctrl.isMoveEnabled.right""");
            // Value offset 1951 + 17 = 1968, and 1968 + 26 = 1994.
            BeginWriteAttribute("title", "\r\n        title=\"", 1951, "\"", 1994, 1);
#nullable restore
#line (54,19)-(54,56) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 1968, Resources.ServerResources.MoveRight, 1968, 26, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Move-right passes 1 to onMoveHorizontal. Resize-right, again with no gap before it,
            // passes 1 to onResizeHorizontal with a plus icon, mirroring the -1 and minus icon on
            // the left.
            WriteLiteral(@"
        type=""button""
        disable-focus
        ng-click=""$ctrl.onMoveHorizontal(1)"">
        <span class=""fa-solid fa-angle-right ssicon ssicon-arrow_right""></span>
    </button><button class=""btn no-decore btn-default btn-icon"" 
        id=""btnResizeRight""
        ng-disabled=""!$ctrl.isResizeEnabled.right""");
            // Value offset 2333, length 28, closing quote at 2361.
            BeginWriteAttribute("title", "\r\n        title=\"", 2316, "\"", 2361, 1);
#nullable restore
#line (64,19)-(64,61) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 2333, Resources.ServerResources.ResizeRight, 2333, 28, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Closes the middle row. The bottom rows start with move-down, gated by
            // isMoveEnabled.down.
            WriteLiteral(@"
        type=""button""
        disable-focus
        ng-click=""$ctrl.onResizeHorizontal(1)"">
        <span class=""fa-solid fa-plus ssicon ssicon-add_item""></span>
    </button>  
</div>


<div class=""text-center"">
    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnMoveDown""
        ng-disabled=""!$ctrl.isMoveEnabled.down""");
            // Value offset 2733, length 25, closing quote at 2758.
            BeginWriteAttribute("title", "\r\n        title=\"", 2716, "\"", 2758, 1);
#nullable restore
#line (78,19)-(78,55) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 2733, Resources.ServerResources.MoveDown, 2733, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Move-down passes 1 to onMoveVertical. Resize-down is gated by isResizeEnabled.down.
            WriteLiteral(@"
        type=""button""
        disable-focus
        ng-click=""$ctrl.onMoveVertical(1)"">
        <span class=""fa-solid fa-angle-down ssicon ssicon-arrow_down""></span>
    </button>    
</div>

<div class=""text-center"">
    <button class=""btn no-decore btn-default btn-icon"" 
        id=""btnResizeDown""
        ng-disabled=""!$ctrl.isResizeEnabled.down""");
            // Value offset 3138, length 27, closing quote at 3165.
            BeginWriteAttribute("title", "\r\n        title=\"", 3121, "\"", 3165, 1);
#nullable restore
#line (88,19)-(88,59) "/Views/VendingVerticalMachine/Cross.cshtml"
WriteAttributeValue("", 3138, Resources.ServerResources.ResizeDown, 3138, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Resize-down passes 1 to onResizeVertical with a plus icon, the counterpart of
            // resize-up's -1 and minus icon. The trailing newline is part of the output.
            WriteLiteral(@"
        type=""button""
        disable-focus
        ng-click=""$ctrl.onResizeVertical(1)"">
        <span class=""fa-solid fa-plus ssicon ssicon-add_item""></span>
    </button>    
</div>

");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor activator sets these before rendering; none is used by this page.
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
