/*
 * Renders the purchase-information edit page for a device assignment as HTML whose behaviour comes
 * from an AngularJS controller referenced as $ctrl, so the server emits only static markup,
 * binding expressions and localized labels. ExecuteAsync writes the outer section directly, then
 * wraps the page body in a form element handled by FormTagHelper and RenderAtEndOfFormTagHelper.
 * The body is handed to the tag helper scope manager as an async delegate and runs only when its
 * content is requested; the finished form is then written and the scope closed. The current
 * execution context and the lazily built scope manager are the state these steps share.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    // The checksum attributes tie this class to the view and the _ViewImports file it was built
    // from, the Identifier metadata carries the view path it is found under, and
    // CreateNewOnMetadataUpdate asks that a metadata update replace the type rather than patch it.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9f1329af6e2ba216188b855f333f16f089622b01c8848098cc25c29543a8a014", @"/Views/Assignments/Edit/Device.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/Edit/Device.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Assignments_Edit_Device : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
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
        /// Each RazorInject property is assigned by the view activator before ExecuteAsync runs;
        /// the private setters keep page code from replacing them.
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
            // WriteLiteral emits text unchanged, so the AngularJS attributes promise-handler and
            // cg-busy reach the browser verbatim.
            WriteLiteral("\r\n<section name=\"assignmentEditDevice\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.loadPromise, $ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    ");
            // Begin pushes a new execution context for the form element and makes it current; the
            // lambda holds the form's child content, which does not run here but only when a tag
            // helper or SetOutputContentAsync asks for it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "9f1329af6e2ba216188b855f333f16f089622b01c8848098cc25c29543a8a0144789", async() => {
                WriteLiteral(@"
        <div class=""flex-panel coldir"">
            <div class=""flex-item fill"">
                <div class=""flex-item-content"">
                    <div class=""flex-panel coldir module-page-box"">
                        <div class=""module-page-header"">
                            <div class=""page-label"">
                                <span>");
                #nullable restore
                // Write, unlike WriteLiteral, HTML-encodes the localized text, so a < or & in a
                // translation shows as text instead of markup.
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PurchaseInfoFor);

                #line default
                #line hidden
                #nullable disable
                // The info row shows when isPackageQuantityPicking is true or when the item is not
                // an assembly and its purchase and dispense units differ; && binds tighter than
                // ||, so an assembly with picking on still shows it, and each inner div repeats
                // one half of the test.
                WriteLiteral(@"</span>
                                <item-alias class=""sub-label"" item-identification=""$ctrl.moduleStore.item""></item-alias>
                                <div class=""description"">
                                    <span>{{$ctrl.deviceInfo.name}}</span>

                                    <div class=""flex-panel autosize mb-1""
                                         ng-if=""$ctrl.deviceInfo.isPackageQuantityPicking || !$ctrl.model.item.isAssembly && $ctrl.model.item.units.purchaseUnit.id != $ctrl.model.item.units.dispenseUnit.id"">
                                        <span class=""fa-solid fa-circle-info ssicon ssicon-messagebox-info""></span>
                                        <div class=""flex-item vcenter pl-2"">
                                            <div ng-if=""$ctrl.deviceInfo.isPackageQuantityPicking"">{{ $ctrl.packageQuantityMessage }}</div>
                                            <div ng-if=""!$ctrl.model.item.isAssembly && $ctrl.model.item.units.purchaseUnit.id != $ctrl.m");
                // This literal finishes the ng-if expression begun in the previous call; the split
                // does not change the emitted HTML.
                WriteLiteral("odel.item.units.dispenseUnit.id\">\r\n                                                <span>");
                #nullable restore
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PurchaseQuantity);

                #line default
                #line hidden
                #nullable disable
                // The row shows the purchase package quantity in purchase units and, after the
                // equals sign, that quantity divided by conversionRatio in dispense units: a
                // quantity of 12 with a ratio of 4 reads 12 = 3.
                WriteLiteral(@"</span>
                                                <span>{{ $ctrl.model.item.itemVendor.purchasePackageQuantity }}</span>
                                                <unit value=""$ctrl.model.item.units.purchaseUnit"" format=""($1)""></unit>
                                                <span>=</span>
                                                <span>{{ $ctrl.model.item.itemVendor.purchasePackageQuantity / $ctrl.model.item.units.conversionRatio }}</span>
                                                <unit value=""$ctrl.model.item.units.dispenseUnit"" format=""($1)""></unit>
                                            </div>
                                        </div>
                                    </div>                                      
                                </div>
                            </div>
                        </div>

                        <div class=""flex-item fill mt-5"">
                            <device-assignment preferences=""$ctrl.model""
   ");
                // The device-assignment component is bound to the same $ctrl.model the header
                // reads and to pickingQuantity as its package quantity.
                WriteLiteral(@"                                            package-quantity=""$ctrl.pickingQuantity""
                                               class=""component""></device-assignment>
                        </div>
                    </div>
                </div>
            </div>

            <div class=""footer"">
                <div class=""footer-toolbar"">
                    <button class=""btn btn-navigation""
                            type=""button""
                            ng-click=""$ctrl.close()"">
                        <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>");
                #nullable restore
                // Cancel is type button, so pressing it never submits the form; it only calls
                // $ctrl.close.
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

                #line default
                #line hidden
                #nullable disable
                // Save passes mainForm, the AngularJS form controller published on the scope under
                // the name attribute added below; renaming either side breaks the reference.
                WriteLiteral(@"
                    </button>
                    <div class=""flex-item fill""></div>
                    <button class=""btn btn-navigation""
                            auto-focus
                            type=""submit""
                            ng-click=""$ctrl.save(mainForm)"">
                        <span class=""fa-regular fa-floppy-disk ssicon ssicon-save""></span>");
                #nullable restore
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Save);

                #line default
                #line hidden
                #nullable disable
                WriteLiteral(@"
                    </button>
                </div>
            </div>
        </div>
    ");
            }
            );
            // CreateTagHelper obtains each helper through the page's tag helper factory, and Add
            // registers it on the current context so the runner processes it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The static name and class attributes are HtmlString values, so they are written
            // without further encoding.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // The captured buffer is empty because novalidate has no value; adding it as Minimized
            // renders the bare attribute, which turns off the browser's own constraint validation
            // on submit.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no tag helper replaced the content, SetOutputContentAsync runs the child delegate
            // and uses its result; otherwise the content a helper set is kept.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writing the output emits the start tag with its merged attributes, the content and
            // the end tag into the page.
            Write(__tagHelperExecutionContext.Output);
            // End pops this form's scope and makes the enclosing context current again, so later
            // output is not attached to the form.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by Begin and restored by End, so it is only meaningful between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner per page instance, reused for every tag helper element it renders.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first access and then reused; it receives the page's Start and
        /// EndTagHelperWritingScope so child content is buffered while a tag helper element is
        /// open.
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
        /// <summary>
        /// Shared by every render; the name mainForm is the key under which AngularJS publishes the
        /// form controller that Save passes to $ctrl.save.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("stretch-vertically"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
