/*
 * Keeps an in-memory list of decoded license records backed by values under a machine-wide
 * registry key. The static constructor calls Initialize on first use; it empties the list and
 * reloads only the value named by the fixed product id, accepting it after checksum, expiry and
 * product-id checks. Activate runs the same checks on a supplied code, stores it in the registry
 * under its product id and adds it to the list; Deactivate drops a list entry and the registry
 * value. The getters look up a record by product id and turn any failure into null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Garnovo.IwbNetworkChecker;

namespace Garnovo.License.GarnovoLicenseLib
{
    public static class GarnovoLicenseManager
    {
        private static readonly String GARNOVO_LICENSE_REG_KEY = @"SOFTWARE\RALVIRIX\IWB\LICENSES";
        /// <summary>
        /// Used both as the registry value name to read and as the product id a loaded license must
        /// carry.
        /// </summary>
        private static readonly String GARNOVO_REMOTE_LICENSE_PID = "1001";

        // Logger
        private static readonly Logger _logger = new Logger(typeof(GarnovoLicenseManager).Name);
        private static readonly Logger _traceLogger = new Logger(typeof(GarnovoLicenseManager).Name);

        /// <summary>
        /// Shared static state for every method; entries are added only after all checks pass.
        /// </summary>
        private static List<GarnovoLicenseInfo> _licenseList = new List<GarnovoLicenseInfo>();

        static GarnovoLicenseManager()
        {
            Initialize();
        }

        public static void Initialize()
        {
            _traceLogger.Debug("[Trace] Enter Initialize()");
            // Clearing first makes a repeated call reload the list instead of appending to it.
            _licenseList.Clear();
            // Opened read-only; when the key is absent the method just logs and leaves the list
            // empty.
            RegistryKey licKey = Registry.LocalMachine.OpenSubKey(GARNOVO_LICENSE_REG_KEY, false);
            if (licKey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws and the catch
                    // below logs the failure.
                    String lic = licKey.GetValue(GARNOVO_REMOTE_LICENSE_PID).ToString();
                    if (!GarnovoLicenseUtil.CheckSum(lic))
                    {
                        _logger.Error("Initialization failed:  The license code is invalid.");
                        _traceLogger.Debug("[Trace] Exit Initialize()");
                        return;
                    }
                    GarnovoLicenseInfo linfo = GarnovoLicenseUtil.Decode(lic);
                    if (!GarnovoLicenseUtil.IsExpirationDateValid(linfo.ExpirationDate))
                    {
                        _logger.Error("Initialization failed:  The license code is expired.");
                        _traceLogger.Debug("[Trace] Exit Initialize()");
                        return;
                    }
                    if (!(linfo.ProductId.Equals(GARNOVO_REMOTE_LICENSE_PID)))
                    {
                        _logger.Error("Initialization failed: The license code cannot be used for the product.");
                        _traceLogger.Debug("[Trace] Exit Initialize()");
                        return;
                    }
                    // Adds the record only when no entry with the fixed product id exists, so the
                    // list holds at most one such record.
                    if (FindGarnovoLicenseInfo(GARNOVO_REMOTE_LICENSE_PID) == null)
                    {
                        _licenseList.Add(linfo);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("Initialization failed: " + e.Message);
                }
                finally
                {
                    // The finally block closes the key on every path, including the early returns
                    // after failed checks.
                    licKey.Close();
                    _traceLogger.Debug("[Trace] Exit Initialize()");
                }
            }
            else
            {
                _traceLogger.Debug("[Trace] Exit Initialize()");
            }
        }

        /// <summary>
        /// Returns true only when the code passes checksum, expiry and product checks against pid_
        /// and is written to the registry; any exception is logged and returns false.
        /// </summary>
        public static bool Activate(String pid_, String lc_)
        {
            _traceLogger.Debug("[Trace] Enter Activate()");
            if (pid_ == null || lc_ == null)
            {
                _traceLogger.Debug("[Trace] Exit Activate()");
                return false;
            }
            try
            {
                if (!GarnovoLicenseUtil.CheckSum(lc_))
                {
                    _logger.Error("Activation failed: The license code is invalid.");
                    _traceLogger.Debug("[Trace] Exit Activate()");
                    return false;
                }
                GarnovoLicenseInfo linfo = GarnovoLicenseUtil.Decode(lc_);
                if (!GarnovoLicenseUtil.IsExpirationDateValid(linfo.ExpirationDate))
                {
                    _logger.Error("Activation failed: The license code is expired.");
                    _traceLogger.Debug("[Trace] Exit Activate()");
                    return false;
                }
                if (!pid_.Equals(linfo.ProductId))
                {
                    _logger.Error("Activation failed: The license code cannot be used for the product.");
                    _traceLogger.Debug("[Trace] Exit Activate()");
                    return false;
                }
                // Opens the key for writing and creates it when it is absent; a failure to open or
                // write is caught below and returns false.
                RegistryKey licKey = Registry.LocalMachine.OpenSubKey(GARNOVO_LICENSE_REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (licKey == null)
                {
                    licKey = Registry.LocalMachine.CreateSubKey(GARNOVO_LICENSE_REG_KEY);
                }
                // The value name is the decoded product id and the data the upper-cased code, so
                // Initialize reloads it later only when that id equals the fixed one.
                licKey.SetValue(linfo.ProductId, lc_.ToUpper());
                licKey.Close();
                // The duplicate check uses the fixed product id, not pid_: if such an entry is
                // already loaded, the registry value is replaced but the list keeps its earlier
                // record.
                if (FindGarnovoLicenseInfo(GARNOVO_REMOTE_LICENSE_PID) == null)
                {
                    _licenseList.Add(linfo);
                }
                _traceLogger.Debug("[Trace] Exit Activate()");
                return true;
            }
            catch (Exception e)
            {
                _logger.Error("Activation failed: " + e.Message);
                _traceLogger.Debug("[Trace] Exception Activate()");
                return false;
            }
        }

        /// <summary>
        /// Proceeds only when GetLicenseCode yields a code for pid_; otherwise returns false
        /// without touching the registry.
        /// </summary>
        public static bool Deactivate(String pid_)
        {
            _traceLogger.Debug("[Trace] Enter Deactivate()");
            if (pid_ == null)
            {
                _traceLogger.Debug("[Trace] Exit Deactivate()");
                return false;
            }
            try
            {
                String lc = GetLicenseCode(pid_);
                if (lc != null)
                {
                    // Removes the first list entry before the registry delete, so if that delete
                    // throws the entry is already gone while the method returns false.
                    _licenseList.RemoveAt(0);
                    RegistryKey licKey = Registry.LocalMachine.OpenSubKey(GARNOVO_LICENSE_REG_KEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // With true, DeleteValue throws when the value is missing; a missing key makes
                    // licKey null and the call throws, and both land in the catch.
                    licKey.DeleteValue(pid_, true);
                    licKey.Close();
                    _traceLogger.Debug("[Trace] Exit Deactivate()");
                    return true;
                }
                _traceLogger.Debug("[Trace] Exit Deactivate()");
                return false;
            }
            catch (Exception e)
            {
                _logger.Error("Deactivation failed: " + e.Message);
                _traceLogger.Debug("[Trace] Exception Deactivate()");
                return false;
            }
        }

        /// <summary>
        /// Re-encodes the stored record for pid_ into a code string; null input or any exception
        /// during lookup or encoding gives null.
        /// </summary>
        public static String GetLicenseCode(String pid_)
        {
            _traceLogger.Debug("[Trace] Enter GetLicenseCode()");
            if (pid_ == null)
            {
                _traceLogger.Debug("[Trace] Exit GetLicenseCode()");
                return null;
            }
            try
            {
                GarnovoLicenseInfo info = FindGarnovoLicenseInfo(pid_);
                String str = GarnovoLicenseUtil.Encode(info);
                _traceLogger.Debug("[Trace] Exit GetLicenseCode()");
                return str;
            }
            catch (Exception)
            {
                _traceLogger.Debug("[Trace] Exception GetLicenseCode()");
                return null;
            }
        }

        /// <summary>
        /// When no record matches, reading LicenseId on null throws and the catch turns that into a
        /// null result.
        /// </summary>
        public static String GetLicenseID(String pid_)
        {
            _traceLogger.Debug("[Trace] Enter GetLicenseID()");
            if (pid_ == null)
            {
                _traceLogger.Debug("[Trace] Exit GetLicenseID()");
                return null;
            }
            try
            {
                GarnovoLicenseInfo info = FindGarnovoLicenseInfo(pid_);
                String str = info.LicenseId;
                _traceLogger.Debug("[Trace] Exit GetLicenseID()");
                return str;
            }
            catch (Exception)
            {
                _traceLogger.Debug("[Trace] Exception GetLicenseID()");
                return null;
            }
        }

        /// <summary>
        /// Returns the expiration date in the string form held in the record; an unknown product id
        /// ends in the catch and returns null.
        /// </summary>
        public static String GetExpirationDate(String pid_)
        {
            _traceLogger.Debug("[Trace] Enter GetExpirationDate()");
            if (pid_ == null)
            {
                _traceLogger.Debug("[Trace] Exit GetExpirationDate()");
                return null;
            }
            try
            {
                GarnovoLicenseInfo info = FindGarnovoLicenseInfo(pid_);
                String str = info.ExpirationDate;
                _traceLogger.Debug("[Trace] Exit GetExpirationDate()");
                return str;
            }
            catch (Exception)
            {
                _traceLogger.Debug("[Trace] Exception GetExpirationDate()");
                return null;
            }
        }

        /// <summary>
        /// Same as GetLicenseCode but always for the fixed product id, so it needs no argument
        /// check.
        /// </summary>
        public static String GetRemoteLicenseCode()
        {
            _traceLogger.Debug("[Trace] Enter GetRemoteLicenseCode()");
            try
            {
                GarnovoLicenseInfo info = FindGarnovoLicenseInfo(GARNOVO_REMOTE_LICENSE_PID);
                String str = GarnovoLicenseUtil.Encode(info);
                _traceLogger.Debug("[Trace] Exit GetRemoteLicenseCode()");
                return str;
            }
            catch (Exception)
            {
                _traceLogger.Debug("[Trace] Exception GetRemoteLicenseCode()");
                return null;
            }
        }

        /// <summary>
        /// List.Find returns null when nothing matches; product ids are compared with string
        /// equality, so case matters.
        /// </summary>
        private static GarnovoLicenseInfo FindGarnovoLicenseInfo(String pid_)
        {
            if (pid_ == null)
            {
                return null;
            }
            return _licenseList.Find((GarnovoLicenseInfo li_) => li_.ProductId == pid_);
        }
    }
}
