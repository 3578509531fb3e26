/*
 * Renders the step where an operator enters a new serial number, plus a lot number when the
 * assembly tracks lot numbers, inside a form handled by the MVC FormTagHelper. ExecuteAsync opens
 * a tag-helper scope for the form and passes the inner markup as a child-content delegate. It then
 * attaches the form helpers and the name, class and novalidate attributes, runs the helpers and
 * writes their output before closing the scope. The form name serialNumberForm links this markup
 * to the AngularJS validation expressions and the confirm handler. Whether a serial number is
 * acceptable is decided by the controller's isSerialNumberValid, not by the server.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line 1 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    #line hidden
    #line 2 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    #line 3 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

    #line default
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7ca37c6e23e1d66bffb824a8ce7482759f9fdeef6e2acbe3ba469481748f15d3", @"/Views/Assembly/SerialNumberStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assembly/SerialNumberStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assembly_SerialNumberStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Static and shared by every render. This is the form's name, which the markup refers to
        /// as serialNumberForm in ng-if, expression-validator and onConfirm, so a change here
        /// requires changing those references too.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("serialNumberForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Static class attribute for the form; it passes through to the output unless a helper
        /// changes it.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("flex-panel coldir module-page-box form-horizontal"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0169
        /// <summary>
        /// Holds the captured text of the novalidate attribute between BeginWriteTagHelperAttribute
        /// and EndWriteTagHelperAttribute, before it is added to the form.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Context of the tag helper element being rendered. The scope manager's Begin sets it and
        /// End restores the enclosing one, so it is only meaningful between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the helpers that have been added to an execution context against that element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Backing field for the lazily created scope manager below.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The manager is created lazily because it needs this page's instance methods
        /// StartTagHelperWritingScope and EndTagHelperWritingScope, and C# field initializers
        /// cannot refer to instance members.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Creates the manager only once per page instance, so every Begin and End call
                // works on the same stack of scopes.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// The form helper instance, created fresh for the form element on each render.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Writes any content that other helpers queued to appear at the end of the form.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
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
        /// The order of steps matters: Begin the scope, create and add the helpers, add the
        /// attributes, run the helpers, fill content if needed, write the output, then End the
        /// scope.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Begin pushes a new execution context for the form element. The string argument is a
            // unique id for this element on the page. The lambda is the form's child content; it
            // does not run here, only when a helper or SetOutputContentAsync requests it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7ca37c6e23e1d66bffb824a8ce7482759f9fdeef6e2acbe3ba469481748f15d34616", async() => {
                WriteLiteral(@"
    <div class=""module-page-header"">
        <div class=""page-label"">
            <span>");
                // Encoded page title shown in the header span.
                Write(
#nullable restore
#line 7 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
                 ServerResources.SetNewSerialNumber

#line default
#line hidden
#nullable disable
                );
                // The label's for="serialNumber" must match the input's id so that tapping the
                // label focuses the input.
                WriteLiteral(@"</span>
        </div>
    </div>

    <div class=""flex-item fill"">
        <div class=""flex-item-content"">
            <div class=""center-vertically form-group-container w-100"">
                <div class=""form-group"">
                    <label for=""serialNumber"" class=""control-label col-xs-12"">");
                // Label text; the colon after it is part of the following literal.
                Write(
#nullable restore
#line 17 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
                                                                   ServerResources.EnterValue

#line default
#line hidden
#nullable disable
                );
                // The serial input is required and also checked by expression-validator, which
                // calls $ctrl.isSerialNumberValid with the value and the form.
                // expression-validator-deps names context.invalidSerialNumbers as the check's
                // dependency. ref-var exposes the element as serialInputElement for the keyboard
                // button below.
                WriteLiteral(@":</label>
                    <div class=""col-xs-12"">
                        <div class=""flex-panel"">
                            <div class=""flex-item fill"">
                                <input id=""serialNumber""
                                    name=""serialNumber""
                                    type=""text""
                                    required=""required""
                                    ng-model=""$ctrl.serialNumber""
                                    expression-validator=""$ctrl.isSerialNumberValid(value, serialNumberForm)""
                                    expression-validator-deps=""$ctrl.context.invalidSerialNumbers""
                                    class=""form-control required"" 
                                    auto-focus
                                    key-trap-input
                                    ref-var=""serialInputElement"" />
                                <div class=""validation-summary""
                                    ng-if=""serialNumberForm.serialNumber.$error.expression"">
       ");
                // This message appears only when the expression validator fails, and its text
                // reports the serial number as already used, so a false result from
                // isSerialNumberValid is shown to the user as a duplicate.
                WriteLiteral("                             <div ng-if=\"serialNumberForm.serialNumber.$error.expression\">");
                // Encoded text of the duplicate-number message.
                Write(
#nullable restore
#line 38 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
                                                                                              ServerResources.SerialNumberAlreadyUsed

#line default
#line hidden
#nullable disable
                );
                // The keyboard button exists only when $ctrl.isInExternalShell is truthy, because
                // ng-if removes it from the DOM otherwise.
                WriteLiteral(@"</div>
                                </div>
                            </div>

                            <button class=""btn btn-link no-decore ml-3""
                                    ng-if=""$ctrl.isInExternalShell""
                                    type=""button""
                                    disable-focus");
                // Opens the keyboard button's title attribute; one value follows.
                BeginWriteAttribute("title", "\r\n                                    title=\"", 2152, "\"", 2222, 1);
#nullable restore
#line 48 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
// The non-literal flag false makes the Keyboard text HTML-encoded inside the attribute.
WriteAttributeValue("", 2197, ServerResources.Keyboard, 2197, 25, false);

#line default
#line hidden
#nullable disable
                // Closes the title attribute before the ng-click literal continues the tag.
                EndWriteAttribute();
                // The keyboard handler receives the serial input element captured by ref-var, plus
                // the click event. The next form group exists only while
                // $ctrl.context.assembly.hasLotNumbersTracking is truthy.
                WriteLiteral(@"
                                    ng-click=""$ctrl.onShowKeyboard(serialInputElement, $event)"">
                                <i class=""fa-regular fa-keyboard ssicon ssicon-keyboard""></i>
                            </button>
                        </div>
                    </div>
                </div>

                <div class=""form-group"" ng-if=""$ctrl.context.assembly.hasLotNumbersTracking"">
                    <label for=""lotNumber"" class=""control-label col-xs-12"">");
                // The lot-number label uses GlobalResources rather than ServerResources.
                Write(
#nullable restore
#line 58 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
                                                              GlobalResources.LotNumber

#line default
#line hidden
#nullable disable
                );
                // The lot input is required and limited to 50 characters. Its group uses ng-if, so
                // these rules only count toward the form's validity when lot tracking is on;
                // otherwise the input is absent and cannot block confirmation.
                WriteLiteral(@":</label>
                    <div class=""col-xs-12"">
                        <div class=""flex-panel"">
                            <div class=""flex-item fill"">
                                <input id=""lotNumber""
                                    name=""lotNumber""
                                    type=""text""
                                    required=""required""
                                    maxlength=""50""
                                    ng-model=""$ctrl.lotNumber""
                                    ref-var=""lotNumberElement""
                                    class=""form-control required"" />
                            </div>

                            <button class=""btn btn-link no-decore ml-3""
                                    ng-if=""$ctrl.isInExternalShell""
                                    type=""button""");
                // Opens the title attribute for the lot-number keyboard button; one value follows.
                BeginWriteAttribute("title", "\r\n                                    title=\"", 3597, "\"", 3667, 1);
#nullable restore
#line 71 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
// Encoded Keyboard tooltip for the lot-number field.
WriteAttributeValue("", 3642, ServerResources.Keyboard, 3642, 25, false);

#line default
#line hidden
#nullable disable
                // Closes that title attribute.
                EndWriteAttribute();
                // Confirm passes the whole form to $ctrl.onConfirm, so the controller can inspect
                // its validity. The form carries novalidate, so the browser's own required-field
                // checks do not block the click.
                WriteLiteral(@"
                                    disable-focus
                                    ng-click=""$ctrl.onShowKeyboard(lotNumberElement, $event)"">
                                <i class=""fa-regular fa-keyboard ssicon ssicon-keyboard""></i>
                            </button>
                        </div>
                    </div>
                </div>

            </div>
        </div>
    </div>


    <div clas=""flex-item"">
        <div class=""footer-toolbar"">
            <div class=""flex-item fill""></div>

            <button class=""btn btn-default btn-touch btn-primary""
                    ng-click=""$ctrl.onConfirm(serialNumberForm)"">
                <span class=""fa-solid fa-check ssicon ssicon-ok""></span>
                <div>");
                // Encoded label of the confirm button.
                Write(
#nullable restore
#line 93 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assembly\SerialNumberStep.cshtml"
                 ServerResources.Confirm

#line default
#line hidden
#nullable disable
                );
                // Final literal of the child content, closing the footer and the form body; the
                // form tag itself comes from the helper output.
                WriteLiteral("</div>\r\n            </button>\r\n        </div>\r\n    </div>\r\n");
            }
            );
            // The helpers are created only after Begin, because they are added to the context that
            // Begin just created.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // Adding this helper alongside the form helper lets queued end-of-form content be
            // emitted when the element is processed.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The name and class attributes are added as HTML attributes, so they appear on the
            // rendered form tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Nothing is written between Begin and End, so the captured value is whatever the
            // empty writing scope yields.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            // The Minimized style renders the attribute as the bare word novalidate. This turns
            // off browser constraint validation so AngularJS handles the required and expression
            // checks.
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs every helper added above against the form element, which may change its
            // attributes or content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the child-content delegate runs here to fill the
            // form body; skipping this would render an empty form.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished element: start tag with attributes, body and end tag.
            Write(__tagHelperExecutionContext.Output);
            // End pops the form's scope and returns the enclosing context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
