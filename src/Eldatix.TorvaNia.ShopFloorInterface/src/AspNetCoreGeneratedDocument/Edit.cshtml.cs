/*
 * Server-renders the HTML template for an AngularJS tray-location editor of a storage module's
 * trays. The template is bound client-side to `$ctrl` and filled with localized strings from
 * `ServerResources`. `ExecuteAsync` writes the markup top to bottom. Fixed markup goes out raw
 * through `WriteLiteral`. Each resource string goes through `Write` as element text, or through a
 * `BeginWriteAttribute`/`WriteAttributeValue`/`EndWriteAttribute` triple as a button `title`.
 * Server-side logic only picks resource strings. Every `ng-if`, `ng-switch`, `{{ }}` and
 * `ng-click` is left for AngularJS to evaluate in the browser.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using TorvaNia.ShopFloorInterface;
    
    /// <summary>
    /// These attributes pair each view path with a SHA-256 hash and register
    /// `/Views/VendingVerticalMachine/Edit.cshtml` as the identifier under which the view engine
    /// finds this page. The `CreateNewOnMetadataUpdate` marker lets hot reload replace the type
    /// instead of patching it in place.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"437db89e887166f6ddb083e70864059f877a56eff1451bd10e3060035c18c323", @"/Views/VendingVerticalMachine/Edit.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/Edit.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_Edit : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the page and shows the header. `cg-busy` receives the controller's resource
            // promise so the section can show a busy state while it loads. The sub-label shows
            // `{{$ctrl.moduleStore.storageModule.name}}` untouched here; AngularJS fills it in the
            // browser, not the server.
            WriteLiteral("\r\n<section name=\"trayEdit\"\r\n         cg-busy=\"[$ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir tray-container\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label text-truncate\">\r\n                    <span>");
            // `Write` HTML-encodes the resource string, so characters such as `<` or `&` in a
            // translation appear as text rather than markup.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ManageLocations);
            // `shelf-nav` appears only when `shelfCount > 1`: with 1 shelf it is removed from the
            // DOM, with 3 it is shown. The outer `ng-switch` splits the detail area on whether an
            // active location exists. Inside the `true` case there are three mutually exclusive
            // `ng-if` blocks. One applies when `newLocation` is set, one when only
            // `currentLocation` is set, and one when neither is set.
            WriteLiteral("</span>\r\n                    <span class=\"sub-label\">{{$ctrl.moduleStore.storageModule.name}}</span>\r\n                </div>\r\n            </div>\r\n\r\n            <shelf-nav class=\"component\" \r\n                    change=\"$ctrl.onShelfChange(shelfNumber, isGridLayout)\"\r\n                    ng-if=\"$ctrl.moduleStore.storageModule.shelfCount > 1\"></shelf-nav>\r\n\r\n            <div class=\"flex-item fill\">\r\n                <tray class=\"component flex-item-content\"\r\n                    locations=\"$ctrl.locations\"\r\n                    selected=\"$ctrl.currentLocation\"\r\n                    active=\"$ctrl.activeLocation\"\r\n                    zoom-origin=\"$ctrl.moduleStore.zoomOrigin\"\r\n                    zoom-level=\"$ctrl.moduleStore.zoomLevel\"\r\n                    zoom-change=\"$ctrl.onZoomChange(level, origin)\"\r\n                    click=\"$ctrl.onClick(location)\">\r\n                </tray>\r\n            </div>\r\n            <div class=\"tray-detail-container\"\r\n                 ng-switch=\"$ctrl.activeLocation != null\">\r\n\r\n                <div ng-switch-when=\"true\">\r\n\r\n                    <div class=\"flex-panel\"\r\n                         ng-if=\"$ctrl.newLocation\">\r\n                         <div class=\"flex-item fill w-0\">\r\n                            <div class=\"section-separator\">\r\n                                <button class=\"btn no-decore btn-default btn-icon\"\r\n                                        type=\"button\"\r\n                                        disable-focus\r\n                                        id=\"btnCreateSubLocation\"");
            // Starts a conditional `title` attribute. The final argument `1` says exactly one
            // value piece follows before `EndWriteAttribute`; the numbers before it are offsets
            // into the view source, not layout values.
            BeginWriteAttribute("title", "\r\n                                        title=\"", 2004, "\"", 2084, 1);
#nullable restore
#line 39 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
// `false` marks the value as non-literal, so it is HTML-encoded inside the quotes. Because it is
// the single value, a null resource string would make the whole `title` attribute be left out
// instead of rendered empty.
WriteAttributeValue("", 2053, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceSeparator, 2053, 31, false);

#line default
#line hidden
#nullable disable
            // Closes the attribute opened above. Calls must stay paired in this order, or the next
            // `WriteLiteral` would land inside the attribute's quotes.
            EndWriteAttribute();
            // The label's `for` points at the button id, so clicking the text triggers the same
            // `onCreateSubLocation` handler as the icon.
            WriteLiteral("\r\n                                        ng-click=\"$ctrl.onCreateSubLocation()\">\r\n                                    <span class=\"fa-solid fa-plus ssicon ssicon-add_item\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnCreateSubLocation\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceSeparator);
            // Starts a second button in the same `newLocation` block, leading back to the tray
            // view.
            WriteLiteral("</span>\r\n                            </div>\r\n\r\n                            <div class=\"section-separator\">\r\n                                <button class=\"btn no-decore btn-default btn-icon\"\r\n                                        type=\"button\"\r\n                                        disable-focus\r\n                                        id=\"btnBackToTray\"");
            BeginWriteAttribute("title", "\r\n                                        title=\"", 2794, "\"", 2870, 1);
#nullable restore
#line 50 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 2843, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray, 2843, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The visible label repeats the `BackToTray` string used for the tooltip just above.
            WriteLiteral("\r\n                                        ng-click=\"$ctrl.onBackToTray()\">\r\n                                    <span class=\"fa-solid fa-angle-left ssicon ssicon-scroll_left\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnBackToTray\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray);
            // While a new location is being drawn inside an active one, `rect-editor` snaps to
            // `trayField.width` and is bounded by `activeLocation`, the parent rectangle. Changes
            // flow back through `onLocationChange(value)`. The next block uses loose `== null`, so
            // it also applies when `newLocation` is undefined.
            WriteLiteral("</span>\r\n                            </div> \r\n                        </div> \r\n\r\n                        <rect-editor class=\"component inline flex-item\"\r\n                            step=\"$ctrl.trayField.width\"\r\n                            value=\"$ctrl.newLocation\"\r\n                            bounds=\"$ctrl.activeLocation\"\r\n                            change=\"$ctrl.onLocationChange(value)\"\r\n                            constraints=\"$ctrl.locationBounds\"></rect-editor>\r\n                        \r\n                        <div class=\"flex-item fill\"></div>\r\n                    </div>\r\n\r\n                    <div ng-if=\"$ctrl.currentLocation && $ctrl.newLocation == null\">\r\n                        <div class=\"section-separator\">\r\n                            <button class=\"btn no-decore btn-default btn-icon\"\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    id=\"btnRemoveLocation\"");
            // The remove button's tooltip uses the same attribute triple as the other buttons,
            // with `RemoveLocation` as its one value.
            BeginWriteAttribute("title", "\r\n                                    title=\"", 4183, "\"", 4259, 1);
#nullable restore
#line 79 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 4228, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveLocation, 4228, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The trash icon and label both act on `onRemoveLocation()` for the currently selected
            // location.
            WriteLiteral("\r\n                                    ng-click=\"$ctrl.onRemoveLocation()\">\r\n                                <span class=\"fa-solid fa-trash-can ssicon ssicon-trash\"></span>\r\n                            </button>\r\n                            <label class=\"pl-1 control-label\" for=\"btnRemoveLocation\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveLocation);
            // This `btnBackToTray` reuses the id from the previous block. Only one of the three
            // `ng-if` blocks is in the DOM at a time, so each `for="btnBackToTray"` label still
            // resolves to a single button.
            WriteLiteral("</span>\r\n                        </div> \r\n\r\n                        <div class=\"section-separator\">\r\n                            <button class=\"btn no-decore btn-default btn-icon\"\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    id=\"btnBackToTray\"");
            BeginWriteAttribute("title", "\r\n                                    title=\"", 4926, "\"", 4998, 1);
#nullable restore
#line 90 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 4971, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray, 4971, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                    ng-click=\"$ctrl.onBackToTray()\">\r\n                                <span class=\"fa-solid fa-angle-left ssicon ssicon-scroll_left\"></span>\r\n                            </button>\r\n                            <label class=\"pl-1 control-label\" for=\"btnBackToTray\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray);
            // Third case under an active location: nothing is selected and nothing is being drawn.
            // The user sees the `CreateCustomDesc` guidance text plus another back-to-tray button.
            WriteLiteral("</span>\r\n                        </div>  \r\n\r\n                    </div>\r\n\r\n                    <div ng-if=\"$ctrl.currentLocation == null && $ctrl.newLocation == null\">\r\n                        <div class=\"section-separator\">\r\n                            ");
            // Plain text output, HTML-encoded by `Write`, placed directly inside the separator
            // div.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CreateCustomDesc);
            WriteLiteral("\r\n                        </div>\r\n\r\n                        <div class=\"section-separator\">\r\n                            <button class=\"btn no-decore btn-default btn-icon\"\r\n                                    type=\"button\"\r\n                                    disable-focus\r\n                                    id=\"btnBackToTray\"");
            BeginWriteAttribute("title", "\r\n                                    title=\"", 5939, "\"", 6011, 1);
#nullable restore
#line 109 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 5984, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray, 5984, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                    ng-click=\"$ctrl.onBackToTray()\">\r\n                                <span class=\"fa-solid fa-angle-left ssicon ssicon-scroll_left\"></span>\r\n                            </button>\r\n                            <label class=\"pl-1 control-label\" for=\"btnBackToTray\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToTray);
            // Default case, with no active location. A nested `ng-switch` on `locations.length >
            // 0` chooses between editing existing locations and the empty-tray actions further
            // down. With 0 locations the `ng-switch-default` branch near the end is used. With at
            // least one, the same three-way split on `newLocation`/`currentLocation` as above
            // applies, starting here with the create button.
            WriteLiteral("</span>\r\n                        </div>                         \r\n                    </div>\r\n                </div>\r\n\r\n                <div ng-switch-default>\r\n                    <div ng-switch=\"$ctrl.locations.length > 0\">\r\n                        <div ng-switch-when=\"true\">\r\n\r\n                            <div class=\"flex-panel\"\r\n                                ng-if=\"$ctrl.newLocation\">\r\n                                <div class=\"flex-item fill w-0\">\r\n                                    <div class=\"section-separator\">\r\n                                        <button class=\"btn no-decore btn-default btn-icon\"\r\n                                                type=\"button\"\r\n                                                disable-focus\r\n                                                id=\"btnCreateLocation\"");
            BeginWriteAttribute("title", "\r\n                                                title=\"", 7154, "\"", 7242, 1);
#nullable restore
#line 131 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 7211, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CreateLocation, 7211, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                                ng-click=\"$ctrl.onCreateLocation()\">\r\n                                            <span class=\"fa-solid fa-plus ssicon ssicon-add_item\"></span>\r\n                                        </button>\r\n                                        <label class=\"pl-1 control-label\" for=\"btnCreateLocation\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CreateLocation);
            // Next to create, a clear-selection button lets the user drop the pending rectangle
            // via `onClearSelection()`.
            WriteLiteral("</span>\r\n                                    </div>  \r\n\r\n                                    <div class=\"section-separator\">\r\n                                        <button class=\"btn no-decore btn-default btn-icon\"\r\n                                                type=\"button\"\r\n                                                disable-focus\r\n                                                id=\"btnClearSelection\"");
            BeginWriteAttribute("title", "\r\n                                                title=\"", 8032, "\"", 8120, 1);
#nullable restore
#line 142 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 8089, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ClearSelection, 8089, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                                ng-click=\"$ctrl.onClearSelection()\">\r\n                                            <span class=\"fa-solid fa-angle-left ssicon ssicon-scroll_left\"></span>\r\n                                        </button>\r\n                                        <label class=\"pl-1 control-label\" for=\"btnClearSelection\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ClearSelection);
            // Here `rect-editor` is bounded by the whole tray (`storageModule.tray`) rather than
            // by an active location, so top-level locations can span the full tray. The following
            // block again requires a selected location and no pending one.
            WriteLiteral("</span>\r\n                                    </div>\r\n                                </div>\r\n\r\n                                <rect-editor class=\"component inline\"\r\n                                    step=\"$ctrl.trayField.width\"\r\n                                    value=\"$ctrl.newLocation\"\r\n                                    bounds=\"$ctrl.moduleStore.storageModule.tray\"\r\n                                    change=\"$ctrl.onLocationChange(value)\"\r\n                                    constraints=\"$ctrl.locationBounds\"></rect-editor>\r\n                                \r\n                                <div class=\"flex-item fill\"></div>                                \r\n                            </div>\r\n\r\n                            <div ng-if=\"$ctrl.currentLocation && $ctrl.newLocation == null\">\r\n                                <div class=\"section-separator\">\r\n                                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                                            type=\"button\"\r\n     ");
            // The activate button is disabled only when both `width` and `height` of the selected
            // location are exactly 100. A 100×50 location keeps it enabled, as does a 100×100 one
            // if either value arrives as a string, since the comparison is loose `==`.
            WriteLiteral(@"                                       ng-disabled=""$ctrl.currentLocation.width == 100 && $ctrl.currentLocation.height == 100""
                                            disable-focus
                                            id=""btnActivateLocation""");
            BeginWriteAttribute("title", "\r\n                                            title=\"", 9784, "\"", 9871, 1);
#nullable restore
#line 163 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
// The tooltip and label for this button both come from `ManagerSeparators`, while the click
// handler is `onActivateLocation()`.
WriteAttributeValue("", 9837, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ManagerSeparators, 9837, 34, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                            ng-click=\"$ctrl.onActivateLocation()\">\r\n                                        <span class=\"fa-solid fa-plus ssicon ssicon-add_item\"></span>\r\n                                    </button>\r\n                                    <label class=\"pl-1 control-label\" for=\"btnActivateLocation\">");
            // The text after this label is written the same way as the other labels, encoded by
            // `Write`.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ManagerSeparators);
            WriteLiteral("<span>\r\n                                </div>  \r\n\r\n                                <div class=\"section-separator\">\r\n                                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                                            type=\"button\"\r\n                                            disable-focus\r\n                                            id=\"btnRemoveLocation\"");
            // Remove button for a selected top-level location, same handler as in the
            // active-location branch.
            BeginWriteAttribute("title", "\r\n                                            title=\"", 10627, "\"", 10711, 1);
#nullable restore
#line 174 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 10680, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveLocation, 10680, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                            ng-click=\"$ctrl.onRemoveLocation()\">\r\n                                        <span class=\"fa-solid fa-trash-can ssicon ssicon-trash\"></span>\r\n                                    </button>\r\n                                    <label class=\"pl-1 control-label\" for=\"btnRemoveLocation\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveLocation);
            // Reached when locations exist but none is selected or being drawn. The block shows
            // the `SelectEmptyOrExistingDesc` hint, then optional VLM placement and a clear-all
            // action.
            WriteLiteral("</span>\r\n                                </div>                                     \r\n                            </div>\r\n\r\n                            <div ng-if=\"$ctrl.currentLocation == null && $ctrl.newLocation == null\">\r\n                                <div class=\"section-separator\">\r\n                                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectEmptyOrExistingDesc);
            // The VLM button uses two separate controller flags. `isVLMAllowed` decides whether
            // the whole section exists in the DOM. `isVLMEnabled` only greys the button out while
            // leaving it visible.
            WriteLiteral("\r\n                                </div>\r\n\r\n                                <div class=\"section-separator\"\r\n                                     ng-if=\"$ctrl.isVLMAllowed\">\r\n                                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                                            type=\"button\"\r\n                                            disable-focus\r\n                                            id=\"btnPlaceVLM\"");
            BeginWriteAttribute("title", "\r\n                                            title=\"", 11882, "\"", 11960, 1);
#nullable restore
#line 201 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 11935, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceVLM, 11935, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // `ng-disabled` is negated, so the button is clickable exactly when `isVLMEnabled` is
            // truthy.
            WriteLiteral("\r\n                                            ng-disabled=\"!$ctrl.isVLMEnabled\"\r\n                                            ng-click=\"$ctrl.onPlaceVLM()\">\r\n                                        <span class=\"fa-solid fa-inbox ssicon ssicon-inbox\"></span>\r\n                                    </button>\r\n                                    <label class=\"pl-1 control-label\" for=\"btnPlaceVLM\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceVLM);
            // Clear-all button that calls `onClear()`. Its `title` is written before
            // `disable-focus` and `type`, which has no effect on behavior because attribute order
            // in HTML does not matter.
            WriteLiteral("</span>\r\n                                </div>                    \r\n\r\n                                <div class=\"section-separator\">\r\n                                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                                            id=\"btnClear\"");
            BeginWriteAttribute("title", "\r\n                                            title=\"", 12660, "\"", 12744, 1);
#nullable restore
#line 215 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 12713, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ClearLocations, 12713, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                            disable-focus\r\n                                            type=\"button\"\r\n                                            ng-click=\"$ctrl.onClear()\">\r\n                                        <span class=\"fa-solid fa-trash-can ssicon ssicon-trash\"></span>\r\n                                    </button>\r\n                                    <label class=\"pl-1 control-label\" for=\"btnClear\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ClearLocations);
            // Empty-tray branch, used when `locations.length` is 0. It offers grid creation
            // through `onCreateGrid()` as the starting point, plus VLM placement.
            WriteLiteral("</span>\r\n                                </div>                            \r\n                            </div>\r\n\r\n                        </div>\r\n\r\n                        <div ng-switch-default>\r\n                            <div class=\"section-separator\">\r\n                                <button class=\"btn no-decore btn-default btn-icon\"\r\n                                        id=\"btnCreateGrid\"");
            BeginWriteAttribute("title", "\r\n                                        title=\"", 13607, "\"", 13683, 1);
#nullable restore
#line 235 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 13656, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CreateGrid, 13656, 27, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                        type=\"button\"\r\n                                        disable-focus\r\n                                        ng-click=\"$ctrl.onCreateGrid()\">\r\n                                    <span class=\"fa-solid fa-table-cells-large ssicon ssicon-th\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnCreateGrid\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CreateGrid);
            // Same VLM section and flags as in the populated branch. `ng-switch` keeps only one
            // branch rendered, so the duplicate `btnPlaceVLM` id is never present twice.
            WriteLiteral("</label>\r\n                            </div>\r\n\r\n                            <div class=\"section-separator\"\r\n                                 ng-if=\"$ctrl.isVLMAllowed\">\r\n                                <button class=\"btn no-decore btn-default btn-icon\"\r\n                                        type=\"button\"\r\n                                        disable-focus\r\n                                        id=\"btnPlaceVLM\"");
            BeginWriteAttribute("title", "\r\n                                        title=\"", 14552, "\"", 14626, 1);
#nullable restore
#line 250 "TorvaNia.ShopFloorInterface.Module/Views/VendingVerticalMachine/Edit.cshtml"
WriteAttributeValue("", 14601, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceVLM, 14601, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                        ng-disabled=\"!$ctrl.isVLMEnabled\"\r\n                                        ng-click=\"$ctrl.onPlaceVLM()\">\r\n                                    <span class=\"fa-solid fa-inbox ssicon ssicon-inbox\"></span>\r\n                                </button>\r\n                                <label class=\"pl-1 control-label\" for=\"btnPlaceVLM\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceVLM);
            // After the actions, a plain div receives the position-selection hint.
            WriteLiteral("</span>\r\n                            </div>                    \r\n\r\n                            <div>\r\n                                ");
            // Encoded resource text that tells the user to pick a position on the empty tray.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectPositionDesc);
            // The footer sits outside the detail `ng-switch`, so Cancel, layout and Save are
            // available in every state. Cancel uses the `data-ng-click` spelling, which AngularJS
            // treats the same as `ng-click`.
            WriteLiteral("\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // The layout button appears only when the controller's `hasShelves` is truthy and
            // calls `onSelectLayout()`. This condition is separate from the `shelfCount > 1` check
            // that controls `shelf-nav`.
            WriteLiteral("\r\n                </button>\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-if=\"$ctrl.hasShelves\"\r\n                        ng-click=\"$ctrl.onSelectLayout()\">\r\n                    <span class=\"fa-solid fa-sliders ssicon ssicon-sliders\"></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SetTrayLayout);
            // Save calls `$ctrl.save()`. Persisting the edited locations happens client-side, not
            // in this page.
            WriteLiteral("\r\n                </button>\r\n\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.save()\">\r\n                    <span class=\"fa-solid fa-floppy-disk ssicon ssicon-save\"></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Save);
            // Closes the footer, the panels and the `section` opened at the start, ending the
            // output.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These `RazorInject` properties are filled by the view activator after construction and
        /// before `ExecuteAsync` runs. The `default!` initializer only satisfies nullable analysis
        /// and does not supply a value. None of them is read by the page body.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// URL helper made available to the page; the markup above builds no server URLs with it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        /// <summary>
        /// View component helper slot, unused since the page invokes no view components.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        /// <summary>
        /// JSON helper slot; no values are serialized into the markup here.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// HTML helper typed to `dynamic` to match the page's `RazorPage&lt;dynamic&gt;` model,
        /// which this page never reads.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
