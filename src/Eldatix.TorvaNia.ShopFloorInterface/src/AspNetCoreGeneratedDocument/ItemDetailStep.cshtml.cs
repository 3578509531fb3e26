#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Views/_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "/Views/PickList/ItemDetailStep.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#line hidden
    /// <summary>
    /// Pairs each Razor source path (this view and the shared imports file) with a SHA-256 checksum
    /// of its content. The Identifier metadata names the view path the page answers to.
    /// CreateNewOnMetadataUpdate tells the runtime to build a new instance of the type, rather than
    /// editing it in place, when code is updated while the app runs.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"b985a530baa563b9367babb88ff8629bdc1a8edff3b880b1c8e5cc777f30d844", @"/Views/PickList/ItemDetailStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/PickList/ItemDetailStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_PickList_ItemDetailStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Static, so one instance is shared by every render. The value is an HtmlString, so it is
        /// written as is and not encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Adds the stretch-vertically class to the form element, which the form tag helper
        /// receives along with the name.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("stretch-vertically"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Holds the form's context from Begin to End; during that span the tag helpers and
        /// attributes below attach to it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page strictly in call order, so the order of the WriteLiteral and Write calls
        /// is the order of the markup in the response.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // promise-handler and cg-busy both watch $ctrl.loadPromise, so the whole step shows as
            // busy while it is pending and reports its error if it fails.
            WriteLiteral("\r\n<div class=\"form-horizontal stretch-vertically\"\r\n     promise-handler=\"{error: $ctrl.loadPromise}\"\r\n     cg-busy=\"$ctrl.loadPromise\">\r\n\r\n    ");
            // Begin takes the tag name, the tag mode (start and end tag), an id string for this
            // element and the child-content delegate. The delegate does not run here; it runs
            // later, when the form's content is requested. Every Begin must be matched by the End
            // below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "b985a530baa563b9367babb88ff8629bdc1a8edff3b880b1c8e5cc777f30d8444718", async() => {
                // The child content of the form. Its output goes to the tag helper writing scope,
                // not straight to the response, so the tag helpers can use or replace it.
                WriteLiteral(@"     
        <div class=""flex-panel coldir module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label"">
                    <span>");
#nullable restore
#line 12 "/Views/PickList/ItemDetailStep.cshtml"
                     // Write HTML-encodes the resource string, unlike WriteLiteral, which writes
                     // markup unchanged.
                     Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectQuantity);

#line default
#line hidden
#nullable disable
                // The quantity label appears only when $ctrl.isChangeOfQuantityAllowed is truthy.
                // The spinner further down depends on a different flag,
                // wizardContext.pickList.allowChangeQuantity, so the two can show or hide
                // independently.
                WriteLiteral("</span>\r\n                </div>\r\n            </div>\r\n\r\n            <div class=\"flex-item fill\">\r\n                <div class=\"flex-item-content row\">\r\n                    <div class=\"col-sm-4 col-sm-push-8 row-sm-10\">\r\n                        <div class=\"flex-panel coldir\">\r\n                            <div class=\"flex-item fill overflow-hidden\">\r\n                                <div class=\"h-100 overflow-x-hidden overflow-y-auto\">\r\n                                    <div class=\"form-group\">\r\n                                        <div class=\"col-xs-12\"\r\n                                            ng-if=\"$ctrl.isChangeOfQuantityAllowed\">\r\n                                            <label class=\"control-label control-label-big font-bold\" \r\n                                                    for=\"quantity\">\r\n                                                    ");
#nullable restore
#line 26 "/Views/PickList/ItemDetailStep.cshtml"
                                               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.SelectQuantityToPick);

#line default
#line hidden
#nullable disable
                // The remaining quantity comes from $ctrl.selectedItem and is labelled with the
                // pick list request text.
                WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                        <div class=\"col-xs-12\">\r\n                                            <span id=\"remainingQuantity\">{{ $ctrl.selectedItem.remainingQuantity }}</span> \r\n                                            <span class=\"text-label\" data-for=\"remainingQuantity\">");
#nullable restore
#line 32 "/Views/PickList/ItemDetailStep.cshtml"
                                                                                            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RequestByPickList);

