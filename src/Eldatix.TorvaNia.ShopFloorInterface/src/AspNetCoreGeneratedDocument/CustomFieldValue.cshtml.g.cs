#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using AngularJS.Services.BusyIndicator;

    #line default
    using Microsoft.AspNetCore.Identity;

    #line default
    using Microsoft.AspNetCore.Mvc;

    #line default
    using Microsoft.AspNetCore.Mvc.Localization;

    #line default
    using Microsoft.AspNetCore.Mvc.Rendering;

    #line default
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    using Microsoft.Extensions.Options;

    #line default
    using TorvaNia.ShopFloorInterface.Resources;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Helpers;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Helpers.TagHelpers;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;

    #line default
    using Eldatix.TorvaNia.ShopFloorInterface.Services.Module;

    #line default
    using Eldatix.TorvaNia.Shopfloor.Modules.ng;

    #line default
    using Eldatix.TorvaNia.Shopfloor.Services.Servant;

    #line default
    using Eldatix.TorvaNia.Storage.App;

    #line default
#nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9c4af09ebd35334d5db4aa20a39d46f9089549a4a7a720bb000b6fbf01acf7ba", @"/Views/StockModule/CustomFields/CustomFieldValue.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/StockModule/CustomFields/CustomFieldValue.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_StockModule_CustomFields_CustomFieldValue : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 8 "/Views/StockModule/CustomFields/CustomFieldValue.cshtml"
#nullable disable
            WriteLiteral(@"<div ng-switch=""$ctrl.customField.type.id"">

    <div ng-switch-when=""Boolean"">
       <input class=""icon-checkbox icon-checkbox-sm""
              type=""checkbox""
              disabled
              id=""customFieldValue-{{$ctrl.customField.id}}""
              name=""customFieldValue-{{$ctrl.customField.id}}""              
              id=""customFieldValueCheckbox-{{$ctrl.customField.id}}""
              ng-checked=""$ctrl.value""/>
       <label for=""customFieldValueCheckbox-{{$ctrl.customField.id}}""></label>           
    </div>

    <date-time-format ng-switch-when=""DateTime"" 
              id=""customFieldValue-{{$ctrl.customField.id}}""
              name=""customFieldValue-{{$ctrl.customField.id}}""              
              value=""$ctrl.value""></date-time-format>

    <span id=""customFieldValue-{{$ctrl.customField.id}}""
          name=""customFieldValue-{{$ctrl.customField.id}}""              
          ng-switch-default>{{ $ctrl.value }}</span>
</div>

");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
