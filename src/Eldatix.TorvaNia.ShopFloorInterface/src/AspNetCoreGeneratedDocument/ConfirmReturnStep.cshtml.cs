/*
 * Renders one wizard step for choosing a quantity. It shows a quantity panel whose captions depend
 * on $ctrl.moving, $ctrl.returning and $ctrl.scraping, and either a quantity spinner or, for
 * serialized items, the serial number. A tabbed area shows the item picture, drawing and info. The
 * body sits inside a form element processed by MVC's FormTagHelper and RenderAtEndOfFormTagHelper;
 * its inner markup is passed as a delegate that runs only when the form's output asks for content.
 * The form is named mainForm, so AngularJS publishes it on scope, and the action buttons'
 * ng-disabled checks read mainForm.$invalid.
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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"e7583d9774d9e211835453ed070db8c9bae7e295a0bd605972949d103a7e2ebb", @"/Views/Return/ConfirmReturnStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Return/ConfirmReturnStep.cshtml")]
    #nullable restore
    internal sealed class Views_Return_ConfirmReturnStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// Static and shared by every render. name="mainForm" is what lets AngularJS expose the
        /// form controller as mainForm, which the buttons' mainForm.$invalid checks depend on.
        /// Wrapping the value in HtmlString keeps it from being encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The form's class list is written to the output unchanged, in double quotes.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("flex-panel coldir form-horizontal"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        /// <summary>
        /// Holds the context of the form element being processed. Begin sets it and End restores
        /// the enclosing context in ExecuteAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the helpers added to a context in the order they were added; each page instance has
        /// one runner.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Receives the text captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute, which here is the value for the novalidate attribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access and reused afterwards. It binds StartTagHelperWritingScope and
        /// EndTagHelperWritingScope, so the form's child content is written into a buffer rather
        /// than straight to the response.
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
        /// New helper instances are created and stored here on every render, just before they are
        /// added to the form's context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #nullable restore
        /// <summary>
        /// Injected by MVC view activation. Html is read in ExecuteAsync for Html.Raw, so
        /// activation must happen before rendering.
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
        /// Returns only after the form's tag helpers have run and their output has been written.
        /// The awaits all lie in the tag helper section; the markup writes before and after it are
        /// synchronous.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy receives an array and promise-handler receives a single promise, but both
            // read $ctrl.loadPromise.
            WriteLiteral(@"
<div class=""module-page-box stretch-vertically""
     promise-handler=""{error: $ctrl.loadPromise}""
     cg-busy=""[$ctrl.loadPromise]"">
    ");
            // Begin pushes a new execution context for a form with both start and end tags, and
            // the id string identifies this element. The async lambda holding the form body is not
            // run here; it runs later, when the output content is requested.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "e7583d9774d9e211835453ed070db8c9bae7e295a0bd605972949d103a7e2ebb4738", async() => {
                WriteLiteral(@"          
        <div class=""module-page-header"">
            <div class=""page-label"">
                <span>");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectQuantity
#line default
#line hidden
#nullable disable
                );
                // The label text is interpolated from $ctrl.selectTitle. Its for="quantity"
                // matches the spinner's id further down. When $ctrl.moving is truthy, the next row
                // shows selectedItem.quantityView labelled as available.
                WriteLiteral(@"</span>
            </div>
        </div>

        <div class=""flex-item fill"">
            <div class=""flex-item-content row"">
                <div class=""col-sm-4 col-sm-push-8 row-sm-10"">
                    <div class=""flex-panel coldir"">
                        <div class=""form-group"">
                            <div class=""col-xs-12"">
                                <label class=""control-label text-label font-bold"" 
                                    data-for=""unitOfMeasure""
                                    for=""quantity"">{{$ctrl.selectTitle}}
                                </label>
                            </div>
                            <div class=""col-xs-12"" 
                                ng-if=""$ctrl.moving"">
                                    <span id=""availableQuantity""
                                        data-ng-bind=""$ctrl.wizardContext.selectedItem.quantityView""></span> 
                                    <span class=""text-label"" data-for=""availableQuantit");
                // Finishes the data-for="availableQuantity" attribute that the previous literal
                // left open; consecutive writes join without a gap.
                WriteLiteral("y\">");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Available
#line default
#line hidden
#nullable disable
                );
                // The returning and scraping rows both bind originalQuantity and differ only in
                // their ids and caption. Each row appears when its own flag is truthy, so if
                // several flags are set, several rows render.
                WriteLiteral(@"</span>
                            </div>
                            <div class=""col-xs-12"" 
                                ng-if=""$ctrl.returning"">
                                    <span id=""originalQuantity""
                                        data-ng-bind=""$ctrl.wizardContext.selectedItem.originalQuantity""></span>
                                    <span class=""text-label"" data-for=""originalQuantity"">");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityForReturn
#line default
#line hidden
#nullable disable
                );
                WriteLiteral(@"</span>
                            </div>
                            <div class=""col-xs-12"" ng-if=""$ctrl.scraping"">
                                    <span id=""quantityForScrap""
                                        data-ng-bind=""$ctrl.wizardContext.selectedItem.originalQuantity""></span>
                                    <span class=""text-label"" data-for=""quantityForScrap"">");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityForScrap
#line default
#line hidden
#nullable disable
                );
                // The price row needs all three conditions to be truthy. A pricePerType of 0 is
                // falsy in JavaScript, so a zero price hides the row as well.
                WriteLiteral(@"</span>
                            </div>
                            <div class=""col-xs-12"" ng-if=""$ctrl.canSeePrice && $ctrl.deviceInfo.showPrices && $ctrl.pricePerType"">
                                <span class=""text-label"" data-for=""pricePerType"">");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Price
#line default
#line hidden
#nullable disable
                );
                // For serialized items, ng-switch-when="true" replaces the spinner with a barcode
                // icon and the serial number, so no quantity can be entered. Any other value,
                // including undefined, falls through to ng-switch-default.
                WriteLiteral(@"</span>
                                <unit-per value=""$ctrl.wizardContext.selectedItem.unitOfMeasure"" />:
                                <currency-format id=""pricePerType"" value=""$ctrl.pricePerType""></currency-format>
                            </div>
                        </div>
                        <div class=""flex-item fill text-center""
                            ng-switch=""$ctrl.wizardContext.selectedItem.isSerialized"">

                            <div ng-switch-when=""true"" class=""text-center mt-5"">
                                <div class=""fa-solid fa-barcode ssicon ssicon-barcode font-size-icon-extralarge""></div>
                                <div>
                                    {{ $ctrl.wizardContext.selectedItem.serialNumber }}
                                </div>
                            </div>

                            <div class=""section-separator""
                                ng-switch-default>
                                <div class=""qty-spinner");
                // The spinner edits selectedItem.quantity directly and is configured with 0
                // decimal places, a minimum of 1 and a maximum of originalQuantity; for example,
                // an originalQuantity of 5 gives a range of 1 to 5. Because it is marked required,
                // mainForm is invalid while the value is empty, which disables the add, finish and
                // confirm buttons.
                WriteLiteral(@"-container"">
                                    <number-spinner id=""quantity""
                                                    name=""quantity""
                                                    required
                                                    class=""spinner component""
                                                    ng-model=""$ctrl.wizardContext.selectedItem.quantity""
                                                    decimal-places=""0""
                                                    min-value=""1""
                                                    max-value=""$ctrl.wizardContext.selectedItem.originalQuantity""></number-spinner>
                                    <div class=""text-center"">
                                        <unit class=""unit"" 
                                            id=""unitOfMeasure""
                                            value=""$ctrl.wizardContext.selectedItem.unitOfMeasure""></unit>
                                    </div>
                ");
                // Add to cart is hidden while moving. Like the other footer buttons, it is
                // disabled whenever mainForm is invalid, and its caption comes from
                // $ctrl.addToListButtonTitle.
                WriteLiteral(@"                </div>
                            </div>
                        </div>

                        <div clas=""flex-item noshrink"">
                            <div class=""footer-toolbar backward"">
                                <button type=""button""
                                        ng-if=""!$ctrl.moving""
                                        ng-disabled=""mainForm.$invalid""
                                        ng-click=""$ctrl.addToCart()""
                                        class=""btn btn-default btn-touch btn-primary"">
                                    <span class=""fa-solid fa-cart-shopping ssicon ssicon-shopping_cart""></span>

                                    <div><span data-ng-bind=""$ctrl.addToListButtonTitle""></span></div>
                                </button>

                                <button type=""button""
                                        ng-disabled=""mainForm.$invalid""
                                        ng-if=""$ctrl.isCloseCart");
                // Finish List appears when $ctrl.isCloseCartVisible is truthy and calls
                // $ctrl.closeCart().
                WriteLiteral(@"Visible""
                                        ng-click=""$ctrl.closeCart()""
                                        class=""btn btn-default btn-touch btn-primary"">
                                    <span class=""fa-solid fa-check ssicon ssicon-finish""></span>
                                    <div>");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.FinishList
#line default
#line hidden
#nullable disable
                );
                // The confirm button is the form's submit button and receives auto-focus. Its icon
                // class and caption come from $ctrl.buttonClass and $ctrl.buttonTitle, so the
                // controller must set both for each mode.
                WriteLiteral(@"</div>
                                </button>

                                <button type=""submit""
                                        ng-disabled=""mainForm.$invalid""
                                        ng-if=""$ctrl.isConfirmVisible""
                                        auto-focus
                                        ng-click=""$ctrl.confirmQuantity()""
                                        class=""btn btn-default btn-touch btn-primary"">
                                    <span class=""ssicon""
                                        ng-class=""$ctrl.buttonClass""></span>
                                    <div>
                                        <span data-ng-bind=""$ctrl.buttonTitle""></span>
                                    </div>
                                </button>
                            </div>
                        </div>
                    </div>
                </div>

                <div class=""col-sm-8 col-sm-pull-4 row-sm-10"">
               ");
                // The left column shows item-identification for the selected item, followed by
                // tabs. The tab whose index attribute equals $ctrl.activePageIndex is the active
                // one.
                WriteLiteral(@"     <div class=""flex-panel coldir"">
                        <div class=""content-padding-down"">
                            <item-identification class=""component"" value=""$ctrl.wizardContext.selectedItem""></item-identification>
                        </div>

                        <div class=""flex-item fill"">
                            <div class=""tabset-sm-fill"">
                                <uib-tabset class=""tabset""
                                            active=""$ctrl.activePageIndex""
                                            type=""pills"">

                                    <uib-tab ng-if=""$ctrl.documents.image""");
                // Tab headings are attribute values, so each heading goes through
                // Begin/EndWriteAttribute with one encoded value part rather than through Write.
                BeginWriteAttribute("heading", " heading=\"", 7720, "\"", 7762, 1);
#nullable restore
WriteAttributeValue("", 7730, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemPicture, 7730, 32, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The picture tab has index 0 and exists only when $ctrl.documents.image is set.
                // The drawing tab follows as index 1 under the same rule for documents.drawing.
                WriteLiteral(" index=\"0\">\r\n                                        <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.image\"></document-viewer>\r\n                                    </uib-tab>\r\n\r\n                                    <uib-tab ng-if=\"$ctrl.documents.drawing\"");
                BeginWriteAttribute("heading", " heading=\"", 8056, "\"", 8090, 1);
#nullable restore
WriteAttributeValue("", 8066, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Drawing, 8066, 24, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The item info tab has no ng-if, so it is always present.
                WriteLiteral(" index=\"1\">\r\n                                        <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.drawing\"></document-viewer>\r\n                                    </uib-tab>\r\n\r\n                                    <uib-tab");
                BeginWriteAttribute("heading", " heading=\"", 8354, "\"", 8393, 1);
#nullable restore
WriteAttributeValue("", 8364, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemInfo, 8364, 29, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The item info tab has index 3, so activePageIndex must use 0, 1 and 3 to reach
                // the three tabs. The detail button below renders only for serialized items.
                WriteLiteral(" index=\"3\">\r\n                                        <item-info\r\n                                                class=\"component fill scroll-vertically\" \r\n                                                value=\"$ctrl.wizardContext.selectedItem\"></item-info>                             \r\n                                    </uib-tab>\r\n                                </uib-tabset>                                   \r\n                            </div>\r\n                        </div>\r\n\r\n                        <div class=\"flex-item noshrink\">\r\n                            <div class=\"footer-toolbar\">\r\n                                <button type=\"button\"\r\n                                        ng-if=\"$ctrl.wizardContext.selectedItem.isSerialized\"");
                BeginWriteAttribute("title", "\r\n                                        title=\"", 9146, "\"", 9222, 1);
#nullable restore
WriteAttributeValue("", 9195, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowDetail, 9195, 27, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // Clicking calls $ctrl.onShowSerialInstanceDetail(), and the encoded
                // SerialNumberInfo caption is written after the icon.
                WriteLiteral(@"
                                        ng-click=""$ctrl.onShowSerialInstanceDetail()""
                                        class=""btn btn-default btn-touch btn-info"">
                                    <span class=""fa-solid fa-barcode ssicon ssicon-barcode""></span>
                                    ");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SerialNumberInfo
#line default
#line hidden
#nullable disable
                );
                // The Documents button appears whenever $ctrl.documents is truthy, even if it
                // holds neither an image nor a drawing.
                WriteLiteral(@"
                                </button>                            

                                <button type=""button""
                                        ng-if=""$ctrl.documents""
                                        ng-click=""$ctrl.onShowDocuments()""
                                        class=""btn btn-default btn-touch btn-info"">
                                    <span class=""fa-solid fa-file ssicon ssicon-documents""></span>
                                    ");
                Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Documents
#line default
#line hidden
#nullable disable
                );
                // This ends the form body; the closing form tag comes from the tag helper output,
                // not from this delegate.
                WriteLiteral(@"
                                </button>                            
                            </div>
                        </div>                  
                    </div>
                </div>
            </div>
        </div>
    ");
            }
            );
            // Helpers must be added after Begin and before RunAsync, because the runner processes
            // only the helpers already in the context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The static name and class attributes are attached to the context so that they appear
            // on the rendered form tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Nothing is written between begin and end, and the minimized style emits novalidate
            // as a bare attribute name. novalidate turns off the browser's built-in constraint
            // validation, leaving required to AngularJS.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs each helper's processing over the form; a helper may change the tag, its
            // attributes or its content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, SetOutputContentAsync runs the body delegate
            // passed to Begin and uses its buffered output as the form content. Without this step
            // the form would render empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the start tag, the content and the end tag, including anything
            // RenderAtEndOfFormTagHelper placed before the closing tag.
            Write(__tagHelperExecutionContext.Output);
            // End pops this context and restores any enclosing one, so every Begin needs a
            // matching End.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the outer div that was opened before the form.
            WriteLiteral("\r\n</div>\r\n\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