#line default
#line hidden
#nullable disable
                // The switch shows "available/total" only when totalQuantity is not null and
                // differs from availableQuantity. For example, 3 available of 5 shows "3/5". With
                // 5 of 5, or a null total, it shows just the available figure. Only one of the two
                // spans with the id availableQuantity is rendered at a time.
                WriteLiteral("</span>\r\n                                        </div>                                        \r\n                                        <div class=\"col-xs-12\"\r\n                                             ng-switch=\"$ctrl.selectedItem.totalQuantity != null && $ctrl.selectedItem.availableQuantity != $ctrl.selectedItem.totalQuantity\">\r\n                                            <span id=\"availableQuantity\" ng-switch-when=\"true\">{{ $ctrl.selectedItem.availableQuantity }}/{{ $ctrl.selectedItem.totalQuantity }}</span> \r\n                                            <span id=\"availableQuantity\" ng-switch-default>{{ $ctrl.selectedItem.availableQuantity }}</span> \r\n                                            <span class=\"text-label\" data-for=\"availableQuantity\">");
#nullable restore
#line 36 "/Views/PickList/ItemDetailStep.cshtml"
                                                                                            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Available);

#line default
#line hidden
#nullable disable
                // The package quantity is shown without any condition, labelled as the quantity
                // per dispense package.
                WriteLiteral("</span>\r\n                                        </div>\r\n                                        <div class=\"col-xs-12\">\r\n                                            <span id=\"packageQuantity\">{{ $ctrl.selectedItem.packageQuantity }}</span>\r\n                                            <span class=\"text-label\" data-for=\"packageQuantity\">");
#nullable restore
#line 40 "/Views/PickList/ItemDetailStep.cshtml"
                                                                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityPerDispensePackage);

#line default
#line hidden
#nullable disable
                // The price row needs all three to be truthy: permission to see prices, the
                // device's showPrices setting, and a pricePerType value. A price of 0 is falsy, so
                // the row is hidden in that case.
                WriteLiteral(@"</span>
                                        </div>

                                        <div class=""col-xs-12"" 
                                            ng-if=""$ctrl.canSeePrice && $ctrl.deviceInfo.showPrices && $ctrl.pricePerType"">
                                            <span class=""text-label"" data-for=""pricePerType"">");
#nullable restore
#line 44 "/Views/PickList/ItemDetailStep.cshtml"
                                                                                        Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Price);

