using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using IFCoutCommon;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace MDCXDATAo1.XDATAo1
{
    /// <summary>
    /// Licence window. The app store (address in the registry value Services\AppStore) is asked
    /// first, for the user id given or, when that is empty, the one MDCSETUSERID / MDCSADSETUSERID
    /// registered; then the licence saved by IFCoutCommon's sign-in. Without network, service or
    /// answer nothing is licensed. Shown as a dialog it signs in through IFCoutCommon.
    /// </summary>
    public partial class TerrainView : Window
    {
        private string _appId, _userId, _product;
        private bool _bQuazi;
        private string _sRet = "";
        private string _sEmail = "";

        public TerrainView(string appId, string userId, string product)
        {
            InitializeComponent();
            Icon = GetEmbeddedImage("MDCXDATAo1.ifcoutcld.ico");
            _appId = appId;
            _userId = userId ?? "";
            // IFCoutCommon names its products with a leading comma.
            _product = "," + product;
            Title = "Sign into your " + product + " account";
        }

        public async Task<bool> IsTerraineXAsync()
        {
            _bQuazi = false;
            _sRet = "";
            string sStore = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\Services", "AppStore", "") as string ?? "";
            string sUser = _userId.Trim().Length > 0 ? _userId : Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Northwind Tools Inc\MDCIFCout_Cloud\Settings\USERID", "ONLINEUSERID", "") as string ?? "";
            if (sStore.Length > 0 && sUser.Length > 0)
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        string json = await client.GetStringAsync(sStore + "?userid=" + Uri.EscapeDataString(sUser) + "&appid=" + Uri.EscapeDataString(_appId));
                        EntitlementResponse r = JsonConvert.DeserializeObject<EntitlementResponse>(json);
                        _sRet = r.Message;
                        _bQuazi = true;
                        if (r.IsValid)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            return new EntryPoint().IsTerrain(_product);
        }

        /// <summary>
        /// True when the last answer came from the app store.
        /// </summary>
        public bool IsQuazi()
        {
            return _bQuazi;
        }

        public string RetX()
        {
            return _sRet;
        }

        public string Barried()
        {
            return _sEmail;
        }

        public void ReportError(string message, string email, string product)
        {
            new EntryPoint().ReportError("," + product, message);
        }

        private async void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            SignInButton.IsEnabled = false;
            EntryPoint ep = new EntryPoint();
            if (await ep.SignInAsync(_product, EmailBox.Text.Trim(), PasswordBox.Password.Trim()))
            {
                _sEmail = EmailBox.Text.Trim();
                DialogResult = true;
                return;
            }
            MessageText.Text = ep.csMessage;
            SignInButton.IsEnabled = true;
        }

        private BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            }
            catch
            {
                return null;
            }
        }
    }
}
