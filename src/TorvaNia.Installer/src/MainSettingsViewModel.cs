/*
 * Holds the values of an installer settings screen (customer, device, COM port, admin portal
 * address and proxy), checks them, and converts them to and from a list of Setting key/value
 * pairs. UpdateApplicationConfiguration fills the properties from stored settings. The view edits
 * them through setters that mark the view as changed and cancel earlier remote checks. Validate
 * records errors per key, colours field borders and runs the remote customer check and SMTP fetch,
 * and GetApplicationConfiguration produces the final list. Three flags link these steps:
 * _isViewChanged decides whether errors are shown, _isCustomerValidated stops the customer check
 * from repeating, and _isSmtpUpdated stops the SMTP fetch from repeating.
 */
using Eldatix.CD.Deployment.Contract;
using Eldatix.TorvaNia.Licensing;
using Eldatix.TorvaNia.Licensing.Data;
using TorvaNia.Installer.Common;
using TorvaNia.Installer.Common.Proxy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace TorvaNia.Installer
{
    /// <summary>
    /// Setters raise PropertyChanged only when the value actually differs, so assigning the same
    /// value leaves bound views and the validation flags as they are.
    /// </summary>
    public class MainSettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Field initializers run before this body, so _defaultBrush already exists when every
        /// border is set to it, and all borders start neutral. Brand comes from
        /// CommonHelper.GetRegistryBrand and is assigned through its setter.
        /// </summary>
        public MainSettingsViewModel()
        {
            Brand = CommonHelper.GetRegistryBrand();
            _validationErrors = new Dictionary<string, ICollection<string>>();
            _customerIdBorder = _customerSecretBorder = _apUriBorder = _deviceBorder = _comPortBorder = _defaultBrush;
            _proxyHostBorder = _proxyPortBorder = _proxyUserBorder = _proxyPasswordBorder = _defaultBrush;
        }

        private bool _isValid;

        /// <summary>
        /// Validate writes _isValid directly, so a notification for IsValid is raised only when
        /// this setter is used.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
                }
            }
        }

        /// <summary>
        /// Of these mode flags, Validate reads ToUpgrade and ToUninstall: an upgrade refreshes SMTP
        /// values first, and both modes then skip all field checks.
        /// </summary>
        public bool ToInstall { get; set; }
        public bool ToUninstall { get; set; }
        public bool ToUpgrade { get; set; }
        public bool ToModify { get; set; }

        /// <summary>
        /// Fixed captions for the view; they never change, so they raise no notifications.
        /// </summary>
        public string ScopeName
        {
            get
            {
                return "Client";
            }
        }

        public string LabelDevice
        {
            get { return "Device Id"; }
        }

        public string LabelCOM
        {
            get { return "Coges COM port"; }
        }

        public string LabelCustomerSecret
        {
            get { return "Customer Secret"; }
        }

        public string LabelCustomerId
        {
            get { return "Customer ID"; }
        }

        public string LabelLoadCustomer
        {
            get { return "Load from license file"; }
        }

        public string LabelAPUri
        {
            get { return "Admin Portal Address"; }
        }

        public string LabelErrors
        {
            get { return "Errors"; }
        }

        public string LabelProxyHost
        {
            get { return "Proxy Host"; }
        }

        public string LabelProxyPort
        {
            get { return "Proxy Port"; }
        }

        public string LabelProxyUser
        {
            get { return "Proxy Username"; }
        }

        public string LabelProxyPwd
        {
            get { return "Proxy Password"; }
        }

        /// <summary>
        /// Not editable in the view: it comes from a CustomerShortName setting or from the ref
        /// argument of the remote customer check. A non-blank value lets
        /// GetApplicationConfiguration refresh SMTP settings before building its list.
        /// </summary>
        private string _customerShortName = string.Empty;
        private string _customerId = string.Empty;
        private string _brand = string.Empty;
        private string _device = string.Empty;
        private string _comPort = string.Empty;
        private string _customerSecret = string.Empty;
        private string _apUri = string.Empty;

        /// <summary>
        /// Default shop-floor address; only a ShopFloorUri entry passed to
        /// UpdateApplicationConfiguration replaces it, and it is written back without trimming.
        /// </summary>
        private string _shopFloorUri = "https://localhost:44333";

        /// <summary>
        /// When true, Validate asks MainSettingsValidation.IsValidCustomer to confirm the customer;
        /// when false the customer check counts as passed.
        /// </summary>
        private bool _validateCustomer = true;
        /// <summary>
        /// Set by the editing setters, including when UpdateApplicationConfiguration calls them
        /// with a different value, and by a failed license load. Nothing in this class resets it.
        /// Until it is true, errors are still recorded, but borders stay neutral and the error text
        /// stays empty.
        /// </summary>
        private bool _isViewChanged = false;
        /// <summary>
        /// Cleared by the setters of device, secret, customer ID, portal address and the proxy
        /// fields, but not by ComPort or Brand. While it is true, Validate skips the remote
        /// customer call.
        /// </summary>
        private bool _isCustomerValidated = false;

        private string _textErrors = string.Empty;

        private string _proxyHost = string.Empty;
        private string _proxyPort = string.Empty;
        private string _proxyUser = string.Empty;
        private string _proxyPwd = string.Empty;

        /// <summary>
        /// Filled only from stored settings or by UpdateSmtpSettings, and written out by
        /// GetApplicationConfiguration; no property exposes them to the view.
        /// </summary>
        private string _smtpAddress = string.Empty;
        private string _smtpUserName = string.Empty;
        private string _smtpPort = string.Empty;
        private string _smtpSenderAddress = string.Empty;
        private string _smtpPassword = string.Empty;

        private string _supportEmailZalvivia = string.Empty;
        private string _supportEmailMitedor = string.Empty;
        private string _supportEmailValvilia = string.Empty;
        private string _supportEmailDravedor = string.Empty;
        private string _supportEmailNeutral = string.Empty;

        /// <summary>
        /// Cleared by the secret, customer ID, portal address and proxy setters, but not by Device.
        /// It is set once GetSmtpSettings reports success, after which Validate stops fetching.
        /// </summary>
        private bool _isSmtpUpdated = false;
        
        private string _licenseFilePath = string.Empty;

        private string _warningText = string.Empty;
        private Visibility _warningVisibility = Visibility.Collapsed;

        /// <summary>
        /// Borders switch between these two brushes: _defaultBrush when a field passes or errors
        /// are not yet shown, _errorBrush when it fails after the view has changed.
        /// </summary>
        private Brush _defaultBrush = new SolidColorBrush(Color.FromRgb(171, 173, 179));
        private Brush _errorBrush = Brushes.Red;

        /// <summary>
        /// The setter has no equality check and raises no notification, so every assignment, even
        /// of the same path, parses the file again through LoadLicenseFile.
        /// </summary>
        public string LicenseFilePath
        {
            get { return _licenseFilePath; }
            set
            {
                _licenseFilePath = value;
                LoadLicenseFile();
            }
        }


        public string Brand
        {
            get { return _brand; }
            set
            {
                if (_brand != value)
                {
                    _brand = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Brand)));
                }
            }
        }

        /// <summary>
        /// Changing the device cancels the customer check but leaves _isSmtpUpdated alone, because
        /// the SMTP fetch is not given the device.
        /// </summary>
        public string Device
        {
            get { return _device; }
            set
            {
                if (_device != value)
                {
                    _device = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Device)));
                }
            }
        }

        /// <summary>
        /// Keys shared by GetApplicationConfiguration and UpdateApplicationConfiguration, so a
        /// stored list round-trips. Several also serve as PropertyChanged names and error keys. For
        /// example, CustomerSecret raises Key_CustomerSecret, and GetErrors("CustomerSecret") finds
        /// its error, so renaming one of these breaks bindings and error lookup.
        /// </summary>
        private const string Key_BrandID = "BrandId";
        private const string Key_CustomerSecret = "CustomerSecret";
        private const string Key_CustomerId = "CustomerId";
        private const string Key_CustomerShortName = "CustomerShortName";
        private const string Key_ShopFloorUri = "ShopFloorUri";
        private const string Key_AdminPortalUri = "AdminPortalUri";

        private const string Key_DeviceId = "DeviceId";
        private const string Key_CogesComPort = "CogesComPort";

        private const string Key_ProxyHost = "ProxyHost";
        private const string Key_ProxyPort = "ProxyPort";
        private const string Key_ProxyUser = "ProxyUser";
        private const string Key_ProxyPassword = "ProxyPassword";

        private const string Key_EmailFrom = "EmailFrom";
        private const string Key_ZalviviaSupportEmail = "ZalviviaSupportEmail";
        private const string Key_ValviliaSupportEmail = "ValviliaSupportEmail";
        private const string Key_MitedorSupportEmail = "MitedorSupportEmail";
        private const string Key_DravedorSupportEmail = "DravedorSupportEmail";
        private const string Key_NeutralSupportEmail = "NeutralSupportEmail";

        private const string Key_SmtpAddress = "SmtpAddress";
        private const string Key_SmtpUserName = "SmtpUserName";
        private const string Key_SmtpPort = "SmtpPort";
        private const string Key_SmtpPassword = "SmtpPassword";

        /// <summary>
        /// Marks the view changed and clears both remote flags, so the next Validate repeats the
        /// customer check and the SMTP fetch with the new secret.
        /// </summary>
        public string CustomerSecret
        {
            get { return _customerSecret; }
            set
            {
                if (_customerSecret != value)
                {
                    _customerSecret = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_CustomerSecret));
                }
            }
        }

        /// <summary>
        /// Raises the literal "CustomerID", which matches the property and its nameof(CustomerID)
        /// error key, unlike the Key_CustomerId setting key.
        /// </summary>
        public string CustomerID
        {
            get { return _customerId; }
            set
            {
                if (_customerId != value)
                {
                    _customerId = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CustomerID"));
                }
            }
        }

        /// <summary>
        /// The portal address feeds both remote calls and the brand check, so any change forces
        /// both remote calls to run again.
        /// </summary>
        public string AdminPortalUri
        {
            get { return _apUri; }
            set
            {
                if (_apUri != value)
                {
                    _apUri = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_AdminPortalUri));
                }
            }
        }

        /// <summary>
        /// Only marks the view changed: the COM port feeds neither the customer check nor the SMTP
        /// fetch.
        /// </summary>
        public string ComPort
        {
            get { return _comPort; }
            set
            {
                if (_comPort != value)
                {
                    _comPort = value;
                    _isViewChanged = true;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ComPort)));
                }
            }
        }

        /// <summary>
        /// Proxy values feed GetProxySettings, which both remote calls use, so changing any proxy
        /// field forces both calls to run again.
        /// </summary>
        public string ProxyHost
        {
            get { return _proxyHost; }
            set
            {
                if (_proxyHost != value)
                {
                    _proxyHost = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_ProxyHost));
                }
            }
        }

        public string ProxyPort
        {
            get { return _proxyPort; }
            set
            {
                if (_proxyPort != value)
                {
                    _proxyPort = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_ProxyPort));
                }
            }
        }

        public string ProxyUser
        {
            get { return _proxyUser; }
            set
            {
                if (_proxyUser != value)
                {
                    _proxyUser = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_ProxyUser));
                }
            }
        }

        public string ProxyPassword
        {
            get { return _proxyPwd; }
            set
            {
                if (_proxyPwd != value)
                {
                    _proxyPwd = value;
                    _isViewChanged = true;
                    _isCustomerValidated = false;
                    _isSmtpUpdated = false;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Key_ProxyPassword));
                }
            }
        }

        public bool ValidateCustomer
        {
            get { return _validateCustomer; }
            set
            {
                if (_validateCustomer != value)
                {
                    _validateCustomer = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValidateCustomer)));
                }
            }
        }

        /// <summary>
        /// Bindable warning text with a visibility that starts Collapsed; this class only stores
        /// them.
        /// </summary>
        public string WarningText
        {
            get
            {
                return _warningText;
            }
            set
            {
                if (_warningText != value)
                {
                    _warningText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarningText)));
                }
            }
        }

        public Visibility WarningTextVisibility
        {
            get
            {
                return _warningVisibility;
            }
            set
            {
                if (_warningVisibility != value)
                {
                    _warningVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WarningTextVisibility)));
                }
            }         
        }

        /// <summary>
        /// Written only by DisplayErrors: one line per recorded error key, or empty.
        /// </summary>
        public string TextErrorsList
        {
            get { return _textErrors; }
            set
            {
                if (_textErrors != value)
                {
                    _textErrors = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TextErrorsList)));
                }
            }
        }

        /// <summary>
        /// Returns 22 settings in a fixed order, under the keys UpdateApplicationConfiguration
        /// reads.
        /// </summary>
        internal IList<Setting> GetApplicationConfiguration()
        {
            // With the customer check on and a short name known, SMTP values and support emails
            // are fetched first, so the newest values are written. Otherwise the values already
            // held are written as they are.
            if (ValidateCustomer && !string.IsNullOrWhiteSpace(_customerShortName))
            {
                UpdateSmtpSettings("GetAppConfig");
            }

            // Every value is trimmed except the shop-floor address. The portal address also passes
            // through CommonHelper.UpdateUri, and the COM port is normalised by GetComPort, so "3"
            // is stored as "COM3".
            List<Setting> settings = new List<Setting>
            {
                new Setting() { Key = MainSettingsViewModel.Key_BrandID, Value = Brand.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_CustomerSecret, Value = CustomerSecret.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_CustomerId, Value = CustomerID.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_CustomerShortName, Value = _customerShortName.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ShopFloorUri, Value = _shopFloorUri },
                new Setting() { Key = MainSettingsViewModel.Key_AdminPortalUri, Value = CommonHelper.UpdateUri(AdminPortalUri.Trim()) },
                new Setting() { Key = MainSettingsViewModel.Key_DeviceId, Value = Device.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_CogesComPort, Value = GetComPort() },

                new Setting() { Key = MainSettingsViewModel.Key_EmailFrom, Value = _smtpSenderAddress.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ZalviviaSupportEmail, Value = _supportEmailZalvivia.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ValviliaSupportEmail, Value = _supportEmailValvilia.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_MitedorSupportEmail, Value = _supportEmailMitedor.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_DravedorSupportEmail, Value = _supportEmailDravedor.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_NeutralSupportEmail, Value = _supportEmailNeutral.Trim() },

                new Setting() { Key = MainSettingsViewModel.Key_SmtpAddress, Value = _smtpAddress.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_SmtpUserName, Value = _smtpUserName.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_SmtpPort, Value = _smtpPort.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_SmtpPassword, Value = _smtpPassword.Trim() },

                new Setting() { Key = MainSettingsViewModel.Key_ProxyHost, Value = ProxyHost.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ProxyPort, Value = ProxyPort.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ProxyUser, Value = ProxyUser.Trim() },
                new Setting() { Key = MainSettingsViewModel.Key_ProxyPassword, Value = ProxyPassword.Trim() }
            };

            return settings;
        }

        /// <summary>
        /// Each key is looked up with FirstOrDefault, so a missing key leaves the current value and
        /// a repeated key uses its first entry.
        /// </summary>
        internal void UpdateApplicationConfiguration(IList<Setting> settings)
        {
            Setting brandIdSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_BrandID);
            Setting uriSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_AdminPortalUri);
            Setting deviceSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_DeviceId);
            Setting comSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_CogesComPort);
            Setting custSecretSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_CustomerSecret);
            Setting custShortNameSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_CustomerShortName);
            Setting custIdSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_CustomerId);
            Setting sfUriSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ShopFloorUri);

            Setting smtpEmailFrom = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_EmailFrom);

            Setting zalviviaSupportEmail = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ZalviviaSupportEmail);
            Setting valviliaSupportEmail = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ValviliaSupportEmail);
            Setting mitedorSupportEmail = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_MitedorSupportEmail);
            Setting dravedorSupportEmail = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_DravedorSupportEmail);
            Setting neutralSupportEmail = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_NeutralSupportEmail);

            Setting smtpAddress = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_SmtpAddress);
            Setting smtpUserName = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_SmtpUserName);
            Setting smtpPort = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_SmtpPort);
            Setting smtpPassword = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_SmtpPassword);

            Setting proxyHostSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ProxyHost);
            Setting proxyPortSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ProxyPort);
            Setting proxyUserSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ProxyUser);
            Setting proxyPassSetting = settings.FirstOrDefault(s => s.Key == MainSettingsViewModel.Key_ProxyPassword);

            // Bound values go through their setters, which raise PropertyChanged and, when a value
            // differs, mark the view changed and clear the customer and SMTP flags. After loading,
            // the next Validate therefore runs the remote checks again and may show errors at
            // once.
            if (brandIdSetting != null) { Brand = brandIdSetting.Value; }
            if (uriSetting != null) { AdminPortalUri = uriSetting.Value; }
            if (deviceSetting != null) { Device = deviceSetting.Value; }
            if (comSetting != null) { ComPort = comSetting.Value; }
            if (custSecretSetting != null) { CustomerSecret = custSecretSetting.Value; }
            // Short name and shop-floor address have no bound property, so they are written
            // straight to their fields without notification, as are the SMTP and support-email
            // values below.
            if (custShortNameSetting != null) { _customerShortName = custShortNameSetting.Value; }
            if (custIdSetting != null) { CustomerID = custIdSetting.Value; }
            if (sfUriSetting != null) { _shopFloorUri = sfUriSetting.Value; }

            if (smtpEmailFrom != null) { _smtpSenderAddress = smtpEmailFrom.Value; }

            if (zalviviaSupportEmail != null) { _supportEmailZalvivia = zalviviaSupportEmail.Value; }
            if (valviliaSupportEmail != null) { _supportEmailValvilia = valviliaSupportEmail.Value; }
            if (mitedorSupportEmail != null) { _supportEmailMitedor = mitedorSupportEmail.Value; }
            if (neutralSupportEmail != null) { _supportEmailNeutral = neutralSupportEmail.Value; }
            if (dravedorSupportEmail != null) { _supportEmailDravedor = dravedorSupportEmail.Value; }

            // These stored SMTP values stay until UpdateSmtpSettings gets a successful result
            // whose settings pass IsValid.
            if (smtpAddress != null) { _smtpAddress = smtpAddress.Value; }
            if (smtpUserName != null) { _smtpUserName = smtpUserName.Value; }
            if (smtpPort != null) { _smtpPort = smtpPort.Value; }
            if (smtpPassword != null) { _smtpPassword = smtpPassword.Value; }

            if (proxyHostSetting != null) { ProxyHost = proxyHostSetting.Value; }
            if (proxyPortSetting != null) { ProxyPort = proxyPortSetting.Value; }
            if (proxyUserSetting != null) { ProxyUser = proxyUserSetting.Value; }
            if (proxyPassSetting != null) { ProxyPassword = proxyPassSetting.Value; }
        }

        /// <summary>
        /// Records at most one message per key and colours the borders of failing fields. It runs
        /// the customer check and SMTP fetch when their flags require it, then sets _isValid from
        /// HasErrors and refreshes the error text. Errors from earlier runs stay until the matching
        /// check passes, and the license error keys are not touched here.
        /// </summary>
        public void Validate()
        {
            bool wasChanged = false;
            // Set first so that an uninstall or upgrade, which returns early below, ends as valid.
            _isValid = true;

            if (ToUpgrade)
            {
                UpdateSmtpSettings("Validation");
            }

            if (ToUninstall || ToUpgrade) { return; }

            TempLogger.Instance.Write($"Validation is starting for customer {CustomerID} ...");

            // Brand has no border, so only its error is recorded or cleared.
            if (!CommonValidation.IsValueSet(_brand))
            {
                wasChanged |= AddErrorMessage(nameof(Brand), "Invalid brand");
            }
            else
            {
                wasChanged |= ClearErrorMessage(nameof(Brand));
            }

            // Pattern for each checked field below: a failing field turns red only once the view
            // has changed, otherwise its border stays neutral while the error is still recorded. A
            // freshly loaded, unedited screen can therefore show no red and no text yet not be
            // valid.
            if (!CommonValidation.IsValueSet(_customerSecret))
            {
                CustomerSecretBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(Key_CustomerSecret, "Customer secret is not set");
            }
            else
            {
                CustomerSecretBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(Key_CustomerSecret);
            }

            if (!CommonValidation.IsValueSet(_apUri))
            {
                ApUriBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(Key_AdminPortalUri, "Invalid Admin Portal URL");
            }
            else
            {
                ApUriBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(Key_AdminPortalUri);
            }

            if (!CommonValidation.IsValueSet(_device))
            {
                DeviceBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(nameof(Device), "Invalid device ID");
            }
            else
            {
                DeviceBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(nameof(Device));
            }

            // The customer ID must be both set and numeric according to CommonValidation.IsNumber.
            if (!CommonValidation.IsValueSet(_customerId) || !CommonValidation.IsNumber(_customerId))
            {
                CustomerIdBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(nameof(CustomerID), "Invalid customer ID (must be numeric value)");
            }
            else
            {
                CustomerIdBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(nameof(CustomerID));
            }

            // The COM port is optional: an empty value passes, and only a set value must pass
            // CommonValidation.IsValidComPort. Both "COM3" and "3" are accepted forms, and
            // GetComPort later normalises them.
            if (CommonValidation.IsValueSet(_comPort) && !CommonValidation.IsValidComPort(ComPort))
            {
                ComPortBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(nameof(ComPort), "Invalid COM port. Port does not exist or incorrect format (use format COM1, COM2, ... or 1, 2, ...)");
            }
            else
            {
                ComPortBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(nameof(ComPort));
            }

            // The proxy port is optional, but a set value must be numeric.
            if (CommonValidation.IsValueSet(_proxyPort) && !CommonValidation.IsNumber(_proxyPort))
            {
                ProxyPortBorder = IsReadyForValidation() ? _errorBrush : _defaultBrush;
                wasChanged |= AddErrorMessage(Key_ProxyPort, "Invalid Proxy port number (must be numeric value)");
            }
            else
            {
                ProxyPortBorder = _defaultBrush;
                wasChanged |= ClearErrorMessage(Key_ProxyPort);
            }

            // Exclusive or: a host without a port, or a port without a host, fails; both empty or
            // both set passes.
            if ((CommonValidation.IsValueSet(_proxyHost) && !CommonValidation.IsValueSet(_proxyPort))
                || (!CommonValidation.IsValueSet(_proxyHost) && CommonValidation.IsValueSet(_proxyPort)))
            {
                wasChanged |= AddErrorMessage(Key_ProxyHost, "Proxy Host and Port number are optional or must be set together");
            }
            else
            {
                wasChanged |= ClearErrorMessage(Key_ProxyHost);
            }

            // User and password must be both set or both empty, but only when a host is set;
            // without a host any earlier user/password error is cleared.
            if (CommonValidation.IsValueSet(_proxyHost))
            {
                if ((CommonValidation.IsValueSet(_proxyUser) && !CommonValidation.IsValueSet(_proxyPwd))
                    || (!CommonValidation.IsValueSet(_proxyUser) && CommonValidation.IsValueSet(_proxyPwd)))
                {
                    wasChanged |= AddErrorMessage(Key_ProxyUser, "Proxy Username and Password are optional or must be set together");
                }
                else
                {
                    wasChanged |= ClearErrorMessage(Key_ProxyUser);
                }
            }
            else
            {
                wasChanged |= ClearErrorMessage(Key_ProxyUser);
            }

            // Brand and portal address must agree according to BrandUriValidation.Validate. An
            // empty address is already reported above, so in that case this key is just cleared.
            if (CommonValidation.IsValueSet(_apUri) && !BrandUriValidation.Validate(_apUri, Brand))
            {
                wasChanged |= AddErrorMessage("APUriBrandValidation", "Admin Portal URL is not suitable for current brand");
            }
            else
            {
                wasChanged |= ClearErrorMessage("APUriBrandValidation");
            }

            // The remote customer check runs only while _isCustomerValidated is false.
            // _customerShortName is passed by ref, so the call may replace the short name that
            // GetApplicationConfiguration depends on. A failure leaves the flag false, so the next
            // Validate tries again.
            if (!_isCustomerValidated)
            {
                if (ValidateCustomer &&
                    !MainSettingsValidation.IsValidCustomer(_customerSecret, _device, _customerId, Brand, _apUri, GetProxySettings(), ref _customerShortName))
                {
                    // AddErrorMessage keeps an existing entry. If the secret is empty, the key
                    // already holds "Customer secret is not set", and that message stays instead
                    // of this one.
                    wasChanged |= AddErrorMessage(Key_CustomerSecret, "Customer validation has failed");
                }
                else
                {
                    // Clears only when a secret exists, so a pass or a disabled check does not
                    // erase the missing-secret error recorded above; the flag is set either way.
                    if (CommonValidation.IsValueSet(_customerSecret))
                    {
                        wasChanged |= ClearErrorMessage(Key_CustomerSecret);
                    }
                    _isCustomerValidated = true;
                }
            }

            // Fetches once per change of its inputs; a fetch that reports failure leaves the flag
            // false, so it is tried again on the next run.
            if (!_isSmtpUpdated)
            {
                UpdateSmtpSettings("Validation");
            }

            // HasErrors counts every key, including the license and brand/address keys, so any of
            // them keeps the settings invalid.
            _isValid = !HasErrors;
            DisplayErrors();

            TempLogger.Instance.Write($"Validation passed for customer {CustomerID}. Errors count: {_validationErrors.Count}");
        }

        /// <summary>
        /// Checks only for null. A non-null license clears the not-found error and refreshes the
        /// text; a null one adds the error and leaves showing it to the caller.
        /// </summary>
        private bool IsLicenseValid(CustomerLicense license)
        {
            if (license == null)
            {
                AddErrorMessage("LicenseNotFound", "License file not valid");
                return false;
            }

            ClearErrorMessage("LicenseNotFound");
            DisplayErrors();
            return true;
        }

        /// <summary>
        /// A parse message wins: it is recorded and shown, and the license is ignored. On success
        /// only the secret and customer ID are copied, through their setters, which mark the view
        /// changed and force both remote checks again.
        /// </summary>
        private void LoadLicenseFile()
        {
            string errorMessage = "";
            CustomerLicense license = CommonHelper.ParseLicenceFile(LicenseFilePath, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                AddErrorMessage("LicenseParseError", errorMessage);
                _isViewChanged = true;
                DisplayErrors();
                return;
            }

            // Cleared before the null check, so loading a good file removes an earlier parse error
            // even if the not-found error then appears.
            ClearErrorMessage("LicenseParseError");
            if (!IsLicenseValid(license))
            {
                _isViewChanged = true;
                DisplayErrors();
                return;
            }

            CustomerSecret = license.CustomerSecret;
            CustomerID = license.CustomerId;
        }

        /// <summary>
        /// SMTP fields change only when GetSmtpSettings succeeds and returns settings whose IsValid
        /// is true, with null parts stored as empty strings. The updated flag is set on any
        /// successful call, even when the settings were rejected. Support emails are copied
        /// whenever settings come back, even if the call reported failure. The source argument only
        /// labels the log line.
        /// </summary>
        private AdminSmtpSettings UpdateSmtpSettings(string source)
        {
            TempLogger.Instance.Write($"Trying to get SMTP settings for customer {CustomerID}");
            AdminSmtpSettings apSettings;

            if (MainSettingsValidation.GetSmtpSettings(CustomerSecret, CustomerID, Brand, AdminPortalUri, GetProxySettings(), out apSettings))
            {
                if (apSettings != null && apSettings.IsValid())
                {
                    _smtpAddress = apSettings.ServerAddress ?? string.Empty;
                    _smtpPort = apSettings.PortNo ?? string.Empty;
                    _smtpUserName = apSettings.UserName ?? string.Empty;
                    _smtpPassword = apSettings.Password ?? string.Empty;
                    _smtpSenderAddress = apSettings.SenderAddress ?? string.Empty;
                }

                _isSmtpUpdated = true;
                TempLogger.Instance.Write($"SMTP settings are updated in {source}.");
            }

            if (apSettings != null)
            {
                _supportEmailZalvivia = apSettings.ZalviviaSupportEmail ?? string.Empty;
                _supportEmailMitedor = apSettings.MitedorSupportEmail ?? string.Empty;
                _supportEmailDravedor = apSettings.DravedorSupportEmail ?? string.Empty;
                _supportEmailValvilia = apSettings.ValviliaSupportEmail ?? string.Empty;
                _supportEmailNeutral = apSettings.NeutralSupportEmail ?? string.Empty;

                TempLogger.Instance.Write("Support emails were updated from AP");
            }

            return apSettings;
        }

        /// <summary>
        /// Each key holds a single message and the first one wins: adding to an existing key
        /// changes nothing and returns false; true means a new entry was made.
        /// </summary>
        private bool AddErrorMessage(string errorKey, string message)
        {
            if(!_validationErrors.ContainsKey(errorKey))
            {
                _validationErrors.Add(errorKey, new List<string> { message });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when an entry was removed; clearing an absent key does nothing.
        /// </summary>
        private bool ClearErrorMessage(string errorKey)
        {
            if (_validationErrors.ContainsKey(errorKey))
            {
                _validationErrors.Remove(errorKey);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gate for showing errors and red borders: true once the view has been edited or a license
        /// load failed.
        /// </summary>
        private bool IsReadyForValidation()
        {
            return _isViewChanged;
        }

        /// <summary>
        /// An empty property name tells WPF bindings that every property changed, so all bound
        /// values are read again.
        /// </summary>
        public void RefreshUi()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        #region Validation Support


        /// <summary>
        /// Maps an error key to its messages. Keys are property names where they match a bound
        /// field, plus named keys such as "APUriBrandValidation", "LicenseNotFound" and
        /// "LicenseParseError". Each list holds one message, because AddErrorMessage never appends.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors;

        /// <summary>
        /// Returns null for an empty name or a key with no error, otherwise that key's one-message
        /// list.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _validationErrors[propertyName];
        }

        public bool HasErrors
        {
            get
            {
                return _validationErrors.Count > 0;
            }
        }

        /// <summary>
        /// Shows the first message of each key on its own line; with Device and CustomerID failing,
        /// the text has two lines. An unedited view or no errors gives empty text.
        /// </summary>
        private void DisplayErrors()
        {
            if (!IsReadyForValidation() || _validationErrors.Count == 0)
            {
                TextErrorsList = string.Empty;
                return;
            }

            StringBuilder errorText = new StringBuilder();

            foreach (var error in _validationErrors.Keys)
            {
                if (_validationErrors[error].Count != 0)
                {
                    errorText.AppendFormat("{0}{1}", _validationErrors[error].First(), Environment.NewLine);
                }
            }

            TextErrorsList = errorText.ToString();
        }
        #endregion

        /// <summary>
        /// Returns null unless both host and port are non-blank, so a half-filled proxy reaches the
        /// remote calls as no proxy. A blank user or password becomes null. Example: host " proxy
        /// ", port "8080" and no user give Host "proxy", Port "8080", UserName null.
        /// </summary>
        private ProxySettings GetProxySettings()
        {
            if (string.IsNullOrWhiteSpace(ProxyHost) || string.IsNullOrWhiteSpace(ProxyPort))
            {
                return null;
            }

            ProxySettings settings = new ProxySettings
            {
                Host = ProxyHost.Trim(),
                Port = ProxyPort.Trim(),
                UserName = string.IsNullOrWhiteSpace(ProxyUser) ? null : ProxyUser.Trim(),
                Password = string.IsNullOrWhiteSpace(ProxyPassword) ? null : ProxyPassword.Trim()
            };

            return settings;
        }

        /// <summary>
        /// Blank gives empty; a numeric value gets the prefix, so "3" becomes "COM3"; anything else
        /// is upper-cased and trimmed, so " com4" becomes "COM4".
        /// </summary>
        private string GetComPort()
        {
            if (string.IsNullOrWhiteSpace(ComPort))
            {
                return string.Empty;
            }

            if (CommonValidation.IsNumber(ComPort))
            {
                return $"COM{ComPort.Trim()}";
            }

            return ComPort.ToUpper().Trim();
        }

        #region Various Border Colors

        /// <summary>
        /// Each border starts as _defaultBrush from the constructor. Validate switches the secret,
        /// customer ID, portal, device, COM port and proxy port borders between that and
        /// _errorBrush.
        /// </summary>
        private Brush _customerIdBorder;
        private Brush _customerSecretBorder;
        private Brush _apUriBorder;
        private Brush _deviceBorder;
        private Brush _comPortBorder;
        private Brush _proxyHostBorder;
        private Brush _proxyPortBorder;
        private Brush _proxyUserBorder;
        private Brush _proxyPasswordBorder;

        public Brush CustomerSecretBorder
        {
            get => _customerSecretBorder;
            set
            {
                if(_customerSecretBorder != value)
                {
                    _customerSecretBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomerSecretBorder)));
                }
            }
        }

        public Brush CustomerIdBorder
        {
            get => _customerIdBorder;
            set
            {
                if(_customerIdBorder != value)
                {
                    _customerIdBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CustomerIdBorder)));
                }
            }
        }

        public Brush ApUriBorder
        {
            get => _apUriBorder;
            set
            {
                if(_apUriBorder != value)
                {
                    _apUriBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ApUriBorder)));
                }
            }
        }

        public Brush DeviceBorder
        {
            get => _deviceBorder;
            set
            {
                if(_deviceBorder != value)
                {
                    _deviceBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeviceBorder)));
                }
            }
        }

        public Brush ComPortBorder
        {
            get => _comPortBorder;
            set
            {
                if(_comPortBorder != value)
                {
                    _comPortBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ComPortBorder)));
                }
            }
        }

        /// <summary>
        /// Starts Collapsed; nothing in this class changes it.
        /// </summary>
        private Visibility _proxyVisibility = Visibility.Collapsed;

        public Visibility ProxyVisibility
        {
            get => _proxyVisibility;
            set
            {
                if(_proxyVisibility != value)
                {
                    _proxyVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProxyVisibility)));
                }
            }
        }

        public Brush ProxyHostBorder
        {
            get => _proxyHostBorder;
            set
            {
                if(_proxyHostBorder != value)
                {
                    _proxyHostBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProxyHostBorder)));
                }
            }
        }

        /// <summary>
        /// The only proxy border that Validate sets, following the proxy port number check.
        /// </summary>
        public Brush ProxyPortBorder
        {
            get => _proxyPortBorder;
            set
            {
                if(_proxyPortBorder != value)
                {
                    _proxyPortBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProxyPortBorder)));
                }
            }
        }

        public Brush ProxyUserBorder
        {
            get => _proxyUserBorder;
            set
            {
                if(_proxyUserBorder != value)
                {
                    _proxyUserBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProxyUserBorder)));
                }
            }
        }

        public Brush ProxyPasswordBorder
        {
            get => _proxyPasswordBorder;
            set
            {
                if(_proxyPasswordBorder != value)
                {
                    _proxyPasswordBorder = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProxyPasswordBorder)));
                }
            }
        }
        #endregion
    }
}
