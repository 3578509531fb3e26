/*
 * Each sealed class here is a Razor page that writes one fixed AngularJS template to the response
 * when its ExecuteAsync runs. The templates are an overflow wrapper, a grid list, a message
 * dialog, a month picker, a notification bar, a number spinner, an option list, a date display, a
 * busy ring and a canvas scene. The view engine creates a page, fills its injected helper
 * properties, then awaits ExecuteAsync, which writes the literal chunks in order. Bindings such as
 * $ctrl are left for the browser to evaluate. The only server-side value is the localized
 * invalid-date text in the date display.
 */
namespace AspNetCoreGeneratedDocument
{
    // Each checksum attribute records the SHA-256 of one source file, here the view and the shared
    // _ViewImports file. The Razor hosting layer can compare these to tell whether either source
    // changed. The Identifier metadata links the class to its view path, so lookups by that path
    // find this class.
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "9e3e4a36226ffe76d6f834a6afe49f4012bec0d7144cc1dd7c0b75e45a736492", "/Views/General/LeftOverflow.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/LeftOverflow.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_LeftOverflow : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the overflow wrapper. The ellipsis div exists only while $ctrl.isOverflowed is
        /// true, because ng-if removes it otherwise. In that same state the transcluded content
        /// gets pull-right and floats to the right edge of the content box. When the flag is false
        /// there is no ellipsis and the content keeps its normal left placement. The method has no
        /// await, which is why warning 1998 is turned off above it.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<div ng-if=""$ctrl.isOverflowed""
     class=""left-overflow-ellipsis""></div>
<div class=""left-overflow-content clearfix"">
      <div id=""overflowContent""
          class=""d-inline-block""
           ng-class=""{'pull-right': $ctrl.isOverflowed }""
           ng-transclude></div>
<div>

");
        }
        /// <summary>
        /// RazorInject marks properties that the page activator sets from the request's services
        /// before ExecuteAsync runs. The private setters mean only that activator assigns them. The
        /// same five properties recur on every class below, with the same meaning.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Url turns routes and actions into URLs for the current request.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// Component invokes view components from inside the page.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// Json serializes values for embedding in markup.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is the classic HTML helper, typed to the page's dynamic model.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    // Every class below shares the same _ViewImports checksum because they all use that one
    // imports file. Only the checksum and Identifier for the view itself differ from class to
    // class.
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "1717a7cd29012c76c453db389447f30b8d18cd1fffc37359b9fe1459c9a4b4f1", "/Views/General/ListData.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/ListData.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_ListData : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the grid list. A ui-grid with row selection is bound to $ctrl.gridOptions, and
        /// its element id is $ctrl.listId. The transcluded empty message shows only when
        /// gridOptions.data.length is falsy, for example with zero rows. The condition showScrolls
        /// &amp;&amp; applicationSettings.isInExternalShell drives two things at once: the
        /// section-separator class on the grid item and the scroll component in the end item. The
        /// separator and the scroll bar therefore always appear together.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
