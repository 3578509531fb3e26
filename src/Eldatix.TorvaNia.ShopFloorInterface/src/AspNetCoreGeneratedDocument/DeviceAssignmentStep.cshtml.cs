/*
 * Renders the device assignment step of a flow as an HTML page driven by an AngularJS controller
 * referenced as $ctrl. ExecuteAsync writes the outer section, then emits the body inside a form
 * element processed by FormTagHelper and RenderAtEndOfFormTagHelper, with the body supplied as an
 * async delegate that runs only when its content is requested. Localized labels come from
 * ServerResources, and the keyboard button's title is written through the conditional attribute
 * calls so it can be left out. The form's name mainForm links the markup to the Confirm button,
 * which stays disabled while that AngularJS form is invalid.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    // The checksum attributes bind this class to its view and _ViewImports, Identifier gives the
    // view path it is looked up by, and CreateNewOnMetadataUpdate asks that a metadata update
    // replace the type.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"aabe7b07a991eedf8724d8eb1beb9ab414ac4c5c69b9343953c4080e2f206eeb", @"/Views/Assignments/DeviceAssignmentStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/DeviceAssignmentStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Assignments_DeviceAssignmentStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
object
#line default
#line hidden
#nullable disable
    >
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// The view activator fills each RazorInject property before ExecuteAsync runs; private
        /// setters keep page code from swapping them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<
#nullable restore
object
#line default
#line hidden
#nullable disable
        > Html { get; private set; }
        #line hidden
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Unlike the edit page, cg-busy here tracks only resourcePromise and there is no
            // promise-handler, so the page shows no load state of its own.
            WriteLiteral("\r\n<section name=\"assignmentDeviceStep\"\r\n         cg-busy=\"[$ctrl.resourcePromise]\"\r\n         class=\"module-page\">\r\n\r\n    ");
            // Begin opens a new tag helper scope for the form and makes its context current; the
            // lambda is the form body, executed later on demand.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "aabe7b07a991eedf8724d8eb1beb9ab414ac4c5c69b9343953c4080e2f206eeb4774", async() => {
                WriteLiteral(@"

        <div class=""flex-item fill module-page-box"">
            <div class=""flex-panel coldir h-auto"">
                <div class=""module-page-header"">
                    <div class=""page-label"">
                        <span>");
                #nullable restore
                // Write HTML-encodes the resource text, whereas WriteLiteral passes markup through
                // unchanged.
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.DeviceAssignment);

                #line default
                #line hidden
                #nullable disable
                // The info row appears when pickingQuantity != null or when a non-assembly item
                // has differing purchase and dispense units; AngularJS treats != as loose
                // inequality, so an undefined pickingQuantity hides the message just as null does.
                WriteLiteral(@"</span>
                        <span class=""sub-label"">{{ $ctrl.deviceInfo.name }}</span>

                        <div class=""description flex-panel autosize""
                             ng-if=""$ctrl.pickingQuantity != null || !$ctrl.deviceAssignment.item.isAssembly && $ctrl.deviceAssignment.item.units.purchaseUnit.id != $ctrl.deviceAssignment.item.units.dispenseUnit.id"">
                            <div class=""fa-solid fa-circle-info ssicon ssicon-messagebox-info""></div>
                            <div class=""flex-item vcenter pl-2"">
                                <div ng-if=""$ctrl.pickingQuantity != null"">{{ $ctrl.packageQuantityMessage }}</div>
                                <div ng-if=""!$ctrl.deviceAssignment.item.isAssembly && $ctrl.deviceAssignment.item.units.purchaseUnit.id != $ctrl.deviceAssignment.item.units.dispenseUnit.id"">
                                    <span>");
                #nullable restore
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PurchaseQuantity);

                #line default
                #line hidden
                #nullable disable
                // Shows the purchase package quantity and the same quantity divided by
                // conversionRatio in dispense units; a quantity of 20 with a ratio of 5 renders 20
                // = 4.
                WriteLiteral(@"</span>
                                    <span>{{ $ctrl.deviceAssignment.item.itemVendor.purchasePackageQuantity  }}</span>
                                    <unit value=""$ctrl.deviceAssignment.item.units.purchaseUnit"" format=""($1)""></unit>
                                    <span>=</span>
                                    <span>{{ $ctrl.deviceAssignment.item.itemVendor.purchasePackageQuantity / $ctrl.deviceAssignment.item.units.conversionRatio }}</span>
                                    <unit value=""$ctrl.deviceAssignment.item.units.dispenseUnit"" format=""($1)""></unit>
                                </div>
                            </div>                                
                        </div>
                    </div>
                    
                    <div class=""flex-item fill""></div>
                    <button class=""btn btn-flat btn-icon-small""
                            disable-focus
                            type=""button""");
                // BeginWriteAttribute starts a title attribute whose prefix and closing quote are
                // held back; the integers locate it in the view source, and the final 1 means a
                // single value part follows.
                BeginWriteAttribute("title", "\r\n                            title=\"", 2456, "\"", 2518, 1);
                #nullable restore
#line 36 "C:\_NETProjects\ShopFloor\Views\Assignments\DeviceAssignmentStep.cshtml"
// The false isLiteral flag makes the Keyboard resource text HTML-encoded; with a single value
// part, a null value suppresses the whole title attribute, prefix included.
WriteAttributeValue("", 2493, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Keyboard, 2493, 25, false);

                #line default
                #line hidden
                #nullable disable
                // EndWriteAttribute writes the closing quote unless the attribute was suppressed.
                EndWriteAttribute();
                // The keyboard button exists only when $ctrl.isInExternalShell is true and passes
                // the click event to onShowKeyboard.
                WriteLiteral(@"
                            ng-if=""$ctrl.isInExternalShell""
                            ng-click=""$ctrl.onShowKeyboard($event)"">
                        <span class=""fa-regular fa-keyboard ssicon ssicon-keyboard""></span>
                    </button>
                </div>

                <div class=""flex-item fill mt-5"">
                    <device-assignment preferences=""$ctrl.deviceAssignment""
                                       package-quantity=""$ctrl.pickingQuantity""
                                       class=""component""></device-assignment>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        ng-disabled=""mainForm.$invalid""
                        type=""submit""
                        auto-focus
                        ng-click=""$ctrl.onConfirm($ctrl.deviceAssignment);$event.");
                // Finishes the Confirm ng-click: after onConfirm receives the assignment,
                // preventDefault stops the submit button's default form submission.
                WriteLiteral("preventDefault();\">\r\n                    <span class=\"fa-solid fa-check ssicon ssicon-ok\"></span>\r\n                    ");
                #nullable restore
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

                #line default
                #line hidden
                #nullable disable
                WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    ");
            }
            );
            // Both helpers are created through the page's factory and registered on the form's
            // context before the runner executes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The name mainForm is what lets ng-disabled read mainForm.$invalid, so Confirm stays
            // disabled while any AngularJS validator on the form fails.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // An empty value buffer combined with Minimized style renders a bare novalidate,
            // switching off the browser's native validation popups.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Only when no tag helper set the content does SetOutputContentAsync run the body
            // delegate and use its output.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End closes the form scope and restores the enclosing context before the closing
            // section tag is written.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Current tag helper context; valid only between Begin and End.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access with the page's writing-scope callbacks, so tag helper bodies
        /// write into a buffer rather than straight to the response.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Shared across renders; these classes lay the form out as a vertical flex panel.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("form-horizontal flex-panel coldir"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
