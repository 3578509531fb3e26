/*
 * Renders the closing summary of an assembly run: a list of the created assembly and a sortable
 * list of picked consumables, each bound to controller data through list-data components. The
 * footer offers buttons to log out, return to the main menu or go back. ExecuteAsync writes fixed
 * markup and inserts HTML-encoded ServerResources strings for the headings, the sort button title
 * and the button labels. The consumables sort button goes through the list component's own
 * controller, exposed with ref-var, rather than through $ctrl.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line 1 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    #line hidden
    #line 2 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    #line 3 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

    #line default
    #line hidden
    /// <summary>
    /// These attributes let the Razor hosting layer match this class to the view path it serves and
    /// to the shared imports file.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"83c49e0bbf8be038c1f4a0ae67ea64cf6a45d9137d641a7400eb8cbf042b31f2", @"/Views/Assembly/Summary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assembly/Summary.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assembly_Summary : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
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
        /// Writes the page in one pass; each literal stops where the next encoded value or
        /// attribute is inserted, so the calls must keep this order.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // data-for-container on each title names the id of the list it heads, here
            // assemblyList, so the ids of the list containers below must keep matching.
            WriteLiteral("\r\n<section name=\"pickSummary\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n\r\n            <div class=\"section-header no-border\">\r\n                <span class=\"container-title\" data-for-container=\"assemblyList\">");
            Write(
#nullable restore
#line 9 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
                                                                         ServerResources.CreateAssemblySummary

#line default
#line hidden
#nullable disable
            );
            // The assembly list is sorted ascending by 'item' through a fixed object literal and
            // has no sort button, unlike the consumables list.
            WriteLiteral(@"</span>
            </div>
            
            <div id=""assemblyList""
                 class=""flex-item fill section-separator"">
                <list-data list-data=""$ctrl.assemblyList""
                    layout=""$ctrl.assemblyLayoutDef""
                    sort-by=""{ name: 'item', direction: 'asc' }""
                    show-scrolls=""true""
                    class=""component flex-item-content""></list-data>
            </div>

            <div class=""section-header no-border flex-panel autosize"">
                
                <div class=""container-title"" data-for-container=""consumableItemLocationList"">");
            // Heading for the consumables list, linked by data-for-container to
            // consumableItemLocationList.
            Write(
#nullable restore
#line 24 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
                                                                                      ServerResources.PickedConsumables

#line default
#line hidden
#nullable disable
            );
            // The sort button calls listDataCtrl.openSortSelector(). That name exists only because
            // the consumables list-data below declares ref-var="listDataCtrl", so renaming either
            // side breaks the button.
            WriteLiteral(@"</div>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""listDataCtrl.openSortSelector()""
                        disable-focus");
            // Opens the sort button's title attribute; one value follows.
            BeginWriteAttribute("title", " \r\n                        title=\"", 1400, "\"", 1457, 1);
#nullable restore
#line 30 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
// The non-literal flag false makes the SortBy text HTML-encoded inside the attribute.
WriteAttributeValue("", 1434, ServerResources.SortBy, 1434, 23, false);

#line default
#line hidden
#nullable disable
            // Closes the title attribute before the tag's closing bracket is written.
            EndWriteAttribute();
            // The consumables list also receives cell definitions, which the assembly list does
            // not. The logout button uses a plain onClick calling window.logout(), outside
            // AngularJS, so that function must exist on the window object.
            WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>
            </div>

            <div id=""consumableItemLocationList""
                 class=""flex-item fill section-separator"">
                <list-data 
                    ref-var=""listDataCtrl""
                    ref-var-read=""listData""
                    list-data=""$ctrl.consumableItemLocationList""
                    cells=""$ctrl.consumablesCellDefs""
                    layout=""$ctrl.consumablesLayoutDef""
                    show-scrolls=""true""
                    class=""component flex-item-content""></list-data>
            </div>

            <div class=""flex-item"">
                <div class=""footer-toolbar"">
                    <button class=""btn btn-default btn-touch btn-info""
                            onClick=""javascript: window.logout();"">
                        <span class=""fa-solid fa-right-from-bracket ssicon ssicon-signout""></span>
     ");
            // Writes only indentation before the logout label.
            WriteLiteral("                   ");
            // Encoded label of the logout button.
            Write(
#nullable restore
#line 56 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
                     ServerResources.Logout

#line default
#line hidden
#nullable disable
            );
            // The main-menu button leaves the summary through $ctrl.onClose().
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-click=""$ctrl.onClose()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-house ssicon ssicon-home""></span>
                        ");
            // Encoded label of the main-menu button.
            Write(
#nullable restore
#line 62 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\Summary.cshtml"
                     ServerResources.MainMenu

#line default
#line hidden
#nullable disable
            );
            // The back button appears only when $ctrl.returnText != null, which in AngularJS also
            // hides it when returnText is undefined. Its icon classes and label both come from the
            // controller, and the label is interpolated in the browser, so no server resource is
            // used for it.
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-click=""$ctrl.onBack()""
                            ng-if=""$ctrl.returnText != null""
                            class=""btn btn-default btn-touch btn-info"">
                        <span ng-class=""$ctrl.returnIcons""></span>
                        {{ $ctrl.returnText }}
                    </button>                    
                </div>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
