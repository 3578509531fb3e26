/*
 * Renders the single shell page of an AngularJS client and hands it the server-side data it needs
 * at startup. The body writes a host element, then many text/ng-template script blocks, each
 * filled with a partial view's markup so the client can look templates up by id without further
 * requests. A deferred "scripts" section builds an Angular module named TorvaNia.Init whose
 * constants and values come from ViewBag entries and from three localized resource sets, written
 * out as JavaScript object literals. The section callback and the body share no state; the layout
 * decides where the section's output lands.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using System.Runtime.CompilerServices;
    using System.Text.Encodings.Web;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.WebUtilities;
    using Microsoft.Extensions.Localization;
    using Microsoft.AspNetCore.HttpOverrides;
    using Microsoft.AspNetCore.Diagnostics;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.DataAnnotations;
    using Newtonsoft.Json;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.Hosting;

    /// <summary>
    /// Each attribute pairs a markup source path with its SHA256 checksum, one for the view and one
    /// for the imports it depends on.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"88dac8703f9de3f49dce63db6d9ef6aed29077e0453f0df8ac8849338ff655af", @"/Views/Home/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Home/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Home_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the body in order to the page's output buffer; every awaited partial must finish
        /// before the next literal is written, so template blocks appear in source order. The
        /// "scripts" section is only registered here and runs later, when the layout renders it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("\r\n");
  
    // Because Layout is set, the view engine renders _Layout after this method returns and places
    // everything written here into the layout's body.
    Layout = "_Layout";

// The main-region element is an empty host that the client fills at runtime; the unselectable and
// onselectstart attributes stop text selection within the whole portal element, templates
// included.
WriteLiteral("\r\n<div class=\"app-portal-main\" unselectable=\"on\" onselectstart=\"return false;\">\r\n\r\n    <div class=\"app-main-region stretch-vertically\" data-ui-view=\"main-region\">\r\n    </div>\r\n\r\n    <toaster-container toaster-options=\"{'close-button':true }\"></toaster-container>\r\n\r\n");

#nullable restore
#line (4,2)-(43,5) 1 "/Views/Home/Index.cshtml"
  
    // The callback runs only when the layout renders "scripts", so the ViewBag values it reads
    // must still be set at that point; if the layout never renders a section that is defined,
    // Razor raises an error.
    DefineSection("scripts", async() => {
        WriteLiteral(@"
        <script type=""module"">
            window.sessionStorage.setItem('shopfloorinterface_token', '");
        // Write HTML-encodes this value because it is not IHtmlContent; it lands between the
        // single quotes of the setItem call, so the token is stored in sessionStorage before the
        // Angular module is created.
        Write(ViewBag.Token);
        WriteLiteral(@"');

            var initModule = angular.module('TorvaNia.Init', []);

            initModule.constant('applicationPayload',
                {
                    DeviceCount: ");
        // Html.Raw emits the value verbatim into the object literal, so DeviceCount, SettingsView,
        // CustomerView and CustomFields must each already hold non-empty JavaScript text such as a
        // number or JSON; an empty value would leave nothing after the colon.
        Write(Html.Raw(ViewBag.DeviceCount));
        WriteLiteral(",\r\n                    SettingsView: ");
        Write(Html.Raw(ViewBag.SettingsView));
        WriteLiteral(",\r\n                    CustomerView: ");
        Write(Html.Raw(ViewBag.CustomerView));
        WriteLiteral(",\r\n                    LocaleId: ");
        // The locale is wrapped in single quotes as written, so a value of de-DE renders as
        // LocaleId: 'de-DE'; LoginMethod below follows the same pattern.
        Write(Html.Raw(string.Format("'{0}'",ViewBag.Locale)));
        WriteLiteral(",                    \r\n                    LoginMethod: ");
        Write(Html.Raw(string.Format("'{0}'",ViewBag.LoginMethod)));
        WriteLiteral(",\r\n                    IsUpdateAvailable: ");
        // A boolean's ToString gives "True" or "False", and lower-casing turns that into the
        // JavaScript literal true or false.
        Write(Html.Raw(string.Format("{0}",ViewBag.IsUpdateAvailable.ToString().ToLower())));
        WriteLiteral(",\r\n                    UserView: ");
        Write(Html.Raw(JsonConvert.SerializeObject(ViewBag.UserView, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml })));
        WriteLiteral(",\r\n                    CustomFields: ");
        Write(Html.Raw(ViewBag.CustomFields));
        WriteLiteral("\r\n                })\r\n                .constant(\'deviceInfoPayload\', ");
        // Null or empty device info falls back to the text {}, which HTML encoding leaves
        // unchanged, so deviceInfoPayload is always at least an empty object;
        // recycleLocationPayload below works the same way.
        Write(!string.IsNullOrEmpty(ViewBag.DeviceInfo) ? Html.Raw(ViewBag.DeviceInfo) : "{}");
        WriteLiteral(")\r\n                .constant(\'recycleLocationPayload\', ");
        Write(!string.IsNullOrEmpty(ViewBag.RecycleLocation) ? Html.Raw(ViewBag.RecycleLocation) : "{}");
        WriteLiteral(")\r\n                .constant(\'permissionsPayload\', ");
        // Permissions have no fallback, so AccessPermissionsView must be non-empty JavaScript text
        // or the chained constant call is left without an argument.
        Write(Html.Raw(ViewBag.AccessPermissionsView));
        WriteLiteral(");\r\n\r\n            initModule.value(\'stringList\',\r\n            {\r\n");

#nullable restore
#line (35,17)-(38,17) 6 "/Views/Home/Index.cshtml"
 // Loads the resource set for the current UI culture, creating it if needed and falling back to
 // parent cultures when no set exists for that exact culture; a culture's own set is used alone,
 // without merging in keys from its parents.
 System.Resources.ResourceSet resourceSet = GlobalResources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
                {
                    // Entries come out in whatever order the resource set enumerates them, so the
                    // order of properties in the emitted object is not fixed.
                    foreach (System.Collections.DictionaryEntry entry in resourceSet)
                    {

#line default
#line hidden
#nullable disable

#nullable restore
#line (38,21)-(41,21) 6 "/Views/Home/Index.cshtml"
// Keys are written unquoted as JavaScript property names, so each resource key must be a valid
// identifier.
string key = (string)entry.Key; 

#line default
#line hidden
#nullable disable

#nullable restore
#line (41,21)-(43,21) 6 "/Views/Home/Index.cshtml"
string value = JavaScriptEncoder.Default.Encode(entry.Value.ToString()); 

#line default
#line hidden
#nullable disable

        WriteLiteral("                        ");
#nullable restore
#line (43,25)-(43,72) 1 "/Views/Home/Index.cshtml"
// Each entry becomes one line such as Save:'Save', and the last one also keeps its trailing comma,
// which JavaScript object literals accept.
Write(Html.Raw(String.Format("{0}:'{1}',\r\n", key, value)));

#line default
#line hidden
#nullable disable

        WriteLiteral("\r\n");
#nullable restore
#line (45,21)-(46,21) 6 "/Views/Home/Index.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable

        // Closes the stringList object and opens validationMessagesList, which the next loop fills
        // the same way.
        WriteLiteral(@"            });

            initModule.value('validationMessagesList',
                {
");

#nullable restore
#line (50,17)-(53,17) 6 "/Views/Home/Index.cshtml"
 // Reuses the resourceSet variable from the first loop; key and value are declared inside each
 // loop body, so the repeated names do not clash.
 resourceSet = ValidationMessagesResource.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
                {
                    foreach (System.Collections.DictionaryEntry entry in resourceSet)
                    {

#line default
#line hidden
#nullable disable

#nullable restore
#line (53,21)-(54,21) 6 "/Views/Home/Index.cshtml"
string key = (string)entry.Key;

#line default
#line hidden
#nullable disable

#nullable restore
#line (54,21)-(56,21) 6 "/Views/Home/Index.cshtml"
string value = JavaScriptEncoder.Default.Encode(entry.Value.ToString()); 

#line default
#line hidden
#nullable disable

        WriteLiteral("                        ");
#nullable restore
#line (56,25)-(56,72) 1 "/Views/Home/Index.cshtml"
Write(Html.Raw(String.Format("{0}:'{1}',\r\n", key, value)));

#line default
#line hidden
#nullable disable

        WriteLiteral("\r\n");
#nullable restore
#line (58,21)-(59,21) 6 "/Views/Home/Index.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable

        // The Angular value name is used exactly as written, so any code that injects these lookup
        // translations must use the same spelling.
        WriteLiteral("\r\n                });\r\n\r\n            initModule.value(\'lookupTraslations\',\r\n                {\r\n");
#nullable restore
#line (63,17)-(66,17) 6 "/Views/Home/Index.cshtml"
 // Third pass, same culture lookup and key:'value' format, over the lookup resources.
 resourceSet = LookupsResource.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
                {
                    foreach (System.Collections.DictionaryEntry entry in resourceSet)
                    {

#line default
#line hidden
#nullable disable

#nullable restore
#line (66,21)-(67,21) 6 "/Views/Home/Index.cshtml"
string key = (string)entry.Key;

#line default
#line hidden
#nullable disable

#nullable restore
#line (67,21)-(69,21) 6 "/Views/Home/Index.cshtml"
string value = JavaScriptEncoder.Default.Encode(entry.Value.ToString()); 

#line default
#line hidden
#nullable disable

        WriteLiteral("                        ");
#nullable restore
#line (69,25)-(69,72) 1 "/Views/Home/Index.cshtml"
Write(Html.Raw(String.Format("{0}:'{1}',\r\n", key, value)));

#line default
#line hidden
#nullable disable

        WriteLiteral("\r\n");
#nullable restore
#line (71,21)-(72,21) 6 "/Views/Home/Index.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable

        // On screens at most 767 CSS pixels tall, the script changes the content of the element
        // with id viewport to an initial scale of .8, so that element must exist in the page. The
        // keydown handler cancels Backspace (key code 8) unless the target is an input or
        // textarea, so any other element, including the page itself, cannot trigger the browser's
        // back-navigation.
        WriteLiteral(@"                });

            if (screen.height <= 767) {
                document.getElementById(""viewport"").setAttribute(""content"", ""width=device-width, initial-scale=.8"");
            }

            var inputTags = ['input', 'textarea'];
            document.addEventListener('keydown', function(event) {
                if (event.keyCode == 8 &&
                    (event.target == document.body || 
                     event.target == document.body.parentElement ||
                         inputTags.indexOf(event.target.tagName.toLowerCase()) < 0)) {
                        //console.log('backspace was blocked!')
                        event.preventDefault();
                        return false;
                    }
            });
        </script>
    ");
    });

#line default
#line hidden
#nullable disable

#nullable restore
#line (102,1)-(110,5) 1 "/Views/Home/Index.cshtml"
// AngularJS puts each text/ng-template script into its template cache under the script's id, so
// directives that ask for that id get this markup instead of fetching a file.
WriteLiteral("\r\n    <script type=\"text/ng-template\" id=\"/General/BusyTemplate\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (103,66)-(103,115) 1 "/Views/Home/Index.cshtml"
// The partial's rendered HTML is written inside the script element, so it must not itself contain
// a closing script tag.
Write(await Html.PartialAsync("~/Views/General/BusyTemplate.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"uib/template/tabs/tabset.html\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (105,79)-(105,122) 1 "/Views/Home/Index.cshtml"
// The uib/ and ui-grid/ ids are the template keys those libraries request, so the markup of these
// partials is what their tabset, datepicker and grid directives receive.
Write(await Html.PartialAsync("~/Views/General/TabSet.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"uib/template/datepicker/day.html\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (107,79)-(107,125) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/DayPicker.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"uib/template/datepicker/month.html\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (109,81)-(109,129) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/MonthPicker.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"uib/template/datepicker/year.html\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (111,80)-(111,127) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/YearPicker.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral(@"</script>    


    <script type=""text/ng-template"" id=""ui-grid/uiGridViewport"">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (114,68)-(114,131) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/uiGrid/_GridViewport.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"ui-grid/selectionRowHeaderButtons\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (116,82)-(116,161) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/uiGrid/_SelectionRowHeaderButtons.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (118,80)-(118,139) 1 "/Views/Home/Index.cshtml"
// Template ids must match the strings the client asks for exactly, including whether they start
// with a slash; this id has one, while General/LeftOverflow further down does not.
WriteLiteral("    <script type=\"text/ng-template\" id=\"/General/Cells/_OneTimeCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (118,204)-(118,269) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Cells/_OneTimeCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/Cells/_CheckBoxCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (120,80)-(120,145) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Cells/_CheckBoxCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/Cells/_CheckBoxReadOnlyCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (122,88)-(122,162) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Cells/_CheckBoxReadOnlyCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/Cells/_LeftTextOverflowCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (124,92)-(124,170) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Cells/_LeftTextOverflowCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/Cells/_MultiListCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (126,80)-(126,151) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Cells/_MultiListCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/_ListCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (128,61)-(128,116) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/_ListCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/_ListCellContent\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (130,68)-(130,133) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/_ListCellContent.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/uiGrid/_GridRow\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (132,69)-(132,126) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/uiGrid/_GridRow.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (134,84)-(134,151) 1 "/Views/Home/Index.cshtml"
WriteLiteral("    <script type=\"text/ng-template\" id=\"/StockModule/Items/_ItemCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (134,315)-(134,386) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/StockModule/Items/_ItemCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (136,81)-(136,148) 1 "/Views/Home/Index.cshtml"
// The template id and the partial's path are independent: this id has no StockModule segment,
// although the partial lives under StockModule.
WriteLiteral("    <script type=\"text/ng-template\" id=\"/CAs/CostAllocationFilter\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (136,286)-(136,368) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/StockModule/CAs/CostAllocationFilter.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (138,76)-(138,143) 1 "/Views/Home/Index.cshtml"
WriteLiteral("    <script type=\"text/ng-template\" id=\"/Pick/ItemCategoryFilter\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (138,294)-(138,364) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/Pick/ItemCategoryFilter.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n    \r\n    <script type=\"text/ng-template\" id=\"/Pick/_ItemPickQtyCell\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (140,70)-(140,136) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/Pick/_ItemPickQtyCell.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (142,84)-(142,151) 1 "/Views/Home/Index.cshtml"
WriteLiteral("    <script type=\"text/ng-template\" id=\"StockModule/Stocks/ItemLocationState\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (142,305)-(142,382) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/StockModule/Stocks/ItemLocationState.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n\r\n");
#nullable restore
#line (145,66)-(145,129) 1 "/Views/Home/Index.cshtml"
WriteLiteral("    <script type=\"text/ng-template\" id=\"General/LeftOverflow\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (145,190)-(145,253) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/LeftOverflow.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"General/Primitives/DateTimeFormat\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (147,84)-(147,160) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Primitives/DateTimeFormat.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"General/ListData\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (149,61)-(149,116) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/ListData.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n    <script type=\"text/ng-template\" id=\"/General/Primitives/Spinner\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (151,70)-(151,133) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/General/Primitives/Spinner.cshtml"));

#line default
#line hidden
#nullable disable

WriteLiteral("</script>\r\n\r\n");
#nullable restore
#line (153,52)-(153,101) 1 "/Views/Home/Index.cshtml"
WriteLiteral("    <script type=\"text/ng-template\" id=\"Nps/Campaign\">");

#line default
#line hidden
#nullable disable

#nullable restore
#line (153,165)-(153,208) 1 "/Views/Home/Index.cshtml"
Write(await Html.PartialAsync("~/Views/Nps/Campaign.cshtml"));

#line default
#line hidden
#nullable disable

// The closing div ends the portal element opened at the top, so all template script blocks sit
// inside it.
WriteLiteral("</script>    \r\n</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are filled from dependency injection when the page is
        /// activated, before ExecuteAsync runs; their setters are private, so nothing else
        /// reassigns them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html provides Raw and PartialAsync for the body and section above, and it is bound to
        /// the current view context before rendering, which PartialAsync needs to resolve the
        /// partial paths.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
