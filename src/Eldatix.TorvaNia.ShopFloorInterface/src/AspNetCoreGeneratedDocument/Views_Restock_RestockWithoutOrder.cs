/*
 * Renders the restock-without-order page as HTML: a section wrapping a form named mainForm. In the
 * form the operator sets a whole-number quantity, picks a condition for durable items, browses
 * item pictures, drawings and info in tabs, and then cancels or confirms. The server adds only
 * fixed markup and localized labels from ServerResources; every ng-, uib- and custom element is
 * left for AngularJS to bind to $ctrl in the browser. The form goes through the tag-helper
 * pipeline: ExecuteAsync opens a scope with the form body as a delegate, attaches two helpers and
 * the static attributes, runs them, writes their output and closes the scope.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    #line hidden
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"b488b5b78bd6fe0730b098a7ab1941aade27bc74cf6e6656e9be6c87a77edefc", @"/Views/Restock/RestockWithoutOrder.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/RestockWithoutOrder.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Restock_RestockWithoutOrder : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// Static, so one instance is shared by every render of the page. The Confirm button's
        /// ng-disabled="mainForm.$invalid" reads this name, because AngularJS publishes a named
        /// form's controller on the scope under that name. Renaming one without the other leaves
        /// Confirm enabled whatever the form's validity.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Layout classes for the form; wrapping them in HtmlString means the value is written as
        /// given and not HTML-encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("flex-panel coldir form-horizontal"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Context of the tag-helper element being processed. Begin sets it and End resets it
        /// around the single form element, so it only has meaning between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Receives the captured value of the novalidate attribute between
        /// BeginWriteTagHelperAttribute and EndWriteTagHelperAttribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Scope manager created on first access and kept in the backing field. It is given the
        /// page's StartTagHelperWritingScope and EndTagHelperWritingScope, so a helper's child
        /// content is captured into a buffer instead of going straight to the page output.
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
        /// Assigned in ExecuteAsync through CreateTagHelper, which activates the helper for the
        /// current view before it is added to the execution context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Sits on the same form element and writes any content queued for the end of the form just
        /// before the form's closing tag.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page from top to bottom. The only awaited steps are the helper run and the
        /// content fill for the form, so the section's opening markup is already written when the
        /// helpers execute.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (9,2)-(67,12) "/Views/Restock/RestockWithoutOrder.cshtml"
// The outer section lies outside the form scope. Its promise-handler and cg-busy attributes, bound
// to $ctrl.loadPromise and $ctrl.resourcePromise, are copied as they stand and are never seen by
// the form helpers.
WriteLiteral(@"
<section name=""restockWithoutOrder"" 
    class=""module-page""
    promise-handler=""{error:$ctrl.loadPromise}""
    cg-busy=""[$ctrl.loadPromise, $ctrl.resourcePromise]"" novalidate>

    ");
            // Opens the form's execution context. The async lambda is the form body and does not
            // run here. It runs only when a helper asks for child content or when
            // SetOutputContentAsync fills the content further down, so everything it writes
            // becomes the form's captured content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "b488b5b78bd6fe0730b098a7ab1941aade27bc74cf6e6656e9be6c87a77edefc4812", async() => {
                WriteLiteral(@"
        <div class=""flex-item fill module-page-box"">
            <div class=""flex-panel coldir"">
                <div class=""module-page-header"">
                    <div class=""page-label"">
                        <span>");
#nullable restore
#line (19,32)-(19,96) "/Views/Restock/RestockWithoutOrder.cshtml"
            // Write(object) HTML-encodes the resource string, so a label containing < or & is
            // shown as text rather than parsed as markup.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectQuantity);

#line default
#line hidden
#nullable disable
            // The label's for attribute targets the spinner id quantity, while data-for names the
            // unit element id quantityUnit; both must stay in step with those ids.
            WriteLiteral("</span>\r\n                    </div>\r\n                </div>\r\n\r\n                <div class=\"flex-item fill\">\r\n                    <div class=\"flex-item-content row\">\r\n                        <div class=\"col-sm-4 col-sm-push-8 row-sm-10\">\r\n                            <div class=\"form-group\">\r\n                                <div class=\"col-xs-12\">\r\n                                    <label class=\"control-label text-label font-bold\" \r\n                                            data-for=\"quantityUnit\"\r\n                                            for=\"quantity\">\r\n                                            ");
#nullable restore
#line (29,44)-(29,114) "/Views/Restock/RestockWithoutOrder.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectQuantityForRestock);

#line default
#line hidden
#nullable disable
            // The spinner has min-value 1 and decimal-places 0, so the client offers whole
            // quantities from 1 up, bound to $ctrl.model.quantity. This literal ends inside an
            // attribute at unitOfMea and the next one continues it, so together they form
            // unitOfMeasure and nothing may be written between them.
            WriteLiteral(@"
                                    </label>
                                </div>                
                            </div>

                            <div class=""form-group"">
                                <div class=""col-xs-12"">
                                    <div class=""qty-spinner-container"">
                                        <number-spinner id=""quantity""
                                                        name=""quantity""
                                                        ng-model=""$ctrl.model.quantity""                                                         
                                                        class=""spinner component""
                                                        min-value=""1""
                                                        decimal-places=""0""></number-spinner>
                                        <div class=""text-center"">
                                            <unit id=""quantityUnit"" class=""unit"" value=""$ctrl.model.unitOfMea");
            // The condition group appears only when $ctrl.model.isDurable is truthy. Inside it,
            // the ng-if on $ctrl.model.isSerialized lets at most one of two option lists exist at
            // a time, so both can share the id and name selectCondition.
            WriteLiteral(@"sure""></unit>
                                        </div>
                                    </div>
                                </div>
                            </div>

                            <div class=""form-group mt-3""
                                ng-if=""$ctrl.model.isDurable"">
                                <div class=""col-xs-12"">
                                    <label for=""selectCondition""
                                        class=""control-label font-bold"">");
#nullable restore
#line (60,76)-(60,141) "/Views/Restock/RestockWithoutOrder.cshtml"
                                                                 Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectCondition);

#line default
#line hidden
#nullable disable
            // Serialized items bind the choice to $ctrl.instanceStatus rather than to the model,
            // with each item's value given as the client expression
            // SerializedItemInstanceStatus[status.id]. The required attribute keeps mainForm
            // invalid, and Confirm disabled, until a status is chosen.
            WriteLiteral(@"</label>
                                </div>  

                                <div class=""col-xs-10""
                                     ng-if=""$ctrl.model.isSerialized"">
                                    <option-list id=""selectCondition""
                                            name=""selectCondition""
                                            class=""location-rule-control""
                                            orientation=""vertical""
                                            value-prop=""name""
                                            required=""required""
                                            ng-model=""$ctrl.instanceStatus"">
                                        <option-list-item ng-repeat=""status in $ctrl.instanceStatuses"" value=""SerializedItemInstanceStatus[status.id]"">{{ status.name }}</option-list-item>
                                    </option-list>
                                </div>

                                <div class=""col-xs-10""
                     ");
            // Non-serialized durable items bind $ctrl.model.rule to an entry from
            // $ctrl.locationRules, with track-by set to id. This list is also required, so the
            // same validity gate applies.
            WriteLiteral(@"                 ng-if=""!$ctrl.model.isSerialized"">
                                    <option-list id=""selectCondition""
                                            name=""selectCondition""
                                            class=""location-rule-control""
                                            orientation=""vertical""
                                            value-prop=""name""
                                            required=""required""
                                            ng-model=""$ctrl.model.rule"">
                                        <option-list-item ng-repeat=""rule in $ctrl.locationRules"" value=""rule"" track-by=""id"">{{ rule.name }}</option-list-item>
                                    </option-list>
                                </div>
                            </div>
                        </div>

                        <div class=""col-sm-8 col-sm-pull-4 row-sm-10"">
                            <div class=""flex-panel coldir"">
                              ");
            // The left column shows item identification bound to the whole $ctrl.model, and the
            // tabset's active tab is bound to $ctrl.activePageIndex.
            WriteLiteral(@"  <div class=""content-padding-down"">
                                    <item-identification class=""component"" value=""$ctrl.model""></item-identification>
                                </div>

                                <div class=""flex-item fill"">
                                    <div class=""tabset-sm-fill"">
                                        <uib-tabset class=""tabset""
                                                    active=""$ctrl.activePageIndex""
                                                    type=""pills"">

                                            <uib-tab ng-if=""$ctrl.documents.image""");
            // The heading is written in pieces so its localized value is encoded inside the
            // quotes. The prefix heading=" (10 characters) starts at 5498 in the Razor view, so
            // the value starts at 5498 + 10 = 5508. It runs 32 characters, which puts the closing
            // quote at 5508 + 32 = 5540; the trailing 1 is the number of value parts.
            BeginWriteAttribute("heading", " heading=\"", 5498, "\"", 5540, 1);
#nullable restore
#line (103,102)-(103,103) "/Views/Restock/RestockWithoutOrder.cshtml"
// isLiteral false makes the resource value HTML-encoded inside the attribute; this tab exists only
// while $ctrl.documents.image is truthy.
WriteAttributeValue("", 5508, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemPicture, 5508, 32, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote. Each BeginWriteAttribute is paired with this call before
            // the next literal, so the quote lands directly after the value.
            EndWriteAttribute();
            WriteLiteral(" index=\"0\">\r\n                                                <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.image\"></document-viewer>\r\n                                            </uib-tab>\r\n\r\n                                            <uib-tab ng-if=\"$ctrl.documents.drawing\"");
            // Same layout for the drawing tab: 5858 + 10 = 5868 for the value start and 5868 + 24
            // = 5892 for the closing quote.
            BeginWriteAttribute("heading", " heading=\"", 5858, "\"", 5892, 1);
#nullable restore
#line (106,105)-(106,106) "/Views/Restock/RestockWithoutOrder.cshtml"
WriteAttributeValue("", 5868, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Drawing, 5868, 24, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Past this point comes the info tab. It has no ng-if, so it is always present, and it
            // uses index 3.
            WriteLiteral(" index=\"1\">\r\n                                                <document-viewer class=\"component fill content-padding-down\" document=\"$ctrl.documents.drawing\"></document-viewer>\r\n                                            </uib-tab>\r\n\r\n                                            <uib-tab");
            BeginWriteAttribute("heading", " heading=\"", 6180, "\"", 6219, 1);
#nullable restore
#line (109,56)-(109,57) "/Views/Restock/RestockWithoutOrder.cshtml"
WriteAttributeValue("", 6190, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowItemInfo, 6190, 29, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The Documents button is offered whenever $ctrl.documents is truthy, independent of
            // whether the image or drawing tab is shown.
            WriteLiteral(@" index=""3"">
                                                <item-info
                                                        class=""component fill scroll-vertically"" value=""$ctrl.model""></item-info>                             
                                            </uib-tab>
                                        </uib-tabset>                                   
                                    </div>
                                </div>

                                <div class=""flex-item noshrink"">
                                    <div class=""footer-toolbar"">
                                        <button type=""button""
                                                ng-if=""$ctrl.documents""
                                                ng-click=""$ctrl.showDocuments()""
                                                class=""btn btn-default btn-touch btn-info"">
                                            <span class=""fa-solid fa-file ssicon ssicon-documents""></span>
        ");
            // Whitespace-only literal that keeps the indentation before the encoded Documents
            // label.
            WriteLiteral("                                    ");
#nullable restore
#line (120,41)-(120,102) "/Views/Restock/RestockWithoutOrder.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Documents);

#line default
#line hidden
#nullable disable
            // The footer is inside the form but outside the page box. Cancel is type button and
            // only calls $ctrl.onCancel().
            WriteLiteral(@"
                                        </button>                            
                                    </div>
                                </div>                                 
                            </div>
                        </div>
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.onCancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (137,87)-(137,139) "/Views/Restock/RestockWithoutOrder.cshtml"
                                                                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Confirm is the only control wired to $ctrl.onRestock(). It stays disabled while
            // mainForm.$invalid, which covers the required condition lists above.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        ng-disabled=""mainForm.$invalid""
                        ng-click=""$ctrl.onRestock()"">
                    <span class=""fa-solid fa-arrow-right ssicon ssicon-restock""></span> ");
#nullable restore
#line (142,88)-(142,140) "/Views/Restock/RestockWithoutOrder.cshtml"
                                                                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes the body delegate. The form's own closing tag comes from the helper output,
            // not from this literal.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    ");
            }
            );
            // Helpers must be added to the context after Begin and before RunAsync, because the
            // runner only processes helpers already present in the context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The static name and class attributes are added as plain HTML attributes, which the
            // helpers can read and which are copied to the output tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Nothing is written between these two calls. With the Minimized style only the bare
            // attribute name novalidate is emitted, which stops the browser's own constraint
            // checks from blocking the form.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs Init and then ProcessAsync of each added helper against the shared context and
            // its output.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no helper has set the content, SetOutputContentAsync runs the body delegate
            // passed to Begin to fill it. If a helper already produced content, this step is
            // skipped.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the form's start tag, attributes, body and end tag as the helpers left them.
            Write(__tagHelperExecutionContext.Output);
            // End pops this context and returns the enclosing one, which is null here because the
            // form is not nested inside another helper.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // The section's closing tag is written after the form scope has ended.
            WriteLiteral("\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the page activator before ExecuteAsync runs.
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
        /// Html supplies Html.Raw for the novalidate attribute value above.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        /// <summary>
        /// One runner per page instance, used by the single RunAsync call in ExecuteAsync.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
