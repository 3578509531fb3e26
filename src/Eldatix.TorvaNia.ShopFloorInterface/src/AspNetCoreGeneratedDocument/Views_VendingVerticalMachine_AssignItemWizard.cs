/*
 * Emits one fixed block: a container with a busy indicator bound to $ctrl.resourcePromise,
 * wrapping a wizard element. The AngularJS controller supplies the wizard's steps, its shared
 * context object (moduleStore) and the current step. The wizard calls the controller back when a
 * step activates and when it finishes. No resource string or other server value is written, so
 * every request receives the same markup.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Dynamic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Primitives;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
#nullable restore
#line (2,1)-(2,22) "/Views/_ViewImports.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,1)-(3,36) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,1)-(4,21) "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The checksums let the Razor runtime notice edits to the view and imports files. The
    /// Identifier is the view path this type is registered under.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"af4b365140aec09101394437d9f13e2e550f5a2110b67afd457b1fdf666efbc5", @"/Views/VendingVerticalMachine/AssignItemWizard.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/AssignItemWizard.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_AssignItemWizard : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Completes synchronously with a single WriteLiteral; CS1998 is disabled because there is
        /// nothing to await.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Written without encoding. The wizard-complete and step-activate expressions name the
            // arguments (result, context and step) that the wizard element has to pass to the
            // controller methods.
            WriteLiteral(@"<div class=""stretch-vertically module-page""
    cg-busy=""$ctrl.resourcePromise"">
    <wizard class=""component fill""
            wizard-steps=""$ctrl.wizardSteps""
            wizard-context=""$ctrl.moduleStore""
            wizard-complete=""$ctrl.onWizardCompleted(result, context)""
            step-activate=""$ctrl.onStepActivated(step)""
            current-step=""$ctrl.currentStep""></wizard>
</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor activator sets these before rendering; the markup reads none of them.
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
