/*
 * Renders a fixed page that hosts a wizard element, with all behaviour left to the client-side
 * controller bound through $ctrl. The Razor runtime sets the injected helper properties before
 * ExecuteAsync runs, but this page reads none of them. No model, view data or resource strings are
 * used, so every request gets the same markup.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line 1 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assignments\AssignItemWizard.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    #line hidden
    #line 2 "C:\Repos\ssAZ\src\Web\TorvaNia.ShopFloorInterface\Module.ShopFloor\Views\Assignments\AssignItemWizard.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;

    #line default
    #line hidden
    /// <summary>
    /// These checksum and identifier attributes let the Razor hosting layer match this class to the
    /// view path it serves and to the shared imports file. The hash strings are values to compare
    /// against and are not meant to be edited.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"d1110e325f2a9682d712104375cccf05c631b074121ac5f772e089d82eed0750", @"/Views/Assignments/AssignItemWizard.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/AssignItemWizard.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_AssignItemWizard : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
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
        /// Writes one literal block. The wizard tag names controller members that the client script
        /// must provide: wizardSteps, moduleStore, onWizardCompleted, the step callbacks and
        /// currentStep. They are plain text here, so renaming one breaks the binding in the browser
        /// rather than at build time. The method is async only to match the base signature, which
        /// is why warning 1998 is suppressed around it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(@"<div class=""stretch-vertically module-page""
    cg-busy=""$ctrl.resourcePromise"">
    <wizard class=""component fill""
            wizard-steps=""$ctrl.wizardSteps""
            wizard-context=""$ctrl.moduleStore""
            wizard-complete=""$ctrl.onWizardCompleted(result, context)""
            step-activate=""$ctrl.onStepActivated(step)""
            before-step-change=""$ctrl.onBeforeStepChange(step)""
            current-step-change=""$ctrl.onCurrentStepChange(step)""
            current-step=""$ctrl.currentStep""></wizard>
</div>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
