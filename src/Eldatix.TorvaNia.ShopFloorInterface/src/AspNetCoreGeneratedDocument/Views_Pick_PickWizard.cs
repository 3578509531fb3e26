/*
 * Renders the host page for the pick wizard: ExecuteAsync writes one fixed block of markup in
 * which an AngularJS wizard element is bound to the page controller ($ctrl). Nothing is computed
 * on the server. The steps, the current step, the completion callback and the step-change callback
 * all come from the controller in the browser; the server only supplies the element and its
 * binding expressions. Warning 1591 (missing XML doc comment) is silenced for the public members
 * below.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    // Records SHA-256 digests of the PickWizard.cshtml markup and of the shared
    // _ViewImports.cshtml, plus the Identifier under which the page is looked up.
    // CreateNewOnMetadataUpdate makes a hot-reload edit produce a new type instead of patching
    // this one.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"5d440721e4714862ac3ccbfab77a1b93580aeba6660bf10ac2c1760a416ab847", @"/Views/Pick/PickWizard.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/PickWizard.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Pick_PickWizard : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Declared async to fit the RazorPage contract but contains no await, which is why warning
        /// 1998 is disabled around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy is given an array, so the busy overlay stays over the wizard while either
            // loadPromise or resourcePromise is pending. The promise-handler error binding watches
            // loadPromise too, so a failed load is reported as well as blocking the view.
            WriteLiteral(@"<div class=""stretch-vertically module-page app-entry-component""
     promise-handler=""{error:$ctrl.loadPromise}""
     cg-busy=""[$ctrl.loadPromise, $ctrl.resourcePromise]"">
    <wizard wizard-steps=""$ctrl.wizardContext.wizardSteps""
            wizard-context=""$ctrl.wizardContext""
            wizard-complete=""$ctrl.onWizardCompleted(result, context)""
            before-step-change=""$ctrl.onBeforeStepChange(step)""
            current-step=""$ctrl.currentStep""></wizard>
</div>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Razor's page activator sets this before ExecuteAsync runs, as it does every RazorInject
        /// property in this class; default! only silences the nullable warning until injection.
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
    }
}
#pragma warning restore 1591
