/*
 * Runs a sign-in and licence check window shared by several product names. ExactPointAsync or
 * SignInAsync first set _ProductName, which the registry paths depend on. IsTerrain then looks for
 * a cached licence in the registry. If none is found, the window is shown, and SignIn or
 * Window_Loaded calls CheckTerrain, which sends the boundary id, email and encrypted password to a
 * licence server and caches the result when the answer contains "800-". The fields Email,
 * Password, retCode and m_bExactPoint carry state between these steps, and callers read the
 * outcome from m_bExactPoint or retCode afterwards. Pingal and ReportError send usage and error
 * reports to fixed HTTP endpoints.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace IFCoutCommon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class IFCExact : Window
    {
        /// <summary>
        /// Identifier sent as the first field of the licence query; set by ExactPointAsync or
        /// SignInAsync before any server call.
        /// </summary>
        private string _IsPointInBoundary = "";
        /// <summary>
        /// Becomes true once a licence is confirmed, either from the cached registry value or from
        /// a server answer containing "800-"; ExactPoint and both async entry points return it.
        /// </summary>
        private bool m_bExactPoint;
        string Email = "";
        /// <summary>
        /// Holds the encrypted, Base64-wrapped password, either read from the GUIDREV registry
        /// value or produced by SinginAsync from PasswordEnc.
        /// </summary>
        string Password = "";
        string EntryDate = "";
        /// <summary>
        /// Symmetric key for EncryptString and DecryptString; its UTF-8 byte length must be 16, 24
        /// or 32 or Aes rejects it.
        /// </summary>
        string key = "REPLACE_WITH_32_CHARACTER_KEY___";
        bool _infoFound;
        /// <summary>
        /// Outcome of the last check: a server response body, an HTTP status name, an "Error-309
        /// ..." text or "PERPETUAL".
        /// </summary>
        internal string retCode = "";
        /// <summary>
        /// Set by ReadLangRegistry when a non-English language key is stored; Translate only calls
        /// EntryPoint while it is true.
        /// </summary>
        bool bTranslate = false;
        /// <summary>
        /// Created lazily by Translate on first use and reused afterwards.
        /// </summary>
        EntryPoint ep = null;
        private string _ProductName = "";
        /// <summary>
        /// Plain password from the form or from SignInAsync; SinginAsync encrypts it into Password.
        /// </summary>
        private string PasswordEnc = "";
        private string _UserId = "";
        private string _ArcId = "";
        private bool _bAdesk = false;
        /// <summary>
        /// True when saved credentials put the window into wait mode, which makes Window_Loaded run
        /// the server check without user input.
        /// </summary>
        private bool bCIFC = false;

        internal IFCExact()
        {
            InitializeComponent();
            var icon = GetEmbeddedImage("IFCoutCommon.ifcoutcld.ico");
            Icon = icon;
            string sLang = "";
            // Must run before the Translate calls below, because it is what sets bTranslate.
            ReadLangRegistry ("Language", "Key", ref sLang);
            Title = Translate("Singin");
            WaitText.Text =Translate("Checking Licence ... Please Wait...");
            Email1.Text =Translate("Email");
            
            ConfirmPW.Text = Translate("Password");
            SignInButton.Content = Translate("SignIn");
            Cancel.Content = Translate("Cancel");
            Cancel.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Returns true, and turns translation on, only for a non-empty value other than "en". A
        /// null value becomes "", and any exception returns false.
        /// </summary>
        private bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string sk = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection;
                csValue = (string)Registry.GetValue(sk, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0)
                {
                    return false;
                }
                bTranslate = true;
                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns s unchanged when translation is off or when EntryPoint throws; otherwise it
        /// returns the translated text.
        /// </summary>
        private string Translate(string s)
        {
            string st = s;
            if (bTranslate)
            {
                try
                {
                    if (ep == null)
                    {
                        ep = new EntryPoint();
                    }
                    string sReturn = ep.Translate(s);
                    return sReturn;
                }
                catch
                {
                    return st;
                }
            }
            else
            {
                return st;
            }
        }


        internal string GetIFCCode()
        {
            return retCode;
        }
        internal bool ExactPoint()
        {
            return m_bExactPoint;
        }
        /// <summary>
        /// Loads an embedded resource stream as a WPF bitmap, returning null on any failure so the
        /// window keeps its default icon.
        /// </summary>
        System.Windows.Media.Imaging.BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                if (name != null && assembly != null)
                {
                    return System.Windows.Media.Imaging.BitmapFrame.Create(assembly.GetManifestResourceStream(name));
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Uses the same read pattern as ReadFromRegistry, but on a fixed key that does not depend
        /// on the product; on an empty value csValue is left untouched.
        /// </summary>
        private bool ReadFromRegistry1(string csKey, ref string csValue)
        {
            try
            {
                string sk = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Notepad\";
                string sReturn = "";
                sReturn = (string)Registry.GetValue(sk, csKey, "");
                if (sReturn == null)
                {
                    csValue = "";
                    return false;
                }
                if (sReturn.Length == 0)
                {
                    return false;
                }
                csValue = sReturn;
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reverses EncryptString. It takes the first 16 bytes as the IV and the next 16 as
        /// ciphertext, then decrypts with zero padding, so callers strip trailing '\0'. Any failure
        /// returns "".
        /// </summary>
        string DecryptString(string cipherText, string keyString)
        {
            try
            {
                // cipherText is the Base64 text EncryptString produced, after Base64Decode has
                // removed the outer Base64 layer.
                var fullCipher = Convert.FromBase64String(cipherText);

                var iv = new byte[16];
                var cipher = new byte[16];

                Buffer.BlockCopy(fullCipher, 0, iv, 0, iv.Length);
                Buffer.BlockCopy(fullCipher, iv.Length, cipher, 0, iv.Length);
                var key = System.Text.Encoding.UTF8.GetBytes(keyString);

                using (var aesAlg = Aes.Create())
                {
                    aesAlg.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                    using (var decryptor = aesAlg.CreateDecryptor(key, iv))
                    {
                        string result;
                        using (var msDecrypt = new MemoryStream(cipher))
                        {
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using (var srDecrypt = new StreamReader(csDecrypt))
                                {
                                    result = srDecrypt.ReadToEnd();
                                }
                            }
                        }

                        return result;
                    }
                }
            }
            catch
            {
                return "";
            }
        }

        string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Only the two recognised product names get a path. For any other name sk stays "",
        /// GetValue throws on the missing root, and the catch returns false.
        /// </summary>
        private bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string sk ="";
                if (_ProductName.Equals(",IFCout"))
                {
                     sk = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout\Settings\" + csSection;
                }
                else if(_ProductName.Equals(",IFCout-Cloud"))
                {
                    sk = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\" + csSection;
                }
                string sReturn = (string)Registry.GetValue(sk, csKey, "");
                if (sReturn == null)
                {
                    csValue = "";
                    return false;
                }
                if (sReturn.Length == 0)
                {
                    return false;
                }
                csValue = sReturn;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reloads Email, Password and EntryDate from the registry. It returns true only when both
        /// User and GUIDREV are present; EntryDate is filled separately and never affects the
        /// result.
        /// </summary>
        private bool InfoSaved()
        {
            try
            {
                _infoFound = false;
                Email = "";
                string sMail = "";
                string entryDateB64 = "";
                Password = "";
                EntryDate = "";
                // Stored values are Base64 twice over: Base64Decode removes the layer added by
                // Base64Encode, leaving the text DecryptString expects.
                if (ReadFromRegistry1("TextSizeCtrls21", ref entryDateB64))
                {
                    EntryDate = DecryptString(Base64Decode(entryDateB64), key).Trim('\0');
                }
                if (ReadFromRegistry("Product", "User", ref sMail))
                {
                    Email = sMail;
                    if (ReadFromRegistry("Product", "GUIDREV", ref Password))
                    {
                        _infoFound = true;
                    }
                }
                return _infoFound;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Cached licence check. It needs saved credentials and an IFCFormat value that decrypts to
        /// "PERPETUAL"; on success it sets retCode and m_bExactPoint without contacting the server.
        /// </summary>
        private bool IsTerrain()
        {
            try
            {
                if (InfoSaved())
                {
                    string s = "";
                    if (ReadFromRegistry("Product", "IFCFormat", ref s))
                    {
                        string r = DecryptString(Base64Decode(s), key).Trim('\0');
                        if (r.Equals("PERPETUAL"))
                        {
                            retCode = "PERPETUAL";
                            m_bExactPoint = true;
                            return true;
                        }
                    }
                }
               
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Checks the platform's network-availability flag first, then tries a one-second ping to a
        /// fixed host.
        /// </summary>
        private bool IsConnected()
        {
           
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    return true;
                }
            }
            catch
            {
            }

            try
            {
                System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
                String host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                System.Net.NetworkInformation.PingOptions pingOptions = new System.Net.NetworkInformation.PingOptions();
                System.Net.NetworkInformation.PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                return true;
            }
            catch (Exception )
            {
               return true;
            }
        }

        /// <summary>
        /// Shows the window modally and returns once it closes. With saved credentials it hides the
        /// sign-in grid and shows the wait text, and bCIFC makes Window_Loaded run CheckTerrain.
        /// Otherwise the user signs in through SignIn. ExactPointAsync then reads m_bExactPoint.
        /// </summary>
        private Task<bool> CheckVELRENIA()
        {
            bCIFC = false;
            m_bExactPoint = false;
            if (Email.Trim().Length > 0 && Password.Trim().Length > 0)
            {
                SignInGrid.Visibility = System.Windows.Visibility.Collapsed;
                WaitText.Visibility = System.Windows.Visibility.Visible;
                bCIFC = true;
                ShowDialog();
                // telling the user that we are computing the code.
            }
            else
            {
                
                if (_ProductName.Equals(",IFCout-Cloud"))
                {
                    Title = "Sign into your IFCout Cloud Account";
                }
                else if(_ProductName.Equals(",IFCout"))
                {
                    Title = "Sign into your IFCout Account";
                }
                ShowDialog();
            }
            return Task.FromResult(bCIFC);
        }

        /// <summary>
        /// Maps the product name to an application id and a title. It tries the cached licence,
        /// then connectivity, then the dialog, and returns m_bExactPoint. Names keep their leading
        /// comma, which separates them from the password in CheckTerrain's URL.
        /// </summary>
        internal async Task<bool> ExactPointAsync(string sProduct, string sPointInBoundary, bool bAdesk, string UserId)
        {
            _ProductName = sProduct;
            _bAdesk = bAdesk;
            _UserId = UserId;
            if(sProduct.Equals(",IFCout-Cloud"))
            {
                _ArcId = "IFCOUT_CLOUD_APP_ID";
                Title = "Sign into your IFCout Cloud account";
            }
            else if (sProduct.Equals(",IFCout"))
            {
                _ArcId = "IFCOUT_APP_ID";
                Title = "Sign into your IFCout account";
            }
            else if (sProduct.Equals(",LINKo7"))
            {
                _ArcId = "LINKO7_APP_ID";
                Title = "Sign into your LINKo7 account";
            }
            else if (sProduct.Equals(",REVMo8"))
            {
                _ArcId = "REVMO8_APP_ID";
                Title = "Sign into your REVMo8 account";
            }
            else if (sProduct.Equals(",PLANTo3"))
            {
                _ArcId = "PLANTO3_APP_ID";
                Title = "Sign into your PLANTo3 account";
            }

            _IsPointInBoundary = sPointInBoundary;
            
            if(IsTerrain())
            {
                return true;
            }
            
            if (!IsConnected())
            {
                string sMessage1 = "No Internet Connection was detected, cannot verify the License. IFCout will not run until the internet connection is restored.";
                DisplayMessage(sMessage1);
                return false;
            }

           
            await CheckVELRENIA();
            
            return m_bExactPoint;
        }
        /// <summary>
        /// Sets the product first so that ReadFromRegistry resolves the matching settings key.
        /// </summary>
        internal bool IsTerrain(string sProduct)
        {
            _ProductName = sProduct;
            return IsTerrain();
        }
        /// <summary>
        /// Signs in with the credentials of another window, without showing this one.
        /// </summary>
        internal async Task<bool> SignInAsync(string sProduct, string sPointInBoundary, string sEmail, string sPassword)
        {
            _ProductName = sProduct;
            _IsPointInBoundary = sPointInBoundary;
            Email = sEmail;
            PasswordEnc = sPassword;
            // SinginAsync validates Email, encrypts PasswordEnc into Password and runs
            // CheckTerrain, all without showing the window.
            await SinginAsync();
            return m_bExactPoint;
        }
        /// <summary>
        /// Translates the message before showing it, so callers pass English text.
        /// </summary>
        private void DisplayMessage(string message)
        {
            ErrorMessageLabel.Text = Translate(message);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            SignIn();
        }

       

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Puts the outcome in retCode instead of returning it. On success retCode holds the body;
        /// on failure, the status name such as "NotFound"; on an exception, "Error-309 " plus the
        /// message. Callers read retCode after awaiting.
        /// </summary>
        private async Task GetCodeAsync(string s)
        {
            try
            {
            retCode = "";
            // Use this code inside an async Task. 
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            using (HttpClient client = new HttpClient())
            {
                HttpResponseMessage response = await client.GetAsync(s);
                if (response.IsSuccessStatusCode)
                {
                    string responseBody = await response.Content.ReadAsStringAsync();
                    if (responseBody != null)
                    {
                        retCode = responseBody;
                        return;
                    }
                }
                else
                {

                    retCode = response.StatusCode.ToString();
                }
                return;
            }
            }
            catch (Exception ex)
            {
                
                retCode = "Error-309 " + ex.Message;
            }
        }
        private string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Encrypts with the random IV that Aes.Create generates and with zero padding, and returns
        /// Base64 of the IV followed by the ciphertext. For example, a 10-byte text pads to one
        /// 16-byte block, giving a 32-byte result and 44 Base64 characters.
        /// </summary>
        string EncryptString(string text, string keyString)
        {
            byte[] key = System.Text.Encoding.UTF8.GetBytes(keyString);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, aesAlg.IV))
                {
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(text);
                            }
                        }

                        // The CryptoStream has been disposed by this point, so the final padded
                        // block is already in msEncrypt before ToArray.
                        var iv = aesAlg.IV;

                        var decryptedContent = msEncrypt.ToArray();

                        var result = new byte[iv.Length + decryptedContent.Length];

                        Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
                        Buffer.BlockCopy(decryptedContent, 0, result, iv.Length, decryptedContent.Length);

                        return Convert.ToBase64String(result);
                    }
                }
            }
        }
        /// <summary>
        /// Writes only for the two recognised product names; other names write nothing, and
        /// exceptions are swallowed.
        /// </summary>
        private void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                if (_ProductName.Equals(",IFCout"))
                {
                    RegistryKey rk = Registry.CurrentUser;
                    rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }
                else if(_ProductName.Equals(",IFCout-Cloud"))
                {
                    RegistryKey rk = Registry.CurrentUser;
                    rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                    rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\MDCIFCout_Cloud\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores s2 as Base64 of EncryptString's output, the form IsTerrain reads back through
        /// Base64Decode and DecryptString.
        /// </summary>
        void SetTerrain(string s2)
        {
            try
            {
                WriteToRegistry("Product", "IFCFormat", Base64Encode(EncryptString(s2, key)));

            }
            catch
            {
            }
        }

        /// <summary>
        /// Server licence check. An answer containing "800-" sets m_bExactPoint. A "PERPETUAL"
        /// answer caches the licence and credentials so later IsTerrain calls skip the server. A
        /// "FREE" answer longer than 25 characters caches the credentials and shows the text. Any
        /// non-empty retCode is shown at the end.
        /// </summary>
        private async Task CheckTerrain()
        {
            DisplayMessage("");
            m_bExactPoint = false;
            // The licence server's address is the registry value Services\LicenceServer.
            string sServer = "";
            ReadFromRegistry("Services", "LicenceServer", ref sServer);
            // With server S, boundary B, email E, password P and product ",X", the URL is
            // "S/api/IsActiveNetwork/B,E,P,X".
            string sURL = sServer + "/api/IsActiveNetwork/" + _IsPointInBoundary + "," + Email + "," + Password + _ProductName;
            await GetCodeAsync(sURL);
            if (retCode.Contains("800-"))
            {
                m_bExactPoint = true;
                try
                {
                    // Drops the first four characters, the "800-" prefix when it opens the answer;
                    // "800-PERPETUAL" gives "PERPETUAL". The Contains check guarantees at least
                    // four characters.
                    string sChar = retCode.Substring(4, retCode.Length-4);
                    if (sChar.Contains("PERPETUAL"))
                    {
                        SetTerrain("PERPETUAL");
                        retCode = "PERPETUAL";
                        WriteToRegistry("Product", "User", Email);
                        WriteToRegistry("Product", "GUIDREV", Password);
                    }
                    else if (sChar.Contains("FREE"))
                    {
                        try
                        {
                            if (sChar.Length > 25  )
                            {
                                WriteToRegistry("Product", "User", Email);
                                WriteToRegistry("Product", "GUIDREV", Password);
                                DisplayMessage(sChar);
                            }
                        }
                        catch
                        {
                            
                        }
                    }
                 }
                catch
                {
                    // Any exception in this branch closes the window, with m_bExactPoint already
                    // true.
                    Close();
                }
            }
            // ToUpper lets this match the "Error-309" prefix written by GetCodeAsync and GetCode.
            if (retCode.ToUpper().Contains("ERROR-309"))
            {
                // No network, service or answer: not licensed.
                DisplayMessage(retCode);
            }
            else if (retCode.Length > 0)
            {
                DisplayMessage(retCode);
            }
        }

         /// <summary>
         /// Checks connectivity, a non-empty email and a trimmed password of at least 6 characters
         /// before SinginAsync. It closes the window only when a licence is confirmed. Being async
         /// void, it catches its own exceptions.
         /// </summary>
         private async void SignIn()
        {
            try
            {
                if (!IsConnected())
                {
                    string sMessage1 = "No Internet connection was detected";
                    DisplayMessage(sMessage1); return;
                }
                Email = UserNameBox.Text.Trim();
                if (Email.Length < 1)
                {
                    DisplayMessage("Email cannot be null");
                    return;
                }
                PasswordEnc = confTextBox.Password.Trim();
                if (PasswordEnc.Length < 6)
                {
                    DisplayMessage("Password must be at least 6 characters");
                    return;
                }
                if (await SinginAsync())
                {
                    Close();
                }
            }
            catch
            {
            }
        }

         /// <summary>
         /// MailAddress also accepts display-name forms such as "Name &lt;address&gt;"; comparing
         /// Address with the input rejects those and any surrounding text.
         /// </summary>
         bool IsValidEmail()
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(Email);
                return addr.Address == Email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the email, then encrypts PasswordEnc into Password. The IV is fresh on every
        /// call, so the encrypted text differs each time. Then it runs CheckTerrain and returns
        /// m_bExactPoint.
        /// </summary>
        private async Task<bool> SinginAsync()
        {
            try
            {
                if (!IsValidEmail())
                {
                    DisplayMessage("Invalid Email");
                    return false;
                }

               

                Password = Base64Encode(EncryptString(PasswordEnc, key));
                await CheckTerrain();
            }
            catch (Exception ex)
            {
                DisplayMessage(ex.Message + " Error Singing in");
                return true;
            }
            return m_bExactPoint;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
        }

        /// <summary>
        /// Acts only in wait mode. An "800-" answer closes the window; any other answer is shown in
        /// red in the wait text and the window stays open.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bCIFC)
            {
            await CheckTerrain();
            if(retCode.Contains("800-"))
            {
                    Close();
                }
            else
            {
                    WaitText.Foreground = System.Windows.Media.Brushes.DarkRed;
                    WaitText.Text = "Error siging in "   + retCode + " Please try again later.";
                }
            }
        }

        /// <summary>
        /// Synchronous GET with a 30-second timeout. It returns the body, or "Error-309 " plus the
        /// exception message, the same error prefix GetCodeAsync uses.
        /// </summary>
        private string GetCode(string s)
        {
            try
            {
                string sReturn = "";
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                WebRequest wr = WebRequest.Create(s);
                wr.Method = "GET";
                wr.Timeout = 30000;
                using (WebResponse webResponse = wr.GetResponse())
                {
                    Stream answer = webResponse.GetResponseStream();
                    using (StreamReader _answer = new StreamReader(answer))
                    {
                        sReturn = _answer.ReadToEnd();
                    }
                    answer.Close();
                }
                return sReturn;
            }
            catch (Exception ex)
            {
                return "Error-309 " + ex.Message;
            }
        }
        /// <summary>
        /// Sends a usage report and returns the server's body, or "" when offline or on an
        /// exception. _ProductName is set before InfoSaved because the stored email is read from
        /// the product's key.
        /// </summary>
        public string Pingal(string pa, bool _AdskCustomer, string CurrentVersion, int numCmd, string AcadVer, string sprod)
        {
            try
            { 
            if (!IsConnected())
            {
                return "";
            }
            _ProductName = sprod;
            InfoSaved();
            string sUserType = "Adsk ";
            if (!_AdskCustomer)
            {
                sUserType = "VELRENIA ";
            }
            // Empty path segments are replaced with placeholders, "NA" here and "Not Provided" for
            // the email, so every field of the URL has content.
            if (pa.Length == 0)
            {
                pa = "NA";
            }
            if (Email.Length == 0)
            {
                Email = "Not Provided";
            }
            TimeSpan timeGap = System.DateTime.Now - System.DateTime.Now; ;
            double m_sTiming = timeGap.TotalSeconds;
            string sURL = "https://productvalidation.example/api/Ping/" + pa + "/" + sprod  + "/ " + Email + "/" + sUserType + "/" + m_sTiming.ToString() + "!!" + numCmd.ToString() + "-" + AcadVer + "-" + CurrentVersion;
                return GetCode(sURL);
            }
            catch 
            {
                return "";
            }
        }
        /// <summary>
        /// Reports only when credentials are saved. The message is cut to 100 characters and
        /// escaped for the URL path, and the server's answer is ignored.
        /// </summary>
        public void ReportError(string sprod, string smsg, string pa)
        {
            if (!IsConnected())
            {
                return;
            }
            if (InfoSaved())
            {
                try
                {
                    if (smsg.Length > 100)
                    {
                        smsg = smsg.Substring(0, 100);
                    }
                    if (Email.Length == 0)
                    {
                        Email = "NA";
                    }
                    string sURL = "https://productvalidation.example/api/ErrorLog/" + pa + "||" + sprod + "|| " + Email + "||VELRENIA||" + Uri.EscapeDataString(smsg);
                    GetCode(sURL);
                }
                catch
                {
                }
            }

        }

        
    }
    /// <summary>
    /// Serializable data holder for a validity flag, user id, application id and message; the
    /// strings start as "".
    /// </summary>
    [Serializable]
    public class EntitlementResponse
    {
        public bool IsValid { get; set; }
        public string UserId { get; set; } = "";

        public string AppId { get; set; } = "";

        public string Message { get; set; } = "";
    }
}
