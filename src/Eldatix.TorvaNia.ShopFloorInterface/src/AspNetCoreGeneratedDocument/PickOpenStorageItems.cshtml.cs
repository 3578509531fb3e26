/*
 * Renders the screen where an operator picks open storage items. It has a header with a localized
 * title, a sort button and a text filter, then a ui-grid bound to $ctrl.gridOptions and a scroll
 * helper tied to that grid by element id. A footer holds cancel and finish buttons. ExecuteAsync
 * interleaves fixed markup with ServerResources strings, so those strings are the only parts that
 * can differ between renders. Every button and binding hands control to the client controller, and
 * the server does no picking itself.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line 1 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    #line hidden
    #line 2 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    #line 3 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

    #line default
    #line hidden
    /// <summary>
    /// These attributes let the Razor hosting layer match this class to the view path it serves and
    /// to the shared imports file.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"910bce77d832584b7823d5a9e72d6614915e1c1fa646b8e0f24dfcda244a7ff8", @"/Views/Assembly/PickOpenStorageItems.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assembly/PickOpenStorageItems.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assembly_PickOpenStorageItems : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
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
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom in one pass. The literal chunks and Write calls must stay
        /// in this order because each literal stops in the middle of an element, exactly where the
        /// next value belongs.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"pickAssemblyOpenStorageList\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
            // Write HTML-encodes the resource string, so a translated title containing characters
            // such as < or & shows as text inside the span.
            Write(
#nullable restore
#line 9 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
                 ServerResources.ItemsToPick

#line default
#line hidden
#nullable disable
            );
            WriteLiteral("</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // Opens the title attribute on the sort button. The last argument, 1, declares that
            // exactly one WriteAttributeValue call follows before EndWriteAttribute closes the
            // attribute.
            BeginWriteAttribute("title", "\r\n                    title=\"", 576, "\"", 628, 1);
#nullable restore
#line 18 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
// The final false marks the value as non-literal, so the SortBy text is HTML-encoded as attribute
// content.
WriteAttributeValue("", 605, ServerResources.SortBy, 605, 23, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote of the title attribute; without it the rest of the button
            // tag would fall inside the attribute value.
            EndWriteAttribute();
            // The grid's id, imageList, must match the quoted grid-element value on
            // shell-grid-scroll below, because that component is pointed at the grid by this id.
            // grid-resize passes resize events to $ctrl.onGridResized.
            WriteLiteral(@"
                    disable-focus>
                <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
            </button>

            <text-filter filter=""$ctrl.filter"" 
                         class=""text-filter""
                         on-filter-changed=""$ctrl.onFilter(filter)""></text-filter>            
        </div>

        <div class=""flex-item fill section-separator"">
            <div class=""flex-item-content"">
                <div id=""imageList""
                        ui-grid=""$ctrl.gridOptions""
                        ui-grid-selection
                        style=""height: 100%""
                        grid-resize-watch=""true""
                        grid-resize=""$ctrl.onGridResized($event)"">
                </div>
            </div>
        </div>

        <div class=""flex-item end section-separator"">
                <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div class=""flex-item"">
   ");
            // The cancel button calls $ctrl.cancel(). The finish button below uses data-ng-click,
            // which AngularJS treats the same as ng-click.
            WriteLiteral(@"         <div class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-click=""$ctrl.cancel()""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
            // This encoded label sits after the icon span inside the cancel button.
            Write(
#nullable restore
#line 49 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
                     ServerResources.Cancel

#line default
#line hidden
#nullable disable
            );
            // The empty fill item between the buttons takes the free space, pushing the finish
            // button to the far end of the toolbar.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button type=""button""
                        data-ng-click=""$ctrl.pickItems()""
                        class=""btn btn-default btn-touch btn-primary"">
                    <span class=""fa-solid fa-check ssicon ssicon-pick""></span>
                    ");
            // Button label for the action that calls $ctrl.pickItems().
            Write(
#nullable restore
#line 59 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\PickOpenStorageItems.cshtml"
                     ServerResources.PickingFinished

#line default
#line hidden
#nullable disable
            );
            // Closes the footer, panel and section opened earlier; these closing tags must stay
            // balanced with the opening literals.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
