/*
 * Renders a modal dialog in which the user picks how much of one item to take, with the whole
 * dialog wrapped in a form tag helper. ExecuteAsync opens a tag helper scope for the form and
 * attaches the form and end-of-form tag helpers plus fixed attributes. It runs those helpers, and
 * only then has the child-content callback write the form body. The body is literal HTML with
 * AngularJS bindings to a client controller exposed as $ctrl, and the only server-side values are
 * localized captions from ServerResources. Quantity validation and the enabling of the confirm
 * buttons happen in the browser, not here.
 */
namespace AspNetCoreGeneratedDocument
{
    #line 1 "Views/ItemRelation/ItemQuantityDlg.cshtml"
    using System;
    
    #line default
    #line hidden
    #nullable restore
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable restore
#line 3 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable restore
#line 4 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.SystemTest;

#line default
#line hidden
#nullable restore
#line 5 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable restore
#line 6 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable restore
#line 7 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models.Lists;

#line default
#line hidden
#nullable restore
#line 8 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Filters;

#line default
#line hidden
#nullable restore
#line 9 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers;

#line default
#line hidden
#nullable restore
#line 10 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Settings;

#line default
#line hidden
#nullable restore
#line 11 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Admin;

#line default
#line hidden
#nullable restore
#line 12 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Demo;

#line default
#line hidden
#nullable restore
#line 13 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable restore
#line 14 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable restore
#line 15 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Localization;

#line default
#line hidden
#nullable restore
#line 16 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable restore
#line 17 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
#nullable restore
#line 18 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable restore
#line 19 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden
#nullable restore
#line 20 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable restore
#line 21 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
#line 22 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.RateLimiting;

#line default
#line hidden
#nullable restore
    #nullable restore
    #line 5 "Views/ItemRelation/ItemQuantityDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
    #line 4 "Views/ItemRelation/ItemQuantityDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Services;

#line default
#line hidden
#nullable restore
    #line 3 "Views/ItemRelation/ItemQuantityDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Navigation.Items;

#line default
#line hidden
#nullable restore
    #line 2 "Views/ItemRelation/ItemQuantityDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Domains;

#line default
#line hidden
#nullable restore
    #line 1 "Views/ItemRelation/ItemQuantityDlg.cshtml"
using Eldatix.TorvaNia.Core;

#line default
#line hidden
#nullable restore
    // Pairs a SHA-256 checksum with the path of this dialog's .cshtml source. The next attribute
    // does the same for the shared _ViewImports file, whose using directives this page also takes
    // in.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"0122a934d0377f24c50040df81a5670ab5cdba2f4b30f0843acffa4120329633", @"/Views/ItemRelation/ItemQuantityDlg.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/ItemQuantityDlg.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_ItemRelation_ItemQuantityDlg : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// Static and immutable, so every instance of the page shares it. It names the form
        /// itemsQuantityDlgForm, which is the name the confirm buttons test in
        /// ng-disabled="itemsQuantityDlgForm.$invalid". Renaming one without the other leaves those
        /// buttons with nothing to check.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("itemsQuantityDlgForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// HtmlString marks the value as already encoded, so it is written into the form element as
        /// given.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("form-horizontal"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Binds the client's busy overlay to $ctrl.loadPromise. The server emits only the text.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("cg-busy", new global::Microsoft.AspNetCore.Html.HtmlString("[$ctrl.loadPromise]"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Context of the form tag helper being processed. ExecuteAsync sets it with Begin and
        /// replaces it with End, so it is meaningful only between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs every tag helper added to a context before that context's output is written.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Receives whatever is captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute, before the text is handed to AddHtmlAttribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the scope manager below. It stays null until that property is first
        /// read.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built from the page's own StartTagHelperWritingScope and EndTagHelperWritingScope. This
        /// is how the form's child content is buffered by this page instead of going straight to
        /// the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // The first read creates the manager, and later reads in the same page instance
                // reuse it.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Set per request in ExecuteAsync through CreateTagHelper. Once added to the context, the
        /// runner processes it together with the end-of-form helper.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Paired with the form tag helper on the same element, so whatever that helper emits lands
        /// at the end of the form body.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole dialog, and the order of steps matters. Begin must come before the
        /// helpers and attributes are added, and RunAsync must finish before the output is written.
        /// End must come after Write so the scope stack stays balanced for any enclosing content.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Newline that precedes the form element in the source text.
            WriteLiteral("\r\n");
            // Opens the form scope. The lambda is the form's child content: it does not run here,
            // but later, when SetOutputContentAsync or a tag helper asks for the content. The long
            // string identifies this tag helper occurrence within the page.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "0122a934d0377f24c50040df81a5670ab5cdba2f4b30f0843acffa41203296334968", async() => {
                // Opens the modal header. The title text is the localized SelectQuantity caption.
                WriteLiteral("\r\n    <div class=\"modal-header\">\r\n        <h3 class=\"modal-title\">");
                #nullable restore
#line 8 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                             // Write HTML-encodes the string, so a resource containing < or &
                             // appears as text, not markup.
                             Write(ServerResources.SelectQuantity);

#line default
#line hidden
#nullable disable
                // The left column shows the item with its thumbnail, and the right column lists
                // its quantities. The label's for="quantity" targets the spinner further down by
                // its id.
                WriteLiteral("</h3>\r\n    </div>\r\n    <div class=\"modal-body modal-body-min-height\">\r\n        <div class=\"row\">\r\n            <div class=\"col-md-7\">\r\n                <item-with-thumbnail item=\"$ctrl.itemQuantity\"\r\n                                     class=\"component fill\"></item-with-thumbnail>\r\n            </div>\r\n\r\n            <div class=\"col-md-5\">\r\n                <div class=\"form-group-separator\">\r\n                    <label class=\"control-label control-label-big font-bold\"                     \r\n                           for=\"quantity\"\r\n                           data-for=\"unitOfMeasure\">");
                #nullable restore
#line 18 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                                                                                                                                              Write(ServerResources.SelectQuantityToPick);

#line default
#line hidden
#nullable disable
                // The {{ }} expressions pass through as literal text for AngularJS to fill in.
                // totalQuantity shown here is also the spinner's max-value, so the number the user
                // sees as available is the upper bound.
                WriteLiteral("</label>\r\n\r\n                    <div>\r\n                        <span id=\"totalQty\">{{$ctrl.itemQuantity.totalQuantity}}</span>\r\n                        <span class=\"text-label\" data-for=\"totalQty\">");
                #nullable restore
#line 21 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                                                Write(ServerResources.Available);

#line default
#line hidden
#nullable disable
                // Shows packageQuantity next to its localized caption.
                WriteLiteral("</span>\r\n                    </div>\r\n                    <div>\r\n                        <span id=\"itemPackageQty\">{{$ctrl.itemQuantity.packageQuantity }}</span>\r\n                        <span class=\"text-label\" data-for=\"itemPackageQty\">");
                #nullable restore
#line 24 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                                                       Write(ServerResources.QuantityPerDispensePackage);

#line default
#line hidden
#nullable disable
                // ng-if keeps the price block only when all three flags are truthy: canSeePrice,
                // deviceInfo.showPrices and IsPriceAvailable. If any of them is falsy, the block
                // is left out of the page.
                WriteLiteral("</span>\r\n                    </div>\r\n\r\n                    <div ng-if=\"$ctrl.canSeePrice && $ctrl.deviceInfo.showPrices && $ctrl.IsPriceAvailable\">\r\n                        <span>\r\n                            <span class=\"text-label\" data-for=\"pricePerPiece\">");
                #nullable restore
#line 28 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                                                        Write(ServerResources.Price);

#line default
#line hidden
#nullable disable
                // The spinner steps by stepQuantityValue, and that same value is its minimum. It
                // is disabled unless isChangeOfQuantityAllowed is truthy. Example with a step of 5
                // and totalQuantity 23: the accepted values are 5, 10, 15 and 20. A value of 25
                // exceeds max-value, and 23 fails the validator because 23 % 5 is 3.
                // decimal-places 0 keeps entries whole.
                WriteLiteral(@"</span>
                            <unit-per value=""$ctrl.itemQuantity.unitOfMeasure"" />:
                            <currency-format id=""pricePerPeice"" value=""$ctrl.pricePerType""></currency-format>
                        </span>
                    </div>
                </div>

                <div class=""form-group"">
                    <div class=""col-xs-12"">
                        <div class=""qty-spinner-container"">                
                            <number-spinner id=""quantity""
                                            class=""component spinner""
                                            ng-disabled=""!$ctrl.isChangeOfQuantityAllowed""
                                            default-value=""0""
                                            decimal-places=""0""
                                            min-value=""$ctrl.stepQuantityValue""
                                            spin-value=""$ctrl.stepQuantityValue""
                                            exp");
                // The attribute name expression-validator is split across this call and the one
                // before it. Consecutive WriteLiteral calls append to the same output, so it still
                // renders whole. The validator passes null, so an empty spinner is not flagged by
                // this rule alone. The deps attribute re-checks the value whenever
                // stepQuantityValue changes.
                WriteLiteral(@"ression-validator=""value == null || value % $ctrl.stepQuantityValue == 0""
                                            expression-validator-deps=""$ctrl.stepQuantityValue""
                                            ng-model=""$ctrl.itemQuantity.quantity""
                                            max-value=""$ctrl.itemQuantity.totalQuantity"">
                            </number-spinner>
                            <div class=""text-center"">
                                <unit class=""unit"" id=""unitOfMeasure"" value=""$ctrl.itemQuantity.unitOfMeasure""></unit>
                            </div>
                        </div>
                    </div>
                </div>

                <div class=""form-group mb-0""
                    ng-if=""$ctrl.canOverridePickRules && $ctrl.itemQuantity.isDurable"">
                    <label class=""col-xs-12 control-label font-bold"" 
                            for=""rule"">
                            ");
                #nullable restore
#line 57 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                       // This caption belongs to a group that ng-if shows only when the user may
                       // override pick rules and the item is durable.
                       Write(ServerResources.PreferredRule);

#line default
#line hidden
#nullable disable
                // option-list binds the chosen rule to $ctrl.itemQuantity.rule and lists
                // $ctrl.locationAssignmentRules. track-by="id" matches the selected rule by id
                // when the list is rebuilt. The footer's Cancel button calls $ctrl.cancel().
                WriteLiteral(@"
                    </label>                                
                    <div class=""col-xs-12"">
                        <option-list id=""rule""
                                    name=""rule""
                                    class=""location-rule-control""
                                    orientation=""vertical""
                                    value-prop=""name""
                                    ng-model=""$ctrl.itemQuantity.rule"">
                            <option-list-item ng-repeat=""rule in $ctrl.locationAssignmentRules"" value=""rule"" track-by=""id"">{{ rule.name }}</option-list-item>
                        </option-list>                                    
                    </div>
                </div>

            </div>
        </div>
    </div>
    <div class=""modal-footer flex-panel"">
        <button class=""btn btn-default""
                type=""button"" 
                ng-click=""$ctrl.cancel()"">
            <span class=""fa-solid fa-xmark ssi");
                // Finishes the class name ssicon, which the previous call split mid-word. The
                // pieces are concatenated in the output.
                WriteLiteral("con ssicon-cancellation\"></span> ");
                #nullable restore
#line 79 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                                                // Cancel caption, placed after the icon inside the
                                                                // button.
                                                                Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
                // Both confirm buttons stay disabled while the form named itemsQuantityDlgForm is
                // invalid, for example when the quantity breaks the step rule. This button calls
                // $ctrl.confirm(true).
                WriteLiteral(@"
        </button>
        <div class=""flex-item fill""></div>
        <button type=""button"" 
                ng-disabled=""itemsQuantityDlgForm.$invalid"" 
                ng-click=""$ctrl.confirm(true)""
                class=""btn btn-default"">
            <span class=""fa-solid fa-cart-shopping ssicon ssicon-shopping_cart""></span> ");
                #nullable restore
#line 85 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                              // Caption for the confirm(true) button.
                                              Write(ServerResources.AddToPickList);

#line default
#line hidden
#nullable disable
                // The second confirm button calls $ctrl.confirm(false). ng-if removes it in cart
                // mode, which leaves only the add-to-pick-list button.
                WriteLiteral(@"
        </button>
        <button type=""button""
                ng-disabled=""itemsQuantityDlgForm.$invalid""
                ng-if=""!$ctrl.isCartMode""
                ng-click=""$ctrl.confirm(false)"" 
                class=""btn btn-default"">
            <span class=""fa-solid fa-eject ssicon ssicon-pick""></span> ");
                #nullable restore
#line 91 "Views/ItemRelation/ItemQuantityDlg.cshtml"
                                        // Caption for the confirm(false) button.
                                        Write(ServerResources.Pick);

#line default
#line hidden
#nullable disable
                // Closes the footer. This is the last text of the form's child content.
                WriteLiteral("\r\n        </button>\r\n    </div>\r\n");
            }
            );
            // Obtained through the page's CreateTagHelper. Adding it to the context is what makes
            // RunAsync process it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // Added after the form tag helper, in the same context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Copies the static name attribute onto the context, where the helpers can read it and
            // from which it is written on the form element.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // Adds the form-horizontal class in the same way.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Adds the cg-busy attribute last of the three static ones.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_2);
            // Nothing is written between this call and the next, so the captured value holds no
            // text.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            // Minimized style writes novalidate as a bare attribute name. That turns off the
            // browser's built-in validation, leaving AngularJS validation in charge of the form.
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Lets both tag helpers process the element. Either one may set the output content
            // itself.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no tag helper replaced the content, the child-content lambda runs now and becomes
            // the form body. Without this step, the form would render empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form element, with its attributes and body, to the page output.
            Write(__tagHelperExecutionContext.Output);
            // Pops this scope and restores the previous context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled in by the view activator through dependency injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Injected URL helper, set the same way as the other injected properties.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// Injected view component helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// Injected JSON helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Supplies the Html.Raw call that wraps the novalidate value, so it is written without
        /// further encoding.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
