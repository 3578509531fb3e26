/*
 * Renders the pick-quantity step page as HTML for a client-side AngularJS controller (`$ctrl`):
 * every binding, condition and click handler lives in the emitted markup, and the server only
 * fills in localized resource strings. ExecuteAsync writes an outer busy/error container, then
 * opens a form tag-helper scope whose body lambda writes the whole step layout. The form helpers
 * and attributes are attached, the runner executes them, and the output is written. The scope must
 * then be closed so the execution context nests correctly. The quantity spinner's validity drives
 * the form's `$invalid` state, which in turn enables or disables the action buttons.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    /// <summary>
    /// Ties this page class to the view path, so the MVC view engine can locate it under
    /// /Views/Pick/ConfirmPickStep.cshtml.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/ConfirmPickStep.cshtml")]
    internal sealed class Views_Pick_ConfirmPickStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Shared by every render because it is static. The name "mainForm" lets AngularJS publish
        /// the form controller under that name, which the buttons read as `mainForm.$invalid`.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Static class attribute that makes the form stretch vertically inside the outer
        /// container.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("stretch-vertically"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 0169
        /// <summary>
        /// Holds the captured text of the `novalidate` attribute between
        /// BeginWriteTagHelperAttribute and EndWriteTagHelperAttribute. Nothing is written in
        /// between, so it ends up empty and the attribute renders by name only.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// The tag-helper context currently being built. Begin sets it for the form, and End
        /// restores whatever context enclosed it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs each helper added to the current context, in the order they were added.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Backing store for the lazily created scope manager. It stays null until the first render
        /// touches `__tagHelperScopeManager`.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Creates the scope manager on first use and wires it to the page's writing-scope
        /// callbacks. Nested content written by helpers then goes into a buffer rather than
        /// straight to the response.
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
        /// Created fresh on each render through CreateTagHelper, so that dependencies and view
        /// context are supplied by the framework.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Appends any content the form context collected for the end of the form, placing it
        /// before the closing form tag.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom. Literal markup goes out unencoded through WriteLiteral,
        /// while resource strings go through Write, which HTML-encodes them.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
// The outer container shows an error through promise-handler when `loadPromise` fails. It shows a
// busy overlay through cg-busy while either `loadPromise` or `resourcePromise` is pending.
WriteLiteral("\r\n<div class=\"form-horizontal stretch-vertically\"\r\n     promise-handler=\"{error: $ctrl.loadPromise}\"\r\n     cg-busy=\"[$ctrl.loadPromise, $ctrl.resourcePromise]\">\r\n\r\n    ");
            // Opens the form scope. The lambda is the form's child content: it only runs when a
            // helper or SetOutputContentAsync asks for the content, not at this point.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "a90ff91ab54b5db4df19887ef5e2780e600f5523da4e7051c769604756257a6c4722", async() => {
WriteLiteral("     \r\n        <div class=\"flex-panel coldir module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label\">\r\n                    <span>");
       // Write HTML-encodes the resource text, so characters such as `<` or `&` in a translation
       // appear as text rather than markup.
       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectQuantity);
// The "select quantity" label appears only when `isChangeOfQuantityAllowed` is truthy. The
// available quantity and quantity-per-package spans below it always render.
WriteLiteral("</span>\r\n                </div>\r\n            </div>\r\n\r\n            <div class=\"flex-item fill\">\r\n                <div class=\"flex-item-content row\">\r\n                    <div class=\"col-sm-4 col-sm-push-8 row-sm-10\">\r\n                        <div class=\"flex-panel coldir\">\r\n                            <div class=\"flex-item fill overflow-hidden\">\r\n                                <div class=\"h-100 overflow-x-hidden overflow-y-auto\">\r\n                                    <div class=\"form-group\">\r\n                                        <div class=\"col-xs-12\"\r\n                                            ng-if=\"$ctrl.isChangeOfQuantityAllowed\">\r\n                                            <label class=\"control-label control-label-big font-bold\" \r\n                                                    for=\"quantity\">\r\n                                                    ");
                                               Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.SelectQuantityToPick);
WriteLiteral("\r\n                                            </label>\r\n                                        </div>\r\n                                        <div class=\"col-xs-12\">\r\n                                                <span id=\"availableQuantity\"\r\n                                                    data-ng-bind=\"$ctrl.wizardContext.selectedItem.quantityView\"></span> \r\n                                                <span class=\"text-label\" data-for=\"availableQuantity\">");
                                                                                                  Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Available);
WriteLiteral("</span>\r\n                                        </div>\r\n                                        <div class=\"col-xs-12\">\r\n                                            <span id=\"packageQuantity\"\r\n                                                data-ng-bind=\"$ctrl.wizardContext.selectedItem.packageQuantity\"></span>\r\n                                            <span class=\"text-label\" data-for=\"packageQuantity\">");
                                                                                                      Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityPerDispensePackage);
// The price row needs all three to be truthy: `canSeePrice`, `deviceInfo.showPrices` and a
// non-empty `pricePerType`. For example, a zero or missing price hides the row even for a user who
// may see prices.
WriteLiteral("</span>\r\n                                        </div>\r\n\r\n                                        <div class=\"col-xs-12\" \r\n                                            ng-if=\"$ctrl.canSeePrice && $ctrl.deviceInfo.showPrices && $ctrl.pricePerType\">\r\n                                            <span class=\"text-label\" data-for=\"pricePerType\">");
                                                                                                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Price);
// The spinner is required and disabled unless quantity changes are allowed. It steps by
// `spinnerStepValue`, is bounded below by the same value and above by `originalQuantity`, and
// shows no decimals.
WriteLiteral("</span>\r\n                                            <unit-per value=\"$ctrl.wizardContext.selectedItem.unitOfMeasure\" />:\r\n                                            <currency-format id=\"pricePerType\" value=\"$ctrl.pricePerType\"></currency-format>\r\n                                        </div>\r\n                                    </div>\r\n\r\n                                    <div class=\"form-group\">\r\n                                        <div class=\"col-xs-12\">\r\n                                            <div class=\"qty-spinner-container\">\r\n                                                <number-spinner id=\"quantity\"\r\n                                                                    name=\"quantity\"\r\n                                                                    class=\"component spinner\"\r\n                                                                    required\r\n                                                                    ng-disabled=\"!$ctrl.isChangeOfQuantityAllowed\"\r\n                    ");
// The validator passes a null value or a step of 1. Otherwise the value must be an exact multiple
// of the step. With a step of 5, 15 passes (15 % 5 = 0) but 12 fails (12 % 5 = 2), which makes
// `mainForm` invalid and disables the action buttons. The markup is split across several
// WriteLiteral calls, even mid-word, but the calls concatenate, so the output is continuous.
WriteLiteral("                                                ng-model=\"$ctrl.wizardContext.selectedItem.quantity\"\r\n                                                                    min-value=\"$ctrl.spinnerStepValue\"\r\n                                                                    decimal-places=\"0\"\r\n                                                                    expression-validator=\"value == null || $ctrl.spinnerStepValue == 1 || value % $ctrl.spinnerStepValue == 0\"\r\n                                                                    expression-validator-deps=\"$ctrl.spinnerStepValue\"\r\n                                                                    spin-value=\"$ctrl.spinnerStepValue\"\r\n                                                                    max-value=\"$ctrl.wizardContext.selectedItem.originalQuantity\"></number-spinner>\r\n                                                <div class=\"text-center\">\r\n                                                    <unit class=\"unit\" value=\"$ctrl.wizardContext.selecte");
// The preferred-rule chooser renders only if the user may override pick rules and the item is
// durable and not serialized. A serialized durable item therefore never shows it.
WriteLiteral("dItem.unitOfMeasure\"></unit>\r\n                                                </div>\r\n                                            </div>\r\n                                        </div>\r\n                                    </div>\r\n\r\n                                    <div class=\"form-group mb-0\"\r\n                                        ng-if=\"$ctrl.canOverridePickRules && $ctrl.wizardContext.selectedItem.isDurable && !$ctrl.wizardContext.selectedItem.isSerialized\">\r\n                                        <label class=\"col-xs-12 control-label control-label-big font-bold\" \r\n                                                for=\"rule\">\r\n                                                ");
                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PreferredRule);
// Lists one option per entry in `locationAssignmentRules`, tracked by `id`. The value-prop setting
// means the chosen rule's `name` is bound into `selectedItem.rule`.
WriteLiteral("\r\n                                        </label>                                \r\n                                        <div class=\"col-xs-12\">\r\n                                            <option-list id=\"rule\"\r\n                                                        name=\"rule\"\r\n                                                        class=\"location-rule-control\"\r\n                                                        orientation=\"vertical\"\r\n                                                        value-prop=\"name\"\r\n                                                        ng-model=\"$ctrl.wizardContext.selectedItem.rule\">\r\n                                                <option-list-item ng-repeat=\"rule in $ctrl.locationAssignmentRules\" value=\"rule\" track-by=\"id\">{{ rule.name }}</option-list-item>\r\n                                            </option-list>                                    \r\n                                        </div>\r\n                                    </div>\r\n                      ");
// Add-to-cart always shows. "Finish list" shows only in cart mode and the submit "Pick" button
// only outside it, so exactly one of those two appears. All three are disabled while `mainForm` is
// invalid.
WriteLiteral("          </div>\r\n                            </div>\r\n                            \r\n                            <div clas=\"flex-item\">\r\n                                <div class=\"footer-toolbar backward\">\r\n                                    <button type=\"button\"\r\n                                            ng-disabled=\"mainForm.$invalid\"\r\n                                            ng-click=\"$ctrl.addToCart()\"\r\n                                            class=\"btn btn-default btn-touch btn-primary\">\r\n                                        <span class=\"fa-solid fa-cart-shopping ssicon ssicon-shopping_cart\"></span>\r\n                                        <div>");
                                       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.AddToPickList);
WriteLiteral("</div>\r\n                                    </button>\r\n\r\n                                    <button type=\"button\"\r\n                                            ng-disabled=\"mainForm.$invalid\"\r\n                                            ng-if=\"$ctrl.isCartMode\"\r\n                                            ng-click=\"$ctrl.closeCart()\"\r\n                                            class=\"btn btn-default btn-touch btn-primary\">\r\n                                        <span class=\"fa-solid fa-check ssicon ssicon-finish\"></span>\r\n                                        <div>");
                                       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.FinishList);
WriteLiteral("</div>\r\n                                    </button>\r\n\r\n                                    <button type=\"submit\"\r\n                                            auto-focus\r\n                                            ng-disabled=\"mainForm.$invalid\"\r\n                                            ng-if=\"!$ctrl.isCartMode\"\r\n                                            ng-click=\"$ctrl.confirmQuantity()\"\r\n                                            class=\"btn btn-default btn-touch btn-primary\">\r\n                                        <span class=\"fa-solid fa-eject ssicon ssicon-eject\"></span>\r\n                                        <div>");
                                       Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.Pick);
// The selected tab is bound two-way to `activePageIndex`. The image and drawing tabs render only
// when that document exists, and the item-info tab always renders.
WriteLiteral("</div>\r\n                                    </button>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"col-sm-8 col-sm-pull-4 row-sm-10\">\r\n                        <div class=\"flex-panel coldir\">\r\n                            <div class=\"content-padding-down\">\r\n                                <item-identification class=\"component\" value=\"$ctrl.wizardContext.selectedItem\"></item-identification>\r\n                            </div>\r\n\r\n                            <div class=\"flex-item fill\">\r\n                                <div class=\"tabset-sm-fill\">\r\n                                    <uib-tabset class=\"tabset\"\r\n                                                active=\"$ctrl.activePageIndex\"\r\n                                                type=\"pills\">\r\n                                        <uib-tab ng-if=\"$ctrl.documents.image\"");
                // The tab heading is written through the attribute-writing calls, so the localized
                // text is attribute-encoded inside the surrounding quotes.
                BeginWriteAttribute("heading", " heading=\"", 9444, "\"", 9486, 1);
WriteAttributeValue("", 9454, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemPicture, 9454, 32, false);
                EndWriteAttribute();
WriteLiteral(" index=\"0\">\r\n                                            <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.image\"></document-viewer>\r\n                                        </uib-tab>\r\n\r\n                                        <uib-tab ng-if=\"$ctrl.documents.drawing\"");
                // Same attribute-writing pattern as the image tab heading, used here for the
                // drawing tab's localized heading.
                BeginWriteAttribute("heading", " heading=\"", 9792, "\"", 9826, 1);
WriteAttributeValue("", 9802, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Drawing, 9802, 24, false);
                EndWriteAttribute();
WriteLiteral(" index=\"1\">\r\n                                            <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.drawing\"></document-viewer>\r\n                                        </uib-tab>\r\n\r\n                                        <uib-tab");
                // Same attribute-writing pattern, used for the always-present item-info tab's
                // heading.
                BeginWriteAttribute("heading", " heading=\"", 10102, "\"", 10141, 1);
WriteAttributeValue("", 10112, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemInfo, 10112, 29, false);
                EndWriteAttribute();
// Related items appears only when `itemRelationState.hasRelations` is truthy. Locations always
// appears and passes the selected item to `onShowAlternativeItems`. Documents appears whenever
// `$ctrl.documents` is set.
WriteLiteral(" index=\"3\">\r\n                                            <item-info\r\n                                                    class=\"component fill scroll-vertically\" value=\"$ctrl.wizardContext.selectedItem\"></item-info>                             \r\n                                        </uib-tab>\r\n                                    </uib-tabset>                                   \r\n                                </div>\r\n                            </div>\r\n\r\n                            <div class=\"flex-item noshrink\">\r\n                                <div class=\"footer-toolbar\">\r\n                                    <button type=\"button\" \r\n                                            class=\"btn btn-default btn-touch btn-info\" \r\n                                            ng-if=\"$ctrl.itemRelationState.hasRelations\"\r\n                                            ng-click=\"$ctrl.onShowRelatedItems()\">\r\n                                        <span class=\"fa-solid fa-gavel ssicon ssicon-spare_parts\"></span>\r\n        ");
// Pure indentation: the button's markup continues across this WriteLiteral call and the next
// Write.
WriteLiteral("                                ");
                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RelatedItems);
WriteLiteral("\r\n                                    </button>\r\n\r\n                                    <button type=\"button\"\r\n                                            ng-click=\"$ctrl.onShowAlternativeItems($ctrl.wizardContext.selectedItem)\"\r\n                                            class=\"btn btn-default btn-touch btn-info btn-2-rows\">\r\n                                        <span class=\"fa-solid fa-location-arrow ssicon ssicon-b_locations\"></span>\r\n                                        ");
                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Locations);
WriteLiteral("\r\n                                    </button>\r\n\r\n                                    <button type=\"button\"\r\n                                            ng-if=\"$ctrl.documents\"\r\n                                            ng-click=\"$ctrl.showDocuments()\"\r\n                                            class=\"btn btn-default btn-touch btn-info\">\r\n                                        <span class=\"fa-solid fa-file ssicon ssicon-documents\"></span>\r\n                                        ");
                                   Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Documents);
WriteLiteral("\r\n                                    </button>                            \r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n\r\n                </div>\r\n            </div>\r\n        </div>\r\n    ");
            }
            );
            // Both helpers are added before the run, so their order here is the order in which the
            // runner processes them.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Adds the static name and class attributes to the form's output.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Opens and immediately closes a capture for `novalidate`, which yields the empty
            // buffer used below.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            // The Minimized style renders the bare `novalidate` attribute. This turns off the
            // browser's own constraint checks, so the AngularJS `required` and expression
            // validators alone decide validity.
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs every attached helper against the form context. They may rewrite the tag, its
            // attributes or its content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the body lambda is executed now and used as the
            // content. Without this step the form's inner markup would never be written.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form element (start tag, content and end tag) at the current
            // position, inside the outer div.
            Write(__tagHelperExecutionContext.Output);
            // Closes the form scope and restores the enclosing context. Each Begin must be paired
            // with exactly one End.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
// Closes the outer busy/error container opened at the start of ExecuteAsync.
WriteLiteral("\r\n</div>\r\n\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled in by page activation before ExecuteAsync runs. Like the other injected
        /// properties below, its setter is private.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Used during rendering for `Html.Raw`, which passes the captured `novalidate` value
        /// through without encoding.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
