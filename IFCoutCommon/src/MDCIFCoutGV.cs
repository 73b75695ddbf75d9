/*
 * Translates user-interface strings and keeps the results in a per-user cache file, reading the
 * target language from the current user's registry. Translate is the entry point. When bTranslate
 * is on, it reloads the cache file into LanguageItems and returns a cached match. Otherwise it
 * reads the target language from the registry and, unless that is English, asks TranslateText,
 * which tries Microsoft Translator and falls back to Google. It then appends the pair and rewrites
 * the file through SaveLanguage. CurrentLanguage, LanguageItems and _translation are static state
 * shared by these steps, and GetLanguages supplies the list of target languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using File = System.IO.File;


namespace IFCoutCommon
{
    public static class MDCIFCoutGV
    {
        internal static string _LanguageFile = "\\Language.txt";
        /// <summary>
        /// Appended directly to the folder path, so it carries its own leading backslash.
        /// </summary>
        internal static string _LanguageFileUpdate = "\\LanguageUpdate.txt";
        /// <summary>
        /// Its Symbol is written as the first line of the cache file by SaveLanguage.
        /// </summary>
        public static Translation _translation = new Translation();
        internal static string FilePath = "";
        public static List<Translation> _languages = new List<Translation>();
        /// <summary>
        /// Rebuilt from the cache file on every Translate call, so in-memory additions survive only
        /// through SaveLanguage.
        /// </summary>
        public static List<LanguageItem> LanguageItems = new List<LanguageItem>();
        /// <summary>
        /// While false, Translate returns its input untouched; EntryPoint.Translate sets it to
        /// true.
        /// </summary>
        public static bool bTranslate = false;
        /// <summary>
        /// Target language code used by both translators; Translate sets it from the registry, or
        /// to "en" when the registry has none.
        /// </summary>
        public static string CurrentLanguage = "";

        /// <summary>
        /// Tries the Microsoft Translator service first. Any exception, including a failed request,
        /// falls back to TranslateTextGoogle, and the original phrase is returned if no "translations"
        /// entry is found.
        /// </summary>
        public static string TranslateText(string sPhrase)
        {
            try
            {
                string csTo = CurrentLanguage;
                string host = "https://api.cognitive.microsofttranslator.com";
                string path = "/translate?api-version=3.0&to=" + csTo;
                string subscriptionKey = "YOUR_TRANSLATOR_SUBSCRIPTION_KEY";

                // Serialize the body as a JSON array of objects
                var body = JsonConvert.SerializeObject(new object[] { new { Text = sPhrase } });

                using (var client = new HttpClient())
                {
                    using (var request = new HttpRequestMessage())
                    {
                        request.Method = HttpMethod.Post;
                        request.RequestUri = new Uri(host + path);
                        request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                        request.Headers.Add("Ocp-Apim-Subscription-Key", subscriptionKey);

                        // Blocks on the asynchronous send and read; a network or HTTP failure
                        // throws here and leads to the Google fallback.
                        var response = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;

                        // The pretty-printed text is discarded, but the parse inside PrettyPrint
                        // throws on a reply that is not JSON, which also sends control to the
                        // Google fallback.
                        PrettyPrint(response);

                        // JArray.Parse throws if the reply is a JSON object rather than an array,
                        // again leading to the fallback.
                        foreach (JObject item in JArray.Parse(response).Children<JObject>())
                        {
                            foreach (JProperty prop in item.Properties())
                            {
                                // A failure to read one property is ignored, so the remaining
                                // properties are still checked.
                                try
                                {
                                    if (prop.Name.Equals("translations"))
                                    {
                                        // Assume only 1 result from Microsoft.
                                        foreach (var x in prop.Value)
                                        {
                                            return (string)x["text"];
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }

                // Reached when the reply is an array but holds no translations entry; the phrase
                // is returned as is.
                return sPhrase;
            }
            catch (Exception ex)
            {
                // Exceptions from TranslateTextGoogle are not caught here and reach the caller.
                return TranslateTextGoogle(sPhrase);
            }
        }

        private static string PrettyPrint(string s)
        {
            object parsedJson = JsonConvert.DeserializeObject(s);
            return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
        }


        /// <summary>
        /// The source language is fixed to English, and the word is URL-encoded so spaces and
        /// symbols survive the query string.
        /// </summary>
        public static string TranslateTextGoogle(string word)
        {
            string csTo = CurrentLanguage;
            var fromLanguage = "en";
            var url = "https://translate.googleapis.com/translate_a/single?client=gtx" +
                      "&sl=" + fromLanguage +
                      "&tl=" + csTo +
                      "&dt=t&q=" + HttpUtility.UrlEncode(word);
            string result;
            // The download is outside the try, so network errors propagate to the caller instead
            // of returning the word.
            using (var webClient = new WebClient
            {
                Encoding = Encoding.UTF8
            })
                result = webClient.DownloadString(url);
            try
            {
                // Takes the text from index 4 up to the next double quote. For a reply beginning
                // [[["Hola","Hello", characters 0 to 3 are [[[" and the result is Hola. With no
                // quote after index 4, IndexOf gives -1, the negative length throws and the catch
                // returns the input.
                result = result.Substring(4, result.IndexOf("\"", 4, StringComparison.Ordinal) - 4);
                return result;
            }
            catch
            {
                return word;
            }
        }

        public static string Translate(String s)
        {
            try
            {
                if (!bTranslate) return s;

                // The list is cleared and rebuilt from the file on each call, so the file carries
                // the cache between calls.
                LanguageItems.Clear();
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (Directory.Exists(folderPath))
                {
                    string sPath = folderPath + _LanguageFileUpdate;
                    if (File.Exists(sPath))
                    {
                        // The first line holds the symbol written by SaveLanguage. It has no
                        // separator and is skipped, but it still advances iCount.
                        string[] lines = File.ReadAllLines(sPath);
                        int iCount = 0;
                        foreach (String line in lines)
                        {
                            // A line counts only with exactly one separator. "Open]!![Abrir" gives
                            // English Open and Local Abrir, while a line with no separator or with
                            // two separators is dropped.
                            string[] words = line.Split(new string[] { "]!![" }, StringSplitOptions.None);
                            if (words.Length == 2)
                            {
                                LanguageItem languageItem = new LanguageItem();
                                languageItem.Serial = iCount;
                                languageItem.English = words[0];
                                languageItem.Local = words[1];
                                LanguageItems.Add(languageItem);
                            }
                            // Serial is the file line index, so entries after the symbol line
                            // start at 1.
                            iCount++;
                        }
                    }
                }

                bool bFound = false;

                if (LanguageItems.Count > 0)
                    foreach (LanguageItem languageItem in LanguageItems)
                    {
                        // Matching ignores case under the current culture, and the first match
                        // wins.
                        if (languageItem.English.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bFound = true;
                            return languageItem.Local;
                        }
                    }

                if (!bFound)
                {
                    string sLanguage = "";
                    // The target language is read again from the registry for each uncached
                    // phrase; a missing or empty value falls back to English.
                    if (ReadFromRegistry("Language", "Key", ref sLanguage))
                    {
                        CurrentLanguage = sLanguage;
                    }
                    else
                    {
                        CurrentLanguage = "en";
                    }

                    string sTemp = s;
                    // For English the phrase is cached as its own translation, with no network
                    // call.
                    if (!CurrentLanguage.Equals("en")) sTemp = TranslateText(s);
                    LanguageItem languageItemNew = new LanguageItem();
                    languageItemNew.English = s;
                    languageItemNew.Local = sTemp;
                    // Numbering continues after the list size: with three cached items the new one
                    // gets Serial 4.
                    languageItemNew.Serial = LanguageItems.Count + 1;
                    LanguageItems.Add(languageItemNew);
                    // The whole list, including the new pair, is written back so the next call
                    // finds it in the file.
                    SaveLanguage();
                    return sTemp;
                }
                return s;
            }
            catch (Exception ex)
            {
                // Any failure, including one escaping from the translators, returns the
                // untranslated input.
                return s;
            }
        }

        /// <summary>
        /// name is the full manifest resource name; a missing resource or an unreadable image gives
        /// null.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                Stream stream = assembly.GetManifestResourceStream(name);
                return BitmapFrame.Create(stream);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites the cache file with _translation.Symbol on the first line, then one
        /// English]!![Local line per item in list order. Errors are swallowed, so a failed write
        /// only loses the new entries.
        /// </summary>
        public static void SaveLanguage()
        {
            try
            {
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                string sPath = folderPath + _LanguageFileUpdate;
                string[] str = new string[LanguageItems.Count + 1];
                str[0] = _translation.Symbol;
                for (int i = 0; i < LanguageItems.Count; i++)
                {
                    LanguageItem languageItem = LanguageItems[i];
                    str[i + 1] = languageItem.English + "]!![" + languageItem.Local;
                }
                File.WriteAllLines(sPath, str);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Creates the section subkey under the current user if needed and stores csValue as a
        /// string; failures are ignored.
        /// </summary>
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                var key = Registry.CurrentUser;
                key.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                key.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// DeleteSubKey throws when the key is missing or has subkeys, and both cases are silently
        /// ignored.
        /// </summary>
        public static void DeleteRegistry(string csSection)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection);
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Returns true only for a non-empty string value, and csValue is never left null.
        /// </summary>
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string csRegValue = "HKEY_CURRENT_USER" + @"\SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection;
                // Registry.GetValue gives null when the section key does not exist, and the ""
                // default when only the value is missing. A non-string value makes the cast throw,
                // so the method returns false.
                csValue = (string)Registry.GetValue(csRegValue, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                return csValue.Length != 0;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the languages that the Microsoft Translator service lists for translation,
        /// sorted by English name, or null on any failure.
        /// </summary>
        public static List<Translation> GetLanguages()
        {
            try
            {
                List<Translation> translationlist = new List<Translation>();

                string host = "https://api.cognitive.microsofttranslator.com";
                string path = "/languages?api-version=3.0";

                JObject result;
                using (var client = new HttpClient())
                {
                    using (var request = new HttpRequestMessage())
                    {
                        request.Method = HttpMethod.Get;
                        request.RequestUri = new Uri(host + path);
                        var response = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
                        var json = PrettyPrint(response);
                        result = (JObject)JsonConvert.DeserializeObject<JObject>(json)["translation"];
                        foreach (var x in result)
                        {
                            // Each property of the translation object is keyed by a language code,
                            // which becomes Symbol.
                            var Symbol = x.Key;
                            var val = x.Value;
                            // Names missing from the reply default to English.
                            var nativeName = val.Value<string>("nativeName") ?? "English";
                            var name = val.Value<string>("name") ?? "English";

                            Translation translation = new Translation();
                            translation.Symbol = Symbol;
                            translation.nativeName = nativeName;
                            translation.name = name;
                            translation.dir = "";
                            translationlist.Add(translation);
                        }
                    }
                }

                List<Translation> list1 = new List<Translation>();
                // OrderBy is stable, so languages with the same name keep the service's order.
                var list = translationlist.OrderBy(x => x.name);
                foreach (var x in list)
                {
                    list1.Add(x);
                }
                return list1;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Shows the text in a modal window, and after it closes reports the text when it contains
        /// Error IFCout.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            MessageCommonView messageCommonView = new MessageCommonView(s);
            messageCommonView.ShowDialog();

            if (s.Contains("Error IFCout"))
            {
                try
                {
                    // A parameterless EntryPoint is enough because ReportError does not use the
                    // IFC generator; both ReportError and this catch swallow failures.
                    EntryPoint entryPoint = new EntryPoint();
                    entryPoint.ReportError("IFCout", s);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Uses the same modal display with MessageCommonView's second argument set to true, and
        /// never reports the message.
        /// </summary>
        public static void DisplayMessageNoTrans(string s)
        {
            MessageCommonView messageCommonView = new MessageCommonView(s, true);
            messageCommonView.ShowDialog();
        }
    }
}
