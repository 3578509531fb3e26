/*
 * Renders the modal dialog in which a user picks how many rows and columns of tray locations to
 * create and, optionally, whether to split with separators. The content sits inside a form handled
 * by FormTagHelper and RenderAtEndOfFormTagHelper. ExecuteAsync opens a tag helper scope,
 * registers both helpers and the form's name and novalidate attributes, and runs them. It then
 * renders the body lambda into the form if the helpers left its content untouched, writes the
 * result and closes the scope. The execution context field and the lazily built scope manager
 * carry state across these steps, so Begin and End must stay paired.
 */
namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Claims;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.ShopFloorInterface;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.StaticFiles;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    #line 1 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\GridLayoutDialog.cshtml"
    using ShopFloorInterfaceResources=Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources;
    
    #line default
    #line hidden
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Eldatix.TorvaNia;
    #nullable disable

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"af1753af8d7bddf2b00213615d2ea94ae825321d75c47b7cf50873af985bee5b", @"/Views/VendingVerticalMachine/GridLayoutDialog.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/GridLayoutDialog.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_GridLayoutDialog : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        /// <summary>
        /// Holds the context of the tag currently being processed. Begin sets it, and End replaces
        /// it with the enclosing tag's context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Receives the text captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute, so that text can be passed on as an attribute value.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Runs the tag helpers registered on a context. One runner instance serves every tag on
        /// this page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use so it can bind the page's StartTagHelperWritingScope and
        /// EndTagHelperWritingScope methods. Those methods route content written by a tag's body
        /// into a buffer instead of straight into the response.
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
        /// Assigned fresh on each render through CreateTagHelper, which lets the framework activate
        /// the helper with its services.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// Static because the attribute is immutable and identical on every request; HtmlString
        /// marks gridLayoutForm as already encoded. With that name, the client publishes the form
        /// as gridLayoutForm, which the Create button passes to $ctrl.create.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("gridLayoutForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// Warning 1998 is silenced because the body lambda passed to Begin is async but contains
        /// no await.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Begin pushes a new context for a form with both start and end tags. The long string
            // identifies this tag instance. The async lambda is the form's child content, and it
            // does not run here, only when its content is requested later.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "af1753af8d7bddf2b00213615d2ea94ae825321d75c47b7cf50873af985bee5b4323", async() => {
                WriteLiteral("\r\n    <div class=\"modal-header\">\r\n        <h3 class=\"modal-title\">");
                Write(ShopFloorInterfaceResources.CreateGrid);
                WriteLiteral("</h3>\r\n    </div>\r\n\r\n    <div class=\"modal-body text-center\">\r\n        <div class=\"section-separator\">\r\n            <label for=\"rows\"\r\n                class=\"control-label\">");
                Write(ShopFloorInterfaceResources.Rows);
                // Both spinners demand a whole number (zero decimal places) of at least 1. Their
                // upper limits come from $ctrl.options.maxRows and maxColumns. Because the form
                // carries novalidate, the browser does not enforce required itself, and the check
                // is left to the client-side form state.
                WriteLiteral(@"</label>
            <div class=""qty-spinner-container m-auto"">                
                <number-spinner id=""rows""
                                ng-model=""$ctrl.rows""
                                min-value=""1""
                                decimal-places=""0""
                                max-value=""$ctrl.options.maxRows""
                                required
                                class=""component required spinner""></number-spinner>
            </div>
        </div>

        <div class=""section-separator"">
            <label for=""columns""
                class=""control-label"">");
                Write(ShopFloorInterfaceResources.Columns);
                // The separator checkbox is created only when options.withSeparators is truthy.
                // Otherwise the dialog never binds $ctrl.withSeparators.
                WriteLiteral(@"</label>
            <div class=""qty-spinner-container m-auto"">                
                <number-spinner id=""columns""
                                ng-model=""$ctrl.columns""
                                min-value=""1""
                                decimal-places=""0""
                                max-value=""$ctrl.options.maxColumns""
                                required
                                class=""component required spinner""></number-spinner>
            </div>
        </div>

        <div class=""section-separator""
            ng-if=""$ctrl.options.withSeparators"">

            <label for=""withSeparators""
                   class=""control-label"">");
                Write(ShopFloorInterfaceResources.SplitBoxWithSeparators);
                WriteLiteral(@"</label>
            <div>
                <input id=""withSeparators""
                       class=""icon-checkbox form-control""
                       type=""checkbox""
                       ng-model=""$ctrl.withSeparators"" />
                <label for=""withSeparators""></label>
            </div>            

        </div>

    </div>

    <div class=""modal-footer clearfix"">
        <div class=""pull-left"">        
            <button class=""btn btn-default""
                    type=""button""
                    ng-click=""$ctrl.cancel()"">
                <span>");
                Write(ShopFloorInterfaceResources.Cancel);
                WriteLiteral(@"</span>
            </button>
        </div>

        <button class=""btn btn-primary-inline""
                ng-click=""$ctrl.create(gridLayoutForm)"">
            <span>");
                // create receives the named form object, while cancel receives nothing.
                Write(ShopFloorInterfaceResources.Create);
                WriteLiteral("</span>\r\n        </button>\r\n    </div>\r\n");
            }
            );
            // Both helpers must be added after Begin and before RunAsync. A helper added later
            // would never process this tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // RenderAtEndOfFormTagHelper writes out, just before the closing form tag, any content
            // that other helpers queued for the end of the form.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // name is added as a plain HTML attribute, not a bound helper property, so it passes
            // to the output as written.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // Nothing is written between these two calls. The captured buffer is handed on for
            // novalidate, which the Minimized style renders as the bare attribute name.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs each registered helper on the context; helpers may rewrite the tag's attributes
            // and content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, SetOutputContentAsync runs the body lambda and
            // places its markup inside the form. Without this step the form would be written
            // empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished form (start tag, content and end tag) to the page.
            Write(__tagHelperExecutionContext.Output);
            // End pops the scope and restores the enclosing context, or none for this top-level
            // form.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Assigned by the framework at activation. Html must be set before ExecuteAsync runs,
        /// since it wraps the novalidate value.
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
