/*
 * Renders the location assignment form fragment as a Razor page with a dynamic model. It writes
 * fixed HTML that holds AngularJS bindings against $ctrl and inserts localized captions from
 * ServerResources and GlobalResources. ExecuteAsync is the whole flow: it alternates literal
 * chunks with encoded caption writes, so the order of the calls is the order of the HTML. The
 * server only emits text, and every quantity limit, validator and visibility rule in the markup is
 * evaluated later in the browser by the controller bound as $ctrl.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    #nullable disable
    using System.Net.Http;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using Eldatix.TorvaNia.ShopFloorInterface;

    #line default
    #line hidden
    #nullable restore
    /// <summary>
    /// These attributes record SHA-256 hashes of the view and of _ViewImports, and the Identifier
    /// metadata is the view path under which this page is found. The metadata-update attribute
    /// makes hot reload replace the class with a new one instead of patching it.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"747a02a8aad46239e54fb4c800d2a18ad6235929292d81120c8b04abc4b06ba2", @"/Views/Assignments/LocationAssignment.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/LocationAssignment.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_LocationAssignment : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole fragment without awaiting anything, which is why warning 1998 is
        /// switched off around it. Most literal chunks end inside an element, and the following
        /// Write call supplies that element's text, so moving or dropping a call would break the
        /// nesting of the HTML.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<div class=\"row-flex\">\r\n    <div class=\"col-md-7\">\r\n        <div class=\"form-group-center form-group-height\">\r\n            <label for=\"physicalMaxQty\"\r\n                  data-for=\"physicalMaxQtyUnit\"\r\n                   class=\"control-label text-label\">\r\n                    ");
#nullable restore
#line (21,21)-(21,80) "/Views/Assignments/LocationAssignment.cshtml"
            // Write HTML-encodes the resource string, while WriteLiteral copies markup unchanged.
            // This caption labels the maximum quantity spinner.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PhysicalMaxQty);

#line default
#line hidden
#nullable disable
            // Angular renders the shared marker only while $ctrl.isShared is truthy, and its
            // caption is written next.
            WriteLiteral("\r\n                    <span ng-if=\"$ctrl.isShared\"\r\n                        class=\"text-muted\">\r\n                        (<span class=\"fa-solid fa-link ssicon ssicon-shared font-size-normal\"></span>\r\n                        <span>");
#nullable restore
#line (25,31)-(25,84) "/Views/Assignments/LocationAssignment.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Shared);

#line default
#line hidden
#nullable disable
            // The maximum spinner is required unless unlimited quantity is ticked. Its lower bound
            // falls back to 1 when $ctrl.minQuantity is 0 or missing, and its upper bound falls
            // back to 999999. The validator accepts only whole multiples of $ctrl.packageQuantity:
            // with a package of 6, 12 passes and 10 fails, while an empty value or a package of 1
            // always passes.
            WriteLiteral(@"</span>)
                    </span>                   
            </label>
            <div class=""qty-spinner-container m-auto"">                   
                <number-spinner id=""physicalMaxQty""
                                ng-model-options=""{ allowInvalid: true }""
                                ng-required=""!$ctrl.unlimitedQty""
                                decimal-places=""0""
                                min-value=""$ctrl.minQuantity || 1""
                                max-value=""$ctrl.maxQuantity || 999999""
                                expression-validator=""value == null || $ctrl.packageQuantity == 1 || value % $ctrl.packageQuantity == 0""
                                expression-validator-deps=""$ctrl.packageQuantity""
                                spin-value=""$ctrl.packageQuantity""                            
                                class=""component required spinner""
                                ng-model=""$ctrl.model.maxQuantity""></number-spinner>
           ");
            // The quantity group exists only for a new assignment that carries a quantity
            // ($ctrl.isNew and $ctrl.withQuantity). Both spinners show the item's dispense unit
            // beneath them.
            WriteLiteral(@"     <div class=""text-center"">
                    <unit id=""physicalMaxQtyUnit"" class=""unit"" value=""$ctrl.model.item.units.dispenseUnit""></unit>
                </div>
            </div>
        </div>
        <div class=""form-group-center form-group-height""
             ng-if=""$ctrl.isNew && $ctrl.withQuantity"">
            <label for=""quantity""
                   data-for=""quantityUnit""
                   class=""control-label text-label"">");
#nullable restore
#line (47,54)-(47,107) "/Views/Assignments/LocationAssignment.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Quantity);

#line default
#line hidden
#nullable disable
            // The quantity spinner accepts zero and is capped by the maximum entered above, or by
            // 0 when that is empty. For example, a maximum of 40 limits the quantity to 40. When
            // unlimited quantity is ticked, max-value is null and there is no cap. The spinner
            // shares the package-multiple validator and calls $ctrl.onQtyChange on each change.
            WriteLiteral(@"</label>
            <div class=""qty-spinner-container m-auto"">                   
                <number-spinner id=""quantity""
                                ng-model=""$ctrl.model.quantity""
                                ng-model-options=""{ allowInvalid: true }""
                                ng-change=""$ctrl.onQtyChange()""
                                required
                                max-value=""!$ctrl.unlimitedQty ? ($ctrl.model.maxQuantity || 0) : null""
                                allow-zero=""true""
                                min-value=""0""
                                decimal-places=""0""
                                expression-validator=""value == null || $ctrl.packageQuantity == 1 || value % $ctrl.packageQuantity == 0""
                                expression-validator-deps=""$ctrl.packageQuantity""
                                spin-value=""$ctrl.packageQuantity""
                                class=""component required spinner""></number-spinner>
                ");
            // The rule group is rendered only when $ctrl.rules is not null.
            WriteLiteral(@" <div class=""text-center"">
                    <unit id=""quantityUnit"" class=""unit"" value=""$ctrl.model.item.units.dispenseUnit""></unit>
                </div>
            </div>
        </div>        
        <div class=""form-group-center mx-0""
             ng-if=""$ctrl.rules != null"">
            <label for=""locationRule""
                   class=""control-label"">");
#nullable restore
#line (78,43)-(78,99) "/Views/Assignments/LocationAssignment.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LocationRule);

#line default
#line hidden
#nullable disable
            // A rule is greyed out whenever $ctrl.disabledRules holds a non-null entry for its id.
            // The selection is stored as the rule object, tracked by id. The unlimited checkbox in
            // the right column exists only while $ctrl.maxQuantity is falsy, so setting a maximum
            // removes it.
            WriteLiteral("</label>\r\n            <div>\r\n                <option-list id=\"locationRule\"\r\n                             name=\"locationRule\"\r\n                             required=\"required\"\r\n                             class=\"location-rule-list\"\r\n                             value-prop=\"name\"\r\n                             ng-model=\"$ctrl.model.locationRule\"> \r\n                    <option-list-item ng-repeat=\"rule in $ctrl.rules\" ng-disabled=\"$ctrl.disabledRules[rule.id] != null\" value=\"rule\" track-by=\"id\">{{ rule.name }}</option-list-item>\r\n                </option-list>\r\n            </div>\r\n        </div>        \r\n    </div>\r\n    <div class=\"col-md-5\">\r\n        <div ng-if=\"!$ctrl.maxQuantity\"\r\n             class=\"form-group-center form-group-height\">\r\n            <label for=\"unlimitedQty\"\r\n                   class=\"control-label\">");
#nullable restore
#line (94,43)-(94,101) "/Views/Assignments/LocationAssignment.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UnlimitedQty);

#line default
#line hidden
#nullable disable
            // The lot number group appears only for lot-tracked items. ng-switch shows the
            // editable input, limited to 64 characters, only when $ctrl.lotNumberReadonly is
            // false. Otherwise it shows a read-only span that passes the value through the ifNull
            // filter with '-'.
            WriteLiteral(@"</label>
            <div>
                <input id=""unlimitedQty""
                       class=""icon-checkbox form-control""
                       type=""checkbox""
                       ng-model=""$ctrl.unlimitedQty"" />
                <label for=""unlimitedQty""></label>
            </div>
        </div>

        <div ng-if=""$ctrl.hasLotNumbersTracking""
             class=""form-group-center"">
            <label data-for=""lotNumber""
                   class=""control-label text-label"">");
#nullable restore
#line (110,50)-(110,105) "/Views/Assignments/LocationAssignment.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.LotNumber);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
            <div ng-switch=""$ctrl.lotNumberReadonly"">
                <span id=""lotNumber"" class=""display-control"" ng-switch-default>{{ $ctrl.model.lotNumber | ifNull:'-' }}</span>
                <input id=""lotNumber""
                       name=""lotNumber""
                       maxlength=""64""
                       class=""form-control""
                       type=""text""
                       ng-switch-when=""false""
                       ng-model=""$ctrl.model.lotNumber"" />                
            </div>
        </div>
    </div>
</div>


");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The view engine fills these properties through RazorInject when the page is activated.
        /// The default! initializer only quiets nullable warnings until that happens.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
