/*
 * Renders the location assignment step page: a section holding an AngularJS form named mainForm,
 * where the user sets a maximum quantity, fills one or more rule-and-quantity rows with lot
 * numbers, and confirms from a footer. Captions come from ServerResources and GlobalResources.
 * ExecuteAsync writes the opening section, opens a tag helper scope for the form, attaches
 * FormTagHelper and RenderAtEndOfFormTagHelper with the form's attributes, runs them, and writes
 * their output before closing the section. The form body is not written in place; it sits in a
 * delegate that runs only when the form's content is produced. All limits and visibility rules in
 * the markup are evaluated in the browser by the controller bound as $ctrl.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    #nullable disable
    using System;
    using System.Linq;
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
    /// These attributes record SHA-256 hashes of the step view and of _ViewImports, plus the view
    /// path used as the page's identifier. The metadata-update attribute makes hot reload swap in a
    /// new class instead of patching this one.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"d430c8e59a52537295cc8ad9f903e41bec1a04145bdc3889753f09c4b58f44b1", @"/Views/Assignments/LocationAssignmentStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/LocationAssignmentStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_LocationAssignmentStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// This single runner executes every tag helper attached to an execution context on this
        /// page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        /// <summary>
        /// Carries a tag helper attribute's rendered value from EndWriteTagHelperAttribute to the
        /// AddHtmlAttribute call that consumes it. Here that value is the empty novalidate value.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Holds the context of the element being processed. Begin sets it and End restores the
        /// enclosing one, so every Begin needs a matching End.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first access and then reused. It is given StartTagHelperWritingScope and
        /// EndTagHelperWritingScope so that body content written for a tag helper is buffered
        /// rather than sent straight to the response.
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
        /// Both helpers are created on each render inside ExecuteAsync through CreateTagHelper,
        /// which activates them with the current view context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// These static attributes are built once and shared by every render. The name mainForm
        /// matters because Angular publishes the form controller under that name, and the submit
        /// button's mainForm.$invalid check reads it.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", new global::Microsoft.AspNetCore.Html.HtmlString("mainForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("form-horizontal flex-panel coldir"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// The section start tag must be written before the form output and the end tag after it.
        /// The scope opened by Begin must be closed by End once the form has been written.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"assignmentLocationStep\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.locationPromise, $ctrl.resourcePromise]\"\r\n         class=\"module-page\">\r\n\r\n    ");
            // Begin pushes an execution context for the form element with its tag mode, an id
            // string and the body delegate below. The delegate writes nothing until the form's
            // content is executed after the helpers run.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "d430c8e59a52537295cc8ad9f903e41bec1a04145bdc3889753f09c4b58f44b14871", async() => {
                WriteLiteral(@"

        <div id=""scrollContainer""
             ref-var=""scrollContainer""
             class=""flex-item fill module-page-box"">
             <div class=""flex-panel coldir h-auto"">
                <div class=""module-page-header"">
                    <div class=""page-label"">
                        <span>");
#nullable restore
#line (16,31)-(16,89) "/Views/Assignments/LocationAssignmentStep.cshtml"
                // The header caption is HTML-encoded. The sub-label after it shows the stock
                // location name when the module store has one, and the ForEachLocation caption
                // otherwise.
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LocationAssignment);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
                        <span class=""sub-label""
                              ng-switch=""$ctrl.moduleStore.stockLocation != null"">
                            <span ng-switch-when=""true"">{{$ctrl.moduleStore.stockLocation.name}}</span>
                            <span ng-switch-default>");
#nullable restore
#line (20,53)-(20,109) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ForEachLocation);

#line default
#line hidden
#nullable disable
                // The info line with $ctrl.packageQuantityMessage is rendered only when a package
                // quantity is set.
                WriteLiteral(@"</span>
                        </span>

                        <div class=""description flex-panel autosize""
                             ng-if=""$ctrl.packageQuantity != null"">
                            <span class=""fa-solid fa-circle-info ssicon ssicon-messagebox-info""></span>
                            <span class=""flex-item vcenter pl-2"">{{$ctrl.packageQuantityMessage}}</span>
                        </div>
                    </div>
                    
                    <div class=""flex-item fill""></div>
                    <button class=""btn btn-flat btn-icon-small""
                            disable-focus
                            type=""button""");
                // The title attribute is opened with its prefix, suffix and a value count of 1,
                // which matches the single WriteAttributeValue call. The resource text is passed
                // with isLiteral false so that it is HTML-encoded. EndWriteAttribute must come
                // before any further literal markup.
                BeginWriteAttribute("title", "\r\n                            title=\"", 1701, "\"", 1763, 1);
#nullable restore
#line (31,51)-(31,113) "/Views/Assignments/LocationAssignmentStep.cshtml"
                WriteAttributeValue("", 1738, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Keyboard, 1738, 25, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The keyboard button is rendered only inside an external shell, and it passes the
                // click event to onShowKeyboard.
                WriteLiteral(@"
                            ng-if=""$ctrl.isInExternalShell""
                            ng-click=""$ctrl.onShowKeyboard($event)"">
                        <span class=""fa-regular fa-keyboard ssicon ssicon-keyboard""></span>
                    </button>
                </div>

                <div class=""flex-item fill"">

                    <div class=""row mt-5"">
                        <div class=""col-md-7"">
                            <div class=""form-group-center form-group-height"">
                                <label for=""physicalMaxQty""
                                    data-for=""physicalMaxQtyUnit""
                                    class=""control-label text-label"">");
#nullable restore
#line (42,68)-(42,148) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PhysicalMaxQty);

#line default
#line hidden
#nullable disable
                // The maximum cannot go below $ctrl.totalQuantity, or below 1 when that is 0 or
                // missing. It is capped at 1 for a single-quantity location and at 999999
                // otherwise. The multiple check also passes when no package quantity is set: with
                // a package of 10, 30 passes and 25 fails.
                WriteLiteral(@"</label>
                                <div class=""qty-spinner-container m-auto"">                   
                                    <number-spinner id=""physicalMaxQty""
                                                    ng-model-options=""{ allowInvalid: true }""
                                                    ng-required=""!$ctrl.unlimitedQty""
                                                    decimal-places=""0""
                                                    min-value=""$ctrl.totalQuantity || 1""
                                                    max-value=""$ctrl.moduleStore.stockLocation.isSingleQuantityOnLocation ? 1 : 999999""
                                                    expression-validator=""value == null || $ctrl.packageQuantity == null || $ctrl.packageQuantity == 1 || value % $ctrl.packageQuantity == 0""
                                                    expression-validator-deps=""$ctrl.packageQuantity""
                                                    spin-value=""$ctrl.packageQuantity""                            
                                                    class=""component required spinner""
            ");
                // Here the maximum is bound to $ctrl.maxQuantity itself. The unlimited checkbox is
                // hidden for single-quantity locations, whose cap is already 1.
                WriteLiteral(@"                                        ng-model=""$ctrl.maxQuantity""></number-spinner>
                                    <div class=""text-center"">
                                        <unit id=""physicalMaxQtyUnit"" class=""unit"" value=""$ctrl.moduleStore.item.units.dispenseUnit""></unit>
                                    </div>
                                </div>
                            </div>
                        </div>
                        <div class=""col-md-5"">
                            <div ng-if=""!$ctrl.moduleStore.stockLocation.isSingleQuantityOnLocation""
                                class=""form-group-center form-group-height"">
                                <label for=""unlimitedQty""
                                    class=""control-label"">");
#nullable restore
#line (65,61)-(65,119) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UnlimitedQty);

#line default
#line hidden
#nullable disable
                // Each row is an entry of $ctrl.locationAssignments that passes
                // $ctrl.locationAssignmentPredicator. $index and $first count only the rows that
                // are rendered.
                WriteLiteral(@"</label>
                                <div>
                                    <input id=""unlimitedQty""
                                        class=""icon-checkbox form-control""
                                        type=""checkbox""
                                        ng-model=""$ctrl.unlimitedQty"" />
                                    <label for=""unlimitedQty""></label>
                                </div>
                            </div>
                           
                        </div>
                    </div>


                    <div class=""row"" 
                         ng-repeat=""locationAssignment in $ctrl.locationAssignments | filter:$ctrl.locationAssignmentPredicator""");
                // The container title has four parts, matching the value count of 4: the encoded
                // LocationRule caption and three literal pieces, each written with a space prefix.
                // Together they produce the caption followed by {{$index + 1}}, so the second
                // visible row shows the caption and 2.
                BeginWriteAttribute("container-title", "\r\n                         container-title=\"", 5208, "\"", 5296, 4);
#nullable restore
#line (83,53)-(83,178) "/Views/Assignments/LocationAssignmentStep.cshtml"
                WriteAttributeValue("", 5252, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LocationRule, 5252, 29, false);

#line default
#line hidden
#nullable disable
                WriteAttributeValue(" ", 5281, "{{$index", 5282, 9, true);
                WriteAttributeValue(" ", 5290, "+", 5291, 2, true);
                WriteAttributeValue(" ", 5292, "1}}", 5293, 4, true);
                EndWriteAttribute();
                // The rule list appears only for durable items that are not serialized. Ids and
                // names carry $index so that each row's controls stay distinct within mainForm.
                WriteLiteral(@">
                        <div class=""col-md-7""
                             ng-if=""$ctrl.moduleStore.item.isDurable && !$ctrl.moduleStore.item.isSerialized"">
                            <div class=""form-group-center"">
                                <label for=""locationRule-{{$index}}""
                                    class=""control-label"">");
#nullable restore
#line (86,60)-(86,116) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.LocationRule);

#line default
#line hidden
#nullable disable
                // A rule is disabled while $ctrl.disabledRules marks its id, unless it is the
                // row's current rule, so a row never disables its own selection. Changing the rule
                // calls onRuleChange with the row.
                WriteLiteral(@"</label>                                
                                <div>
                                    <option-list id=""locationRule-{{$index}}""
                                                name=""locationRule-{{$index}}""
                                                class=""location-rule-list""
                                                required=""required""
                                                ng-change=""$ctrl.onRuleChange(locationAssignment)""
                                                value-prop=""name""
                                                ng-model=""locationAssignment.locationRule"">
                                            <option-list-item ng-disabled=""$ctrl.disabledRules[rule.id] && rule.id != locationAssignment.locationRule.id ""
                                                            ng-repeat=""rule in $ctrl.rules"" value=""rule"" track-by=""id"">{{ rule.name }}</option-list-item>
                                    </option-list>
                                </div> ");
                // The quantity column widens to col-md-7 when the rule column is absent. Its field
                // exists only when $ctrl.isQuantityVisible is true and the row is new.
                WriteLiteral(@"
                            </div>
                        </div>
                        <div class=""col-md-5""
                             ng-class=""{ 'col-md-7': !$ctrl.moduleStore.item.isDurable || $ctrl.moduleStore.item.isSerialized  }"">
                            <div class=""form-group-center""
                                 ng-if=""$ctrl.isQuantityVisible && locationAssignment.isNew"">
                                    <label data-for=""quantityUnit-{{$index}}"" ng-prop-for=""'quantity-' + $index""
                                        class=""control-label text-label"">");
#nullable restore
#line (102,76)-(102,134) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Quantity);

#line default
#line hidden
#nullable disable
                // Each row's cap is the maximum minus what the other rows hold. With maxQuantity
                // 100, totalQuantity 70 and this row at 30, the others hold 40, so the cap is 60.
                // When unlimited is ticked, or the total already exceeds the maximum, max-value is
                // null and the row has no cap.
                WriteLiteral(@"</label>
                                    <div class=""qty-spinner-container m-auto"">   
                                        <div class=""position-relative"">
                                            <number-spinner id=""quantity-{{$index}}""
                                                            name=""quantity-{{$index}}""
                                                            ng-model=""locationAssignment.quantity""
                                                            ng-model-options=""{ allowInvalid: true }""
                                                            ng-change=""$ctrl.onQtyChange(locationAssignment)""
                                                            required
                                                            max-value=""!$ctrl.unlimitedQty && $ctrl.maxQuantity >= $ctrl.totalQuantity ? $ctrl.maxQuantity - ($ctrl.totalQuantity - locationAssignment.quantity) : null""
                        ");
                // The remove button appears only for durable, non-serialized items and is left out
                // on the first visible row, so that row cannot be removed from here.
                WriteLiteral(@"                                    allow-zero=""true""
                                                            min-value=""0""
                                                            decimal-places=""0""
                                                            expression-validator=""value == null || $ctrl.packageQuantity == null || $ctrl.packageQuantity == 1 || value % $ctrl.packageQuantity == 0""
                                                            expression-validator-deps=""$ctrl.packageQuantity""
                                                            spin-value=""$ctrl.packageQuantity""
                                                            class=""component required spinner""></number-spinner>

                                            <button class=""btn btn-flat btn-icon-medium position-top position-left-100 h-100 ml-3 px-3""
                                                    ng-if=""$ctrl.moduleStore.item.isDurable && !$ctrl.moduleStore.item.isSerialized && !$first""
                                                    ng-click=""$ctrl.");
                // This chunk completes the ng-click value started in the previous chunk. The two
                // writes join into a single attribute.
                WriteLiteral(@"onRemoveLocationAssignment(locationAssignment)""");
                // Same single-value title pattern as the keyboard button, here encoding the
                // RemoveCondition caption.
                BeginWriteAttribute("title", "\r\n                                                    title=\"", 9434, "\"", 9527, 1);
#nullable restore
#line (120,53)-(120,163) "/Views/Assignments/LocationAssignmentStep.cshtml"
                WriteAttributeValue("", 9495, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RemoveCondition, 9495, 32, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The lot number column shows for non-serialized, lot-tracked items. It is offset
                // by seven columns when the rule column is present.
                WriteLiteral(@"
                                                    disable-focus
                                                    type=""button"">
                                                <span class=""fa-solid fa-trash-can ssicon ssicon-trash""></span>
                                            </button>                                                            
                                        </div>
                                        <div class=""text-center"">
                                            <unit id=""quantityUnit-{{$index}}"" class=""unit"" value=""$ctrl.moduleStore.item.units.dispenseUnit""></unit>
                                        </div>
                                    </div>
                            </div>
                        </div>

                        <div class=""col-md-5""
                             ng-if=""!$ctrl.moduleStore.item.isSerialized && $ctrl.moduleStore.item.hasLotNumbersTracking""
                             ng-class=""{ 'col-md-offset-7': $ctrl.moduleStore.item.isDurable && !$ctrl.moduleStore.item.isSerialized  }"">
                            <div class=""form-group-center"">
          ");
                WriteLiteral("                      <label for=\"lotNumber\"\r\n                                    class=\"control-label\">");
#nullable restore
#line (128,60)-(128,114) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.LotNumber);

#line default
#line hidden
#nullable disable
                // The row's lot number is disabled while its quantity is empty or not positive,
                // and required once the quantity is above 0. Input is limited to 50 characters.
                WriteLiteral(@"</label>
                                <div>
                                    <input id=""lotNumber-{{$index}}""
                                        name=""lotNumber-{{$index}}""
                                        maxlength=""50""
                                        ng-disabled=""locationAssignment.quantity == null || locationAssignment.quantity <= 0""
                                        ng-required =""locationAssignment.quantity > 0""
                                        class=""form-control required""
                                        type=""text""
                                        ng-model=""locationAssignment.lotNumber"" />
                                </div>
                            </div>
                        </div>
                    </div>

                    <div class=""text-center""
                         ng-if=""$ctrl.moduleStore.item.isDurable && !$ctrl.moduleStore.item.isSerialized && $ctrl.isMixedLocation"">
                        <button type=""bu");
                // A row can be added only while there are fewer rows than rules, in line with each
                // rule being selectable by one row. The scroll container reference is passed to
                // the handler.
                WriteLiteral(@"tton""
                                ng-disabled=""$ctrl.locationAssignments.length >= $ctrl.rules.length""
                                ng-click=""$ctrl.onAddLocationAssignment(scrollContainer)""
                                class=""btn btn-link no-decore font-bold p-3"">
                                ");
#nullable restore
#line (149,33)-(149,99) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AddAnotherCondition);

#line default
#line hidden
#nullable disable
                // Assign barcode appears when isAssignBarcodeVisible is true. Show location is
                // rendered when canShowLocation is true and enabled only when
                // isShowLocationEnabled is true.
                WriteLiteral("\r\n                        </button>\r\n                    </div>\r\n                </div>\r\n             </div>\r\n        </div>\r\n\r\n        <div class=\"position-container\">\r\n            <scroll-indicator class=\"position-bottom-center\"\r\n                            container-ref=\"scrollContainer\"\r\n                            direction=\"down\"></scroll-indicator>\r\n        </div>\r\n\r\n        <div class=\"flex-item end\">\r\n            <shell-container-scroll class=\"component\" selector=\"\'#scrollContainer\'\" />\r\n        </div>                \r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-if=\"$ctrl.isAssignBarcodeVisible\"\r\n                        ng-click=\"$ctrl.onAssignBarcode()\">\r\n                    <span class=\"fa-solid fa-barcode ssicon ssicon-barcode\"></span> ");
#nullable restore
#line (176,85)-(176,147) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AssignBarcode);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canShowLocation""
                        ng-disabled=""!$ctrl.isShowLocationEnabled""
                        ng-click=""$ctrl.onShowLocation()"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span> ");
#nullable restore
#line (182,102)-(182,164) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowLocation);

#line default
#line hidden
#nullable disable
                // The submit button stays disabled while any mainForm control is invalid. Its
                // caption reads PlaceItems when $ctrl.newQuantity is above 0, and Save otherwise.
                WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        type=""submit""
                        ng-disabled=""mainForm.$invalid""
                        auto-focus
                        ng-click=""$ctrl.onConfirm()"">
                    <div ng-switch=""$ctrl.newQuantity > 0"">
                        <div ng-switch-when=""true"">
                            <span class=""fa-solid fa-chevron-right ssicon ssicon-b_forward""></span>
                            <span>");
#nullable restore
#line (193,35)-(193,87) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceItems);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</span>
                        </div>
                        <div ng-switch-default>                            
                            <span class=""fa-solid fa-floppy-disk ssicon ssicon-save""></span> 
                            <span>");
#nullable restore
#line (196,35)-(196,83) "/Views/Assignments/LocationAssignmentStep.cshtml"
                Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Save);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span>\r\n                        </div>\r\n                    </div>\r\n                </button>\r\n            </div>\r\n        </div>\r\n    ");
            }
            );
            // The helpers and attributes are attached after Begin and before RunAsync, because
            // RunAsync processes only what is already on the context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // novalidate is added in minimized style with an empty buffered value, so it renders
            // as a bare attribute and browser validation gives way to Angular's.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("novalidate", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // RunAsync lets both helpers shape the output. If neither set the content,
            // SetOutputContentAsync runs the body delegate to fill it. Writing the output then
            // emits the whole form, and End closes the scope opened by Begin.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // The section is closed only after the form scope has ended.
            WriteLiteral("\r\n</section>\r\n\r\n");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The view engine fills these properties through RazorInject at activation. Html must be
        /// set before ExecuteAsync runs, because the novalidate value is wrapped with Html.Raw.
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