// ui-grid-hide-selected is added only while $ctrl.hideSelection is truthy. grid-resize-watch
// watches $ctrl.isActive, and grid-resize reports size changes to $ctrl.onGridResized with the
// event.
WriteLiteral(@"<div class=""stretch-vertically"">
    <div class=""flex-panel coldir"">
        <div class=""flex-item fill""
             ng-class=""{ 'section-separator': $ctrl.showScrolls && $ctrl.applicationSettings.isInExternalShell }"">
            <div class=""flex-item-content"">
                <div style=""height: 100%;""
                     id=""{{$ctrl.listId}}""
                     ng-class=""{ 'ui-grid-hide-selected' : $ctrl.hideSelection }""
                     ui-grid=""$ctrl.gridOptions""
                     data-ui-grid-selection
                     grid-resize-watch=""$ctrl.isActive""
                     grid-resize=""$ctrl.onGridResized($event)"">
                    <div class=""ui-grid-message text-muted"" ng-if=""!$ctrl.gridOptions.data.length"">
                        <ng-transclude></ng-transclude>
                    </div>
                </div>
            </div>
        </div>
        
        <div class=""flex-item end"" 
             ng-if=""$ctrl.showScrolls && $ctrl.applicationSettings.isInExternalShell"">
            ");
// This literal continues the markup opened by the previous write, so the two calls must stay
// adjacent and in this order. The scroll component receives $ctrl.listId as grid-element. That is
// the same value used as the grid div's id, which is how the two are tied together.
WriteLiteral("    <shell-grid-scroll class=\"component\" grid-element=\"$ctrl.listId\" />\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n\r\n");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "8750489d71ba1bc433a5a498a925fd0cb16d78958e381126bb82b0bb9ece8fb9", "/Views/General/MessageBox.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/MessageBox.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_MessageBox : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the message dialog. messageBoxType.type picks the section class: 0 gives info, 1
        /// question, 2 warning and 3 error; any other value adds none of these. The body switches
        /// on template == null. In JavaScript both null and undefined pass that test, so a type
        /// without a template shows the icon and the text. Any other template is loaded through
        /// ng-include. The text is rendered with ng-bind-html, so it is inserted as HTML rather
        /// than as plain text.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<section name=""messageBoxDlg""
         data-ng-class=""{'message-box-info' : messageDlgCtrl.messageBoxType.type == 0, 'message-box-question' : messageDlgCtrl.messageBoxType.type == 1, 'message-box-warning' : messageDlgCtrl.messageBoxType.type == 2, 'message-box-error' : messageDlgCtrl.messageBoxType.type == 3 }"">
    <div class=""modal-header"">
        <h3 class=""modal-title"">{{messageDlgCtrl.messageBoxType.label}}</h3>
    </div>

    <div class=""modal-body""
         data-ng-switch=""messageDlgCtrl.messageBoxType.template == null"">
        <div class=""clearfix""
             ng-switch-when=""true"">
            <div class=""pull-left"">
                <span class=""messagebox-type-icon""
                      data-ng-class=""messageDlgCtrl.messageBoxType.iconClass""></span>
            </div>
            <span class=""messagebox-text"" ng-bind-html=""messageDlgCtrl.viewModel.text""></span>
        </div>
        <div ng-switch-default>
            <div ng-include=""messageDlgCtrl.messageBoxType.template""></div>
        </div>
    </div>
");
// Continues the section from the previous literal and closes it. The buttons repeat with track by
// $index, so two identical button objects still render as separate buttons. A click passes that
// button's result to messageDlgCtrl.close.
WriteLiteral(@"
    <div class=""modal-footer"">
        <button data-ng-repeat=""btn in messageDlgCtrl.messageBoxType.buttons track by $index""
                class=""btn {{btn.twbsclass}}"" type=""button""
                data-ng-click=""messageDlgCtrl.close(btn.result)"">
            {{btn.label}}
        </button>
    </div>
</section>");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    // Same attribute pattern as above, for the ModalInfo view.
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "f01a374e9c81e3db89b3a42940c4d6a5447684986a1296e42bf13f196eed6295", "/Views/General/ModalInfo.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/ModalInfo.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_ModalInfo : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes only a single line break and nothing else, so this template adds no visible
        /// content.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("\r\n");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "1bcb549db5a0c9ee470bfc767ba2fe67b4185c2026719c14c64d364242d5c11d", "/Views/General/MonthPicker.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/MonthPicker.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_MonthPicker : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the month grid for a uib datepicker. The previous and next header buttons call
        /// move(-1) and move(1). The title button calls toggleMode and is disabled once
        /// datepickerMode equals maxMode. Values prefixed with :: (uniqueId, yearHeaderColspan and
        /// the dt fields) are bound once and are not re-watched afterwards. The table's
        /// aria-activedescendant follows activeDateId, which matches each cell's dt.uid.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
// Every button has tabindex -1, so none of them is a tab stop. Focus stays with the table, which
// announces the active cell through aria-activedescendant.
WriteLiteral(@"<table role=""grid"" aria-labelledby=""{{::uniqueId}}-title"" aria-activedescendant=""{{activeDateId}}"">
  <thead>
    <tr>
      <th><button type=""button"" class=""btn btn-default btn-sm pull-left uib-left"" ng-click=""move(-1)"" tabindex=""-1""><i aria-hidden=""true"" class=""fa-solid fa-chevron-left""></i><span class=""sr-only"">previous</span></button></th>
      <th colspan=""{{::yearHeaderColspan}}""><button id=""{{::uniqueId}}-title"" role=""heading"" aria-live=""assertive"" aria-atomic=""true"" type=""button"" class=""btn btn-default btn-sm uib-title"" ng-click=""toggleMode()"" ng-disabled=""datepickerMode === maxMode"" tabindex=""-1""><strong>{{title}}</strong></button></th>
      <th><button type=""button"" class=""btn btn-default btn-sm pull-right uib-right"" ng-click=""move(1)"" tabindex=""-1""><i aria-hidden=""true"" class=""fa-solid fa-chevron-right""></i><span class=""sr-only"">next</span></button></th>
    </tr>
  </thead>
  <tbody>
    <tr class=""uib-months"" ng-repeat=""row in rows track by $index"" role=""row"">
      <td ng-repeat=""dt in row"" class=""uib-mont");
// This literal resumes mid-word: "uib-mont" from the previous write plus "h text-center" here
// gives class "uib-month text-center". Both writes must stay together and in order. uib-is-class
// adds btn-info when dt is the selected date and active when it is the active date. A click
// selects dt.date, and a disabled cell's button cannot be clicked.
WriteLiteral(@"h text-center"" role=""gridcell""
        id=""{{::dt.uid}}""
        ng-class=""::dt.customClass"">
        <button type=""button"" class=""btn btn-default""
          uib-is-class=""
            'btn-info' for selectedDt,
            'active' for activeDt
            on dt""
          ng-click=""select(dt.date)""
          ng-disabled=""::dt.disabled""
          tabindex=""-1""><span ng-class=""::{'text-info': dt.current}"">{{::dt.label}}</span></button>
      </td>
    </tr>
  </tbody>
</table>");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "60b1e67bfd530a925bd1199234a1e007632cc3ee34b2844fa3ce3165a5300756", "/Views/General/NotificationBar.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/NotificationBar.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_NotificationBar : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the notification list. Items repeat with track by notification.id, so each id
        /// must be unique; AngularJS raises a duplicate-key error otherwise. type 0 maps to info, 1
        /// to warn and 2 to error, and other values get no colour class. A click on an item hands
        /// the whole notification object to $ctrl.onNotificationClick.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<ul class=""notification-bar""
    data-container-title=""Notifications"">
    <li ng-repeat=""notification in $ctrl.notifications track by notification.id""
        class=""notification-bar-item""
        ng-click=""$ctrl.onNotificationClick(notification)""
        ng-class=""{
            'notification-bar-info' : notification.type == 0,
            'notification-bar-warn' : notification.type == 1,         
            'notification-bar-error' : notification.type == 2
        }"">
        {{ notification.message }}
    </li>
</ul>
");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "a0e7df3514ed0d1c03a3d6659621fa64da4fd9881e97a1fa9d8e57d0537b7611", "/Views/General/NumberSpinner.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/NumberSpinner.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_NumberSpinner : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the number spinner. The decrement button calls spin(-1) and the increment button
        /// calls spin(1). Each button is disabled when $ctrl.disabled is set or when its own
        /// isBtnDownDisabled or isBtnUpDisabled flag is. The text input uses the number-format
        /// directive with minValue, maxValue and decimalPlaces, and reports blur to $ctrl.onBlur.
        /// Both buttons have tabindex -1, so only the input takes keyboard focus.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<div class=""number-spinner clearfix"">
    <div class=""spinner-column"">
        <button type=""button""
                tabindex=""-1""
                ng-disabled=""$ctrl.disabled || $ctrl.isBtnDownDisabled""
                ng-click=""$ctrl.spin(-1)""
                class=""btn btn-primary btn-icon spinner-decrement"">
            <span class=""fa-solid fa-minus ssicon ssicon-minus""></span>
        </button>
    </div>
    <div class=""spinner-column"">
        <input type=""text""
               number-format
               min-value=""$ctrl.minValue""
               max-value=""$ctrl.maxValue""
               ng-blur=""$ctrl.onBlur($event)""
               decimal-places=""$ctrl.decimalPlaces""
               class=""spinner-input""
               ng-disabled=""$ctrl.disabled""
               ng-required=""$ctrl.required"" />
    </div>
    <div class=""spinner-column"">
        <button type=""button""
                tabindex=""-1""
                ng-disabled=""$ctrl.disa");
// Resumes mid-identifier: "$ctrl.disa" from the previous write plus "bled" here gives
// "$ctrl.disabled". Splitting or reordering these two writes would break the ng-disabled
// expression on the increment button.
WriteLiteral(@"bled || $ctrl.isBtnUpDisabled""
                ng-click=""$ctrl.spin(1)""
                class=""btn btn-primary btn-icon spinner-increment"">
            <span class=""fa-solid fa-plus ssicon ssicon-plus""></span>
        </button>
    </div>
</div>

");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "6a4e8054747a4769310353dcac7caa6cf7ca326b133f4c962c10a41b7ac0df9c", "/Views/General/OptionList.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/OptionList.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_OptionList : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes a flex container around the transcluded options. flex-column is added only when
        /// orientation strictly equals 'vertical'. Any other value, including an unset one, lays
        /// the options out in a row.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<ng-transclude class=""d-flex h-100""
               ng-class=""{ 'flex-column' : $ctrl.orientation === 'vertical' }""></ng-transclude>
");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "023b98a790731d7823210a2e44329a05f4639dd88112abf23ac91c6bda964467", "/Views/General/Primitives/DateTimeFormat.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/Primitives/DateTimeFormat.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_Primitives_DateTimeFormat : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes two mutually exclusive spans keyed on $ctrl.isValid. A valid date is formatted in
        /// the browser by the AngularJS date filter using $ctrl.format. An invalid date instead
        /// shows italic text taken from ServerResources.InvalidDate, which the server resolves
        /// while the page renders.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
// Opens the invalid-date span and leaves it unclosed. The next two calls fill in its text and then
// close it.
WriteLiteral("\r\n<span ng-if=\"$ctrl.isValid\">{{ $ctrl.date | date : $ctrl.format }}</span>\r\n<span ng-if=\"!$ctrl.isValid\" class=\"text-italic\">");
#nullable restore
#line (2,88)-(2,175) "/Views/General/Primitives/DateTimeFormat.cshtml"
// Write HTML-encodes the resource string before output, so markup characters in the text appear
// literally.
Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.InvalidDate);

#line default
#line hidden
#nullable disable
// Closes the span opened in the first literal; without it the markup stays unbalanced.
WriteLiteral("</span>");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "29cd1673ab153baf1fb5c8e508f4ab54dc3df031952574aaa53adbddb913aeb4", "/Views/General/Primitives/Spinner.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/Primitives/Spinner.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_Primitives_Spinner : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes the busy ring, four nested divs for styling. ng-if removes the whole ring from
        /// the DOM whenever $ctrl.isVisible is falsy, instead of just hiding it.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<div class=""busy-ring"" ng-if=""$ctrl.isVisible"">
    <div class=""busy-ring-1""></div>
    <div class=""busy-ring-2""></div>
    <div class=""busy-ring-3""></div>
    <div class=""busy-ring-4""></div>
</div>

");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
namespace AspNetCoreGeneratedDocument
{
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "8ab9f5f57892738a341841c0daeda34498b061ef05f67be2184029e138ca3b15", "/Views/General/Scene.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("Sha256", "7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", "/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Views/General/Scene.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
#line default
#line hidden
    internal sealed class Views_General_Scene : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
#pragma warning disable 1998
        /// <summary>
        /// Writes two canvases. Only the scene canvas has a handler: mousedown passes the event to
        /// $ctrl.onMouseDown. The offscreen canvas has no handlers. Both ids are fixed strings, so
        /// two copies of this template on one page would share the ids "scene" and "offscreen".
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral(@"<div class=""scene-inner"">
    <canvas id=""scene""
            ng-mousedown=""$ctrl.onMouseDown($event)""
            class=""scene""></canvas>
    <canvas id=""offscreen"" 
            class=""offscreen""></canvas>
</div>");
        }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
