/*
 * Renders a modal dialog for editing four tray margins, with its whole body wrapped in an MVC form
 * tag helper. ExecuteAsync opens a tag helper context for the form and hands it the body as an
 * async delegate, which writes fixed markup interleaved with HTML-encoded strings from
 * Resources.ServerResources. Once the form and render-at-end-of-form helpers and the form's
 * attributes are attached, the runner processes them. The body is rendered only if no helper has
 * already set content, and the result is written before the context is closed. In the browser,
 * AngularJS binds the markup to a controller that supplies margin, max, options.tray,
 * onMarginChange, cancel and onConfirm.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line hidden
    using System;
    using System.Runtime.Loader;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,8)-(2,10) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources; 

#line default
#line hidden
#nullable disable
    
    #nullable restore
#line (4,11)-(5,78) "/Views/_ViewImports.cshtml"
 using Microsoft.AspNetCore.Razor; 
 using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
#nullable disable
    // SHA-256 hashes of this view's source and of the shared imports file, which the Razor hosting
    // layer can compare to tell whether either source changed; the imports hash is identical in
    // all three views because they share that file.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"4f4256e3d7bd9bab626380ea8855e16a2ca2f125e6aee012d5c813cdd91618f2", @"/Views/VendingVerticalMachine/GridMarginDialog.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/GridMarginDialog.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_VendingVerticalMachine_GridMarginDialog : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// Built once for the type and shared by every render, since it holds only constant text. A
        /// form named gridMarginForm makes AngularJS publish its form controller on the scope under
        /// that name, which the confirm button reads as gridMarginForm.$invalid and passes to
        /// $ctrl.onConfirm, so a rename here must be matched in both places.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("gridMarginForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0169
        /// <summary>
        /// Receives whatever is captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute; for novalidate nothing is written between the two calls.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Points at the context of the element being rendered; Begin sets it and the value
        /// returned by End replaces it once the form is finished.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Created on first access so that the scope manager is bound to this page
                // instance's StartTagHelperWritingScope and EndTagHelperWritingScope, which
                // redirect writes into a buffer while a helper's child content renders.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// A fresh instance of each form helper is created on every render through CreateTagHelper
        /// and then added to the context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in document order. Only this method awaits anything, and the body
        /// delegate awaits nothing, so warning 1998 is switched off around it.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Begin pushes a context for a form element written with both a start and an end tag,
            // and the long string is its identifier argument. The lambda does not run here: it is
            // stored as the element's child content and runs only when that content is requested
            // near the end of this method.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "4f4256e3d7bd9bab626380ea8855e16a2ca2f125e6aee012d5c813cdd91618f24323", async() => {
                WriteLiteral("\r\n    <div class=\"modal-header\">\r\n        <h3 class=\"modal-title\">");
#nullable restore
#line (8,33)-(8,97) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                                                                // Write HTML-encodes the resource string, so markup
                                                                // characters in a translated title appear as text
                                                                // instead of being parsed.
                                                                Write(Resources.ServerResources.SetTrayMargins);

#line default
#line hidden
#nullable disable
#nullable restore
#line (8,97)-(15,32) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                                                                            WriteLiteral(@"</h3>
    </div>

    <div class=""modal-body"">
        <div class=""section-header no-border"">
            <div  class=""flat-line description"">
                <span class=""fa-solid fa-circle-info ssicon ssicon-messagebox-info""></span>
                <span class=""small-text"">");
                Write(Resources.ServerResources.SetTrayMarginsInfo);

#line default
#line hidden
#nullable disable
#nullable restore
#line (19,43)-(23,20) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                WriteLiteral(@"</span>
            </div>        
        </div>

        <div class=""form-group-separator text-center"">
            <div class=""d-inline-block"">
                <label for=""rearMargin""
                    class=""control-label"">");
                Write(Resources.ServerResources.TrayRearMargin);

#line default
#line hidden
#nullable disable
#nullable restore
#line (24,44)-(31,57) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // The rear spinner edits margin.top, and its upper limit is the current value plus
                // the amount by which max.height exceeds margin.height. For example, margin.top
                // 10, max.height 100 and margin.height 80 give 10 + 100 - 80 = 30. Every change
                // calls onMarginChange, and required makes an empty value invalidate the form.
                WriteLiteral(@"</label>
                <div class=""qty-spinner-container m-auto"">                
                    <number-spinner id=""rearMargin""
                                    ng-model=""$ctrl.margin.top""
                                    ng-change=""$ctrl.onMarginChange()""
                                    min-value=""0""
                                    max-value=""$ctrl.margin.top + $ctrl.max.height - $ctrl.margin.height""
                                    decimal-places=""0""
                                    required
                                    class=""component required spinner""></number-spinner>
                    <div class=""text-center"">
                        ");
                Write(Resources.ServerResources.TrayMarginUnit);

#line default
#line hidden
#nullable disable
#nullable restore
#line (37,27)-(52,28) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                WriteLiteral(@" <span class=""font-size-small""></span>
                    </div>
                </div>
            </div>
        </div>

        <div class=""d-flex justify-content-between form-group-separator"">

            <div class=""d-inline-block"">
                <label for=""leftMargin""
                    class=""control-label"">");
                Write(Resources.ServerResources.TrayLeftMargin);

#line default
#line hidden
#nullable disable
#nullable restore
#line (57,44)-(64,57) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // The left spinner applies the same rule against width: margin.left + max.width -
                // margin.width, so 5 + 60 - 50 gives a cap of 15.
                WriteLiteral(@"</label>
                <div class=""qty-spinner-container m-auto"">                
                    <number-spinner id=""leftMargin""
                                    ng-model=""$ctrl.margin.left""
                                    ng-change=""$ctrl.onMarginChange()""
                                    min-value=""0""
                                    max-value=""$ctrl.margin.left + $ctrl.max.width - $ctrl.margin.width""
                                    decimal-places=""0""
                                    required
                                    class=""component required spinner""></number-spinner>
                    <div class=""text-center"">
                        ");
                Write(Resources.ServerResources.TrayMarginUnit);

#line default
#line hidden
#nullable disable
#nullable restore
#line (70,27)-(83,50) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // tray-margin-view sits between the left and right spinners and receives the same
                // $ctrl.margin object that the spinners write to, along with options.tray.
                WriteLiteral(@" <span class=""font-size-small""></span>
                    </div>
                </div>
            </div>

            <div class=""flex-fill position-relative m-3"">
                <tray-margin-view class=""component fill"" margin=""$ctrl.margin"" tray=""$ctrl.options.tray""></tray-margin-view>
            </div>

            <div class=""d-inline-block"">
                <label for=""rightMargin""
                    class=""control-label"">");
                Write(Resources.ServerResources.TrayRightMargin);

#line default
#line hidden
#nullable disable
#nullable restore
#line (84,45)-(91,57) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                WriteLiteral(@"</label>
                <div class=""qty-spinner-container m-auto"">                
                    <number-spinner id=""rightMargin""
                                    ng-model=""$ctrl.margin.right""
                                    ng-change=""$ctrl.onMarginChange()""
                                    min-value=""0""
                                    max-value=""$ctrl.margin.right + $ctrl.max.width - $ctrl.margin.width""
                                    decimal-places=""0""
                                    required
                                    class=""component required spinner""></number-spinner>
                    <div class=""text-center"">
                        ");
                Write(Resources.ServerResources.TrayMarginUnit);

#line default
#line hidden
#nullable disable
#nullable restore
#line (97,27)-(112,28) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                WriteLiteral(@" <span class=""font-size-small""></span>
                    </div>
                </div>
            </div>
        </div>


        <div class=""form-group-separator text-center"">
            <div class=""d-inline-block"">
                <label for=""frontMargin""
                    class=""control-label"">");
                Write(Resources.ServerResources.TrayFrontMargin);

#line default
#line hidden
#nullable disable
#nullable restore
#line (117,44)-(124,57) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // The front spinner edits margin.bottom and is capped against height like the rear
                // one. Rear and front therefore map to top and bottom, while left and right map to
                // the horizontal edges.
                WriteLiteral(@"</label>
                <div class=""qty-spinner-container m-auto"">                
                    <number-spinner id=""frontMargin""
                                    ng-model=""$ctrl.margin.bottom""
                                    ng-change=""$ctrl.onMarginChange()""
                                    min-value=""0""
                                    max-value=""$ctrl.margin.bottom + $ctrl.max.height - $ctrl.margin.height""
                                    decimal-places=""0""
                                    required
                                    class=""component required spinner""></number-spinner>
                    <div class=""text-center"">
                        ");
                Write(Resources.ServerResources.TrayMarginUnit);

#line default
#line hidden
#nullable disable
#nullable restore
#line (130,27)-(143,32) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // type=button keeps Cancel from submitting the form; it only calls $ctrl.cancel().
                WriteLiteral(@" <span class=""font-size-small""></span>
                    </div>
                </div>
            </div>
        </div>

    </div>

    <div class=""modal-footer clearfix"">
        <div class=""pull-left"">        
            <button class=""btn btn-default""
                    type=""button""
                    ng-click=""$ctrl.cancel()"">
                <span>");
                Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
#nullable restore
#line (150,23)-(162,28) "/Views/VendingVerticalMachine/GridMarginDialog.cshtml"
                // Confirm stays disabled while gridMarginForm is $invalid, for instance when a
                // required spinner is empty, and it passes the form controller to onConfirm.
                WriteLiteral(@"</span>
            </button>
        </div>

        <button class=""btn btn-primary-inline""
                ng-disabled=""gridMarginForm.$invalid""
                ng-click=""$ctrl.onConfirm(gridMarginForm)"">
            <span class=""fa-solid fa-check ssicon ssicon-confirm""></span>
            <span>");
                Write(Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
                // This ends the body delegate; the closing form tag comes from the tag helper
                // output, not from this text.
                WriteLiteral("</span>\r\n        </button>\r\n    </div>\r\n");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // Because nothing is captured between begin and end and the attribute is added in
            // Minimized style, the tag receives the bare word novalidate. That turns off the
            // browser's own validation, leaving validity to the AngularJS form state.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper modified the content, SetOutputContentAsync runs the body delegate
            // passed to Begin and uses its result, and this is the point where the dialog markup
            // is actually produced.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // After the finished form element is written, End restores the enclosing context;
            // Begin and End must stay paired or a later helper would attach to the wrong scope.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator fills these in before ExecuteAsync runs; Html is used above for
        /// Html.Raw in the novalidate step.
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
