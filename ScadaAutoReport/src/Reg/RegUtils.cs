/*
 * Checks whether a product's registration key fits the current computer and builds a log message
 * about the outcome. ValidateKey gets the current computer code and loads the key file named by
 * RegKey.GetKeyFileName, either from the configuration directory on disk or from the Config
 * category of an IStorage. It passes the key to RegKey.ValidateKey with today's date, and adds the
 * computer code and key to the message whenever the status is not Ok. Every ValidateKey call also
 * writes the computer code to CompCode.txt in the log directory. Message text comes from the
 * nested Phrases class, and SetCulture re-initializes it and the related types to the application
 * locale.
 */
using Scada.Lang;
using Scada.Log;
using Scada.Storages;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Scada.Reg
{
    /// <summary>
    /// Utilities for registration.
    /// <para>Утилиты для регистрации.</para>
    /// </summary>
    internal static class RegUtils
    {
        /// <summary>
        /// Phrases for log.
        /// </summary>
        private class Phrases
        {
            /// <summary>
            /// Each property holds a message template, and the trailing comments show its English
            /// text; {0} is filled by string.Format or AppendFormat.
            /// </summary>
            public static string CheckRegistration { get; private set; } // Check {0} registration: 
            public static string CompCodeIs { get; private set; } // computer code is {0}
            public static string RegKeyIs { get; private set; } // registration key is {0}
            public static string RegKeyFileNotFound { get; private set; } // Registration key file {0} not found.
            public static string LoadRegKeyError { get; private set; } // Error loading registration key: 
            public static string SaveCompCodeError { get; private set; } // Error saving computer code: 


            /// <summary>
            /// The static constructor sets the phrases from the thread's current culture before
            /// first use, so log text is never null even if SetCulture is never called.
            /// </summary>
            static Phrases()
            {
                Init(CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Matches the neutral "ru" culture or any specific culture starting with "ru-", such
            /// as "ru-RU"; a null culture counts as not Russian.
            /// </summary>
            private static bool CultureIsRussian(CultureInfo cultureInfo)
            {
                return cultureInfo != null &&
                    (cultureInfo.Name.Equals("ru", StringComparison.OrdinalIgnoreCase) ||
                     cultureInfo.Name.StartsWith("ru-", StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Any culture that is not Russian, including null, yields English text.
            /// </summary>
            public static void Init(CultureInfo culture)
            {
                if (CultureIsRussian(culture))
                {
                    CheckRegistration = "Проверка регистрации {0}: ";
                    CompCodeIs = "Код компьютера: {0}";
                    RegKeyIs = "Регистрационный ключ: {0}";
                    RegKeyFileNotFound = "Файл регистрационного ключа {0} не найден.";
                    LoadRegKeyError = "Ошибка при загрузке регистрационного ключа: ";
                    SaveCompCodeError = "Ошибка при сохранении кода компьютера: ";
                }
                else
                {
                    CheckRegistration = "Check {0} registration: ";
                    CompCodeIs = "Computer code: {0}";
                    RegKeyIs = "Registration key: {0}";
                    RegKeyFileNotFound = "Registration key file {0} not found.";
                    LoadRegKeyError = "Error loading registration key: ";
                    SaveCompCodeError = "Error saving computer code: ";
                }
            }
        }


        /// <summary>
        /// Load registration key from the file.
        /// </summary>
        private static bool LoadRegKey(AppDirs appDirs, string prodCode, out string regKey, out string errMsg)
        {
            try
            {
                // The key file sits in the configuration directory, and its name is derived from
                // the product code.
                string path = Path.Combine(appDirs.ConfigDir, RegKey.GetKeyFileName(prodCode));

                // A missing file is reported as a false result with a message rather than as an
                // exception.
                if (File.Exists(path))
                {
                    using (TextReader reader = File.OpenText(path))
                    {
                        regKey = RegKey.LoadKey(reader);
                    }

                    errMsg = "";
                    return true;
                }
                else
                {
                    // regKey is set to an empty string on every failure path, so callers can pass
                    // it to AppendInfo, which then skips the key line.
                    regKey = "";
                    errMsg = string.Format(Phrases.RegKeyFileNotFound, path);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening or parsing the key is turned into a false result that
                // carries the exception message.
                regKey = "";
                errMsg = Phrases.LoadRegKeyError + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Load registration key from the storage.
        /// </summary>
        private static bool LoadRegKey(IStorage storage, string prodCode, out string regKey, out string errMsg)
        {
            try
            {
                // Unlike the file-based overload, the path is only a file name, which the storage
                // resolves within its Config category; the not-found message therefore shows just
                // the name.
                string path = RegKey.GetKeyFileName(prodCode);

                if (storage.GetFileInfo(DataCategory.Config, path).Exists)
                {
                    using (TextReader reader = storage.OpenText(DataCategory.Config, path))
                    {
                        regKey = RegKey.LoadKey(reader);
                    }

                    errMsg = "";
                    return true;
                }
                else
                {
                    regKey = "";
                    errMsg = string.Format(Phrases.RegKeyFileNotFound, path);
                    return false;
                }
            }
            catch (Exception ex)
            {
                regKey = "";
                errMsg = Phrases.LoadRegKeyError + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Save the computer code to a text file.
        /// </summary>
        private static bool SaveCompCode(string fileName, string compCode, out string errMsg)
        {
            try
            {
                // The file is read first and written only on a difference, so an unchanged code
                // leaves the file untouched.
                string currCompCode = File.Exists(fileName) ? File.ReadAllText(fileName) : "";

                if (currCompCode != compCode)
                    File.WriteAllText(fileName, compCode);

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = Phrases.SaveCompCodeError + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Append a message with the detected information about the registration key.
        /// </summary>
        private static void AppendInfo(StringBuilder sb, string compCode, string regKey)
        {
            // AppendFormat adds no newline, so AppendLine ends each line.
            sb.AppendFormat(Phrases.CompCodeIs, compCode).AppendLine();

            if (!string.IsNullOrEmpty(regKey))
                sb.AppendFormat(Phrases.RegKeyIs, regKey).AppendLine();
        }


        /// <summary>
        /// Set the culture for the types from ~\Scada folder.
        /// </summary>
        public static void SetCulture()
        {
            // Meant to run once Locale.Culture is set; until then the phrases follow the thread's
            // current culture from the static constructor.
            Phrases.Init(Locale.Culture);
            CompCode.InitPhrases(Locale.Culture);
            RegKey.InitPhrases(Locale.Culture);
        }


        /// <summary>
        /// Validate the registration key.
        /// </summary>
        public static bool ValidateKey(AppDirs appDirs, string prodCode, out string logMsg)
        {
            if (appDirs == null)
                throw new ArgumentNullException(nameof(appDirs));

            StringBuilder sb = new StringBuilder();

            // registration key validation
            sb.AppendFormat(Phrases.CheckRegistration, prodCode);

            string compCode = CompCode.GetCurCompCode();
            // keyStatus starts as NotValid, so a failed load leads to a false result and to the
            // diagnostic info below.
            RegKey.KeyStatus keyStatus = RegKey.KeyStatus.NotValid;

            // On success, the validator's message is appended right after the "Check ...
            // registration: " prefix, so both read as one line.
            if (LoadRegKey(appDirs, prodCode, out string regKey, out string errMsg))
            {
                keyStatus = RegKey.ValidateKey(regKey, compCode, prodCode, DateTime.Today, out string logMessage);
                sb.AppendLine(logMessage);
            }
            else
            {
                sb.AppendLine(errMsg);
            }

            // detect registration information
            if (keyStatus != RegKey.KeyStatus.Ok)
                AppendInfo(sb, compCode, regKey);

            // save the computer code
            if (!SaveCompCode(Path.Combine(appDirs.LogDir, "CompCode.txt"), compCode, out errMsg))
            {
                // The computer code is saved whatever the key status; a save failure only adds a
                // line to the message and does not change the result.
                sb.AppendLine(errMsg);
            }

            // TrimEnd removes the newline left by the last AppendLine.
            logMsg = sb.ToString().TrimEnd();
            // Validity is decided by RegKey.IsValid, while the diagnostic info above is added for
            // any status other than Ok.
            return RegKey.IsValid(keyStatus);
        }

        /// <summary>
        /// Validate the registration key.
        /// </summary>
        public static bool ValidateKey(AppDirs appDirs, IStorage storage, string prodCode, out string logMsg)
        {
            // Same flow as the file-based overload, except that the key is read from storage; the
            // computer code is still written to the local log directory.
            if (appDirs == null)
                throw new ArgumentNullException(nameof(appDirs));
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            StringBuilder sb = new StringBuilder();

            // registration key validation
            sb.AppendFormat(Phrases.CheckRegistration, prodCode);

            string compCode = CompCode.GetCurCompCode();
            RegKey.KeyStatus keyStatus = RegKey.KeyStatus.NotValid;

            if (LoadRegKey(storage, prodCode, out string regKey, out string errMsg))
            {
                keyStatus = RegKey.ValidateKey(regKey, compCode, prodCode, DateTime.Today, out string logMessage);
                sb.AppendLine(logMessage);
            }
            else
            {
                sb.AppendLine(errMsg);
            }

            // detect registration information
            if (keyStatus != RegKey.KeyStatus.Ok)
                AppendInfo(sb, compCode, regKey);

            // save the computer code
            if (!SaveCompCode(Path.Combine(appDirs.LogDir, "CompCode.txt"), compCode, out errMsg))
            {
                sb.AppendLine(errMsg);
            }

            logMsg = sb.ToString().TrimEnd();
            return RegKey.IsValid(keyStatus);
        }

        /// <summary>
        /// Validate the registration key.
        /// </summary>
        public static bool ValidateKey(AppDirs appDirs, IStorage storage, ILog log, string prodCode, out string errMsg)
        {
            // Delegates to the storage overload and sends the combined message to the log, as an
            // action on success or an error on failure; log may be null. On failure the same text
            // is returned as errMsg, and on success errMsg is empty.
            if (ValidateKey(appDirs, storage, prodCode, out string logMsg))
            {
                log?.WriteAction(logMsg);
                errMsg = "";
                return true;
            }
            else
            {
                log?.WriteError(logMsg);
                errMsg = logMsg;
                return false;
            }
        }
    }
}