#line default
#line hidden
#nullable disable
                // The unit-per and currency-format components render the unit and the price. The
                // spinner group after them appears only when the pick list allows quantity
                // changes.
                WriteLiteral(@"</span>
                                            <unit-per value=""$ctrl.selectedItem.unitOfMeasure"" />:
                                            <currency-format id=""pricePerType"" value=""$ctrl.pricePerType""></currency-format>
                                        </div>
                                    </div>

                                    <div class=""form-group"" 
                                         ng-if=""$ctrl.wizardContext.pickList.allowChangeQuantity"">
                                        <div class=""col-xs-12"">
                                            <div class=""qty-spinner-container"">
                                                <number-spinner id=""quantity""
                                                                    name=""quantity""
                                                                    class=""component spinner""
                                                                    ng-model=""$ctrl.selectedItem.quantity""
                    ");
                // The spinner accepts whole numbers from 0 up to $ctrl.maxQuantity. With
                // allowInvalid set, an out-of-range value still reaches selectedItem.quantity
                // instead of clearing it, and onQuantityChange runs on each change.
                WriteLiteral(@"                                                ng-model-options=""{ allowInvalid: true }""
                                                                    ng-change=""$ctrl.onQuantityChange($ctrl.selectedItem)""
                                                                    min-value=""0""
                                                                    decimal-places=""0""
                                                                    max-value=""$ctrl.maxQuantity""></number-spinner>
                                                <div class=""text-center"">
                                                    <unit class=""unit"" value=""$ctrl.selectedItem.unitOfMeasure""></unit>
                                                </div>
                                            </div>
                                        </div>
                                    </div>

                                    <div class=""form-group mb-0""
                                        ng-if=""$ctrl.canO");
                // The preferred-rule picker appears only for durable items that are not
                // serialized, and only when the user may override pick rules.
                WriteLiteral(@"verridePickRules && $ctrl.selectedItem.isDurable && !$ctrl.selectedItem.isSerialized"">
                                        <label class=""col-xs-12 control-label control-label-big font-bold"" 
                                                for=""rule"">
                                                ");
#nullable restore
#line 74 "/Views/PickList/ItemDetailStep.cshtml"
                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PreferredRule);

#line default
#line hidden
#nullable disable
                // Options are taken from $ctrl.locationAssignmentRules and tracked by id. The
                // chosen rule is bound to selectedItem.rule, and value-prop points to the rule's
                // name property.
                WriteLiteral(@"
                                        </label>                                
                                        <div class=""col-xs-12"">
                                            <option-list id=""rule""
                                                        name=""rule""
                                                        class=""location-rule-control""
                                                        orientation=""vertical""
                                                        value-prop=""name""
                                                        ng-model=""$ctrl.selectedItem.rule"">
                                                <option-list-item ng-repeat=""rule in $ctrl.locationAssignmentRules"" value=""rule"" track-by=""id"">{{ rule.name }}</option-list-item>
                                            </option-list>                                    
                                        </div>
                                    </div>
                                </di");
                // The back button has type submit and carries auto-focus, so pressing Enter in the
                // form goes through it as well as clicking. The form's novalidate attribute stops
                // browser validation from blocking that submit.
                WriteLiteral(@"v>
                            </div>
                            
                            <div clas=""flex-item"">
                                <div class=""footer-toolbar backward"">
                                    <button type=""submit""
                                            auto-focus
                                            ng-click=""$ctrl.onBack()""
                                            class=""btn btn-default btn-touch btn-primary"">
                                        <span class=""fa-solid fa-check ssicon ssicon-finish""></span>
                                        <div>");
#nullable restore
#line 98 "/Views/PickList/ItemDetailStep.cshtml"
                                         Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.BackToSummary);

#line default
#line hidden
#nullable disable
                // The tabset's active tab follows $ctrl.activePageIndex and matches tabs by their
                // index attributes: 0 for the image, 1 for the drawing, and 3 for item info.
                WriteLiteral(@"</div>
                                    </button>
                                </div>
                            </div>
                        </div>
                    </div>

                    <div class=""col-sm-8 col-sm-pull-4 row-sm-10"">
                        <div class=""flex-panel coldir"">
                            <div class=""content-padding-down"">
                                <item-identification class=""component"" value=""$ctrl.selectedItem""></item-identification>
                            </div>

                            <div class=""flex-item fill"">
                                <div class=""tabset-sm-fill"">
                                    <uib-tabset class=""tabset""
                                                active=""$ctrl.activePageIndex""
                                                type=""pills"">
                                        <uib-tab ng-if=""$ctrl.documents.image""");
                // Opens the heading attribute. The arguments are the attribute name, the text
                // before the value, its position, the closing quote, its position, and a count of
                // one value part.
                BeginWriteAttribute("heading", " heading=\"", 8351, "\"", 8393, 1);
#nullable restore
#line 119 "/Views/PickList/ItemDetailStep.cshtml"
// isLiteral is false, so the resource text is HTML-encoded inside the attribute value.
WriteAttributeValue("", 8361, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemPicture, 8361, 32, false);

#line default
#line hidden
#nullable disable
                // Writes the closing quote and finishes the attribute opened above.
                EndWriteAttribute();
                WriteLiteral(@" index=""0"">
                                            <document-viewer class=""component fill content-padding-down"" document=""$ctrl.documents.image""></document-viewer>
                                        </uib-tab>

                                        <uib-tab ng-if=""$ctrl.documents.drawing""");
                // The drawing tab is added only when $ctrl.documents.drawing exists; its heading
                // is written the same way as the image tab's.
                BeginWriteAttribute("heading", " heading=\"", 8699, "\"", 8733, 1);
#nullable restore
#line 123 "/Views/PickList/ItemDetailStep.cshtml"
WriteAttributeValue("", 8709, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Drawing, 8709, 24, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@" index=""1"">
                                            <document-viewer class=""component fill content-padding-down"" document=""$ctrl.documents.drawing""></document-viewer>
                                        </uib-tab>

                                        <uib-tab");
                // The item info tab has no ng-if, so it is always present, even when no documents
                // exist.
                BeginWriteAttribute("heading", " heading=\"", 9009, "\"", 9048, 1);
#nullable restore
#line 127 "/Views/PickList/ItemDetailStep.cshtml"
WriteAttributeValue("", 9019, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemInfo, 9019, 29, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // Shows selectedItem in the item-info component, which scrolls vertically within
                // the tab.
                WriteLiteral(@" index=""3"">
                                            <item-info
                                                    class=""component fill scroll-vertically"" value=""$ctrl.selectedItem""></item-info>                             
                                        </uib-tab>
                                    </uib-tabset>                                   
                                </div>
                            </div>

                            <div class=""flex-item noshrink"">
                                <div class=""footer-toolbar"">
                                    <button type=""button"" 
                                            class=""btn btn-default btn-touch btn-info"" 
                                            ng-if=""$ctrl.itemRelationState.hasRelations""
                                            ng-click=""$ctrl.onShowRelatedItems($ctrl.selectedItem)"">
                                        <span class=""fa-solid fa-gavel ssicon ssicon-spare_parts""></span>
    ");
                // Only indentation: the literal above ends partway through the button's
                // whitespace.
                WriteLiteral("                                    ");
#nullable restore
#line 148 "/Views/PickList/ItemDetailStep.cshtml"
                               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RelatedItems);

#line default
#line hidden
#nullable disable
                // The related-items button above shows only when itemRelationState.hasRelations is
                // truthy. The locations button here is always shown and passes selectedItem to
                // onShowAlternativeItems.
                WriteLiteral(@"
                                    </button>

                                    <button type=""button""
                                            ng-click=""$ctrl.onShowAlternativeItems($ctrl.selectedItem)""
                                            class=""btn btn-default btn-touch btn-info btn-2-rows"">
                                        <span class=""fa-solid fa-location-arrow ssicon ssicon-b_locations""></span>
                                        ");
#nullable restore
#line 154 "/Views/PickList/ItemDetailStep.cshtml"
                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Locations);

#line default
#line hidden
#nullable disable
                // The documents button shows whenever $ctrl.documents is set, even if it holds
                // neither an image nor a drawing.
                WriteLiteral(@"
                                    </button>

                                    <button type=""button""
                                            ng-if=""$ctrl.documents""
                                            ng-click=""$ctrl.onShowDocuments()""
                                            class=""btn btn-default btn-touch btn-info"">
                                        <span class=""fa-solid fa-file ssicon ssicon-documents""></span>
                                        ");
#nullable restore
#line 158 "/Views/PickList/ItemDetailStep.cshtml"
                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Documents);

#line default
#line hidden
#nullable disable
                // Ends the form's child content; everything after this runs outside the delegate.
                WriteLiteral(@"
                                    </button>                            
                                </div>
                            </div>
                        </div>
                    </div>

                </div>
            </div>
        </div>
    ");
            }
            );
            // Tag helpers must be created and added after Begin, so they attach to this form's
            // context and the runner executes them.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // Processes the same form element; it renders content gathered for the end of the
            // form.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // HTML attributes are added in this order: name, class, then novalidate, and that
            // order carries into the output.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Nothing is written between Begin and End, so the captured buffer is empty. The
            // Minimized style then writes novalidate as a bare attribute name.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs every helper added to the context, which can change the tag, its attributes and
            // its content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the delegate runs here to produce the form's
            // inner markup. Without this step the form would be rendered empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form element, with its attributes and content, to the page.
            Write(__tagHelperExecutionContext.Output);
            // Pops this scope and returns the enclosing context, null at top level. It must pair
            // with the Begin above.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the outer busy-tracking div that was opened before the form.
            WriteLiteral("\r\n</div>\r\n\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helpers are filled in by the framework when the page is activated, and their
        /// setters stay private. Html is used above to write the novalidate value raw.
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
        /// <summary>
        /// One runner per page instance executes the helpers on each context passed to it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        /// <summary>
        /// Receives the captured attribute value between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access and then reused. It is bound to the page's writing-scope
        /// methods, so child content is buffered apart from the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Assigned anew on each render by CreateTagHelper; they hold the helpers only for the form
        /// above.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
    }
}
#pragma warning restore 1591
