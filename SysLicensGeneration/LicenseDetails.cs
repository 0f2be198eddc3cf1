/*
 * Reads, refreshes and re-issues an encrypted license file kept beside the executing assembly, and
 * turns its contents into a license status. UpdateLicensFile decrypts the single .Lic file into a
 * DecryptTemp folder and lets XMLDetails extract the inner XML. It fills the shared LicenseInfo
 * field from the DATA nodes, stamps first-use values such as start date, remaining days, expiry
 * and machine id, then saves, encrypts and regenerates the license. IsFullVersion runs that
 * update, checks the start and end dates recorded in JobTable for the license GUID, and combines
 * the result with the version text and a disk-serial comparison. CreateFullVersion rewrites an
 * already decrypted license XML as a new DEMO or FULL license with a fresh GUID and cleared dates.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SysLicensGeneration
{
    /// <summary>
    /// Value type holding what was read from one license XML. Because it is a struct, property
    /// setters called on the objLicenseInfo field change that field in place.
    /// </summary>
    public struct LicenseInfo
    {
        string f_strProductName,
        f_strMachineID,
        f_strVersion;
        DateTime f_InstalledDate,
        f_ExpirayDate;
        string f_DemoPeriod,
        f_strProductVersion;
        /// <summary>
        /// The BUSINESSLICENSE node text, exposed as LicenseType. CheckHDNumber treats the exact
        /// value "YES" as a reason to skip the disk-serial comparison.
        /// </summary>
        string f_BlnBusinessLicense,
       f_LicenseGUID;
        /// <summary>
        /// Days left, as computed by UpdateLicensFile or CalCulateRemainingDays. This can be
        /// negative once more days have passed than DEMOPERIOD allows.
        /// </summary>
        int f_dtRemainingDays;

        public string LicenseType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_BlnBusinessLicense; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_BlnBusinessLicense = value; }
        }
        public string ProductVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_strProductVersion; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_strProductVersion = value; }
        }

        public string Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_strVersion; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_strVersion = value; }
        }

        public string DemoPeriod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_DemoPeriod; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_DemoPeriod = value; }
        }

        public DateTime InstalledDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_InstalledDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_InstalledDate = value; }
        }

        public DateTime ExpiryDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_ExpirayDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_ExpirayDate = value; }
        }

        public int RemainingDays
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_dtRemainingDays; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_dtRemainingDays = value; }
        }

        public string machineID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_strMachineID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_strMachineID = value; }
        }

        public string productName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_strProductName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_strProductName = value; }
        }

        public string LicenseGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return f_LicenseGUID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { f_LicenseGUID = value; }
        }
    }

    public class LicenseDetails
    {
        string m_strClassName;
        /// <summary>
        /// Set by GetXMLDetails. UpdateLicensFile declares locals with these same names, so there
        /// they hide the fields.
        /// </summary>
        SecurityManager m_objSecurityMgr;
        XMLDetails objXMLDetails;
        /// <summary>
        /// Shared state for every method of the class. IsFullVersion relies on UpdateLicensFile
        /// having filled it before ValidateLicenseFile and the version checks read the GUID, dates
        /// and version.
        /// </summary>
        LicenseInfo objLicenseInfo;

        /// <summary>
        /// Returns true only when the updated XML was encrypted and a new license was generated and
        /// encrypted. p_strMessage is set only when the stored check date is not earlier than now,
        /// and IsFullVersion turns any message into InvalidLicense.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateLicensFile(out string p_strMessage)
        {
            string str = null;
            string strDecryptedPath = null;
            string strXMLUpdatedPath = null;
            string strCreateLECPath = null;
            string strUpdatedPath = null;
            string strInited = null;
            string strProductName = null;
            SecurityManager m_objSecurityMgr = null;
            XMLDetails objXMLDetails = null;
            p_strMessage = null;
            int remainingDay;
            int remainingday1 = 0;
            bool blnCheck = false;
            string ExecutingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The temp folder is emptied before the work starts and again in finally. Files from
            // an earlier run are therefore not picked up, and decrypted output does not remain
            // after the method returns.
            string strTempFolder = ExecutingAssemblyDirectory + @"\DecryptTemp";
          
            try
            {
                DeleteDecryptFolder(strTempFolder);
                str = ExecutingAssemblyDirectory;
                string[] strLicenFiles = Directory.GetFiles(str, "*.Lic", SearchOption.TopDirectoryOnly);
                // Work goes ahead only when exactly one .Lic file sits directly in the assembly
                // directory; zero or several files return false with no message. The loop below
                // therefore runs exactly once.
                if (strLicenFiles.Length == 1)
                {
                    objLicenseInfo = new LicenseInfo();
                    m_objSecurityMgr = new SecurityManager();
                    for (int i = 0; i < strLicenFiles.Length; i++)
                    {
                        // The returned path is used only as a success check. The XML actually
                        // loaded comes from ReadXMLData, which searches DecryptTemp on its own.
                        strDecryptedPath = m_objSecurityMgr.DecryptLicensFile(strLicenFiles[i].ToString());

                        if (!string.IsNullOrEmpty(strDecryptedPath))
                        {
                            objXMLDetails = new XMLDetails();
                            strXMLUpdatedPath = objXMLDetails.ReadXMLData();

                            if (!string.IsNullOrEmpty(strXMLUpdatedPath))
                            {
                                XmlDocument doc = new XmlDocument();
                                // A load failure is only logged, and the node lookups below run
                                // against whatever the document holds.
                                try
                                {
                                    doc.Load(strXMLUpdatedPath);
                                }
                                catch (Exception ex)
                                {
                                    ExceptionLogger.LogError("ValidateLicen", "UpdateLicenFile", ex);
                                }

                                XmlNode GUID = doc.SelectSingleNode("DATA/GUID");
                                if (null != GUID)
                                {
                                    objLicenseInfo.LicenseGuid = GUID.InnerText.ToString();
                                }

                                XmlNode nodProduct = doc.SelectSingleNode("DATA/PRODUCTNAME");
                                if (null != nodProduct)
                                {
                                    objLicenseInfo.productName = nodProduct.InnerText;
                                    strProductName = nodProduct.InnerText.Trim();
                                }

                                XmlNode nodDemoPeriod = doc.SelectSingleNode("DATA/DEMOPERIOD");
                                if (null != nodDemoPeriod)
                                {
                                    objLicenseInfo.DemoPeriod = nodDemoPeriod.InnerText;

                                }

                                XmlNode nodVersion = doc.SelectSingleNode("DATA/VERSION");
                                XmlNode nodMACHINEID = doc.SelectSingleNode("DATA/MACHINEID");
                                XmlNode nodSTARTDATE = doc.SelectSingleNode("DATA/STARTDATE");
                                XmlNode nodCHECKDATE = doc.SelectSingleNode("DATA/CHECKDATE");
                                XmlNode nodBUSINESSLICENSE = doc.SelectSingleNode("DATA/BUSINESSLICENSE");
                                if (nodBUSINESSLICENSE != null && !string.IsNullOrEmpty(nodBUSINESSLICENSE.InnerText))
                                {
                                    objLicenseInfo.LicenseType = nodBUSINESSLICENSE.InnerText.ToString();
                                }

                                // CHECKDATE holds the time of the last update. A stored value at
                                // or after now is taken as a sign the clock was set back, and the
                                // message is set. For example, a stored time of tomorrow 10:00
                                // read at today 09:00 sets it. The node is still overwritten with
                                // the current time.
                                if (!string.IsNullOrEmpty(nodCHECKDATE.InnerText))
                                {
                                    DateTime dtCheckDate = Convert.ToDateTime(nodCHECKDATE.InnerText);
                                    if (dtCheckDate >= DateTime.Now)
                                    {
                                        objLicenseInfo.Version = nodVersion.InnerText;
                                        p_strMessage = @"Trying to change installed date";
                                    }
                                    nodCHECKDATE.InnerText = DateTime.Now.ToString();

                                }
                                else
                                    nodCHECKDATE.InnerText = DateTime.Now.ToString();

                                // A non-empty STARTDATE means the license has been used before; an
                                // empty one means this is its first run.
                                if (!string.IsNullOrEmpty(nodSTARTDATE.InnerText))
                                {
                                    objLicenseInfo.InstalledDate = Convert.ToDateTime(nodSTARTDATE.InnerText);
                                    XmlNode nodPAINDINGDAY = doc.SelectSingleNode("DATA/PAINDINGDAY");
                                    if (!string.IsNullOrEmpty(nodPAINDINGDAY.InnerText))
                                    {
                                        int ipaindingDay = Convert.ToInt32(nodPAINDINGDAY.InnerText);
                                        // Days since the start are rounded to the nearest whole
                                        // day by Convert.ToInt32, so 9.6 days counts as 10.
                                        int dtcurrentpaindingday = Convert.ToInt32((DateTime.Now - objLicenseInfo.InstalledDate).TotalDays);
                                        remainingDay = (Convert.ToInt32(objLicenseInfo.DemoPeriod) - dtcurrentpaindingday);
                                        // PAINDINGDAY only moves downward. For example, with
                                        // DEMOPERIOD 30, a start 10 days ago and a stored 25, the
                                        // computed 20 replaces it. With a stored 15, the stored 15
                                        // is kept instead, so setting the clock back does not
                                        // regain days.
                                        if (remainingDay <= ipaindingDay)
                                        {
                                            nodPAINDINGDAY.InnerText = remainingDay.ToString();
                                            objLicenseInfo.RemainingDays = remainingDay;
                                            remainingday1 = remainingDay;

                                        }
                                        else
                                        {
                                            objLicenseInfo.RemainingDays = ipaindingDay;
                                            remainingday1 = ipaindingDay;

                                        }
                                    }
                                }
                                else
                                {
                                    // First run: the start is now, so the elapsed time is 0 and
                                    // the remaining days equal DEMOPERIOD, for example 30 for 30.
                                    // A PAINDINGDAY that is already filled, as CreateFullVersion
                                    // leaves it, is used instead and left unchanged.
                                    objLicenseInfo.InstalledDate = System.DateTime.Now;
                                    nodSTARTDATE.InnerText = DateTime.Now.ToString();
                                    XmlNode nodPAINDINGDAY = doc.SelectSingleNode("DATA/PAINDINGDAY");
                                    if (string.IsNullOrEmpty(nodPAINDINGDAY.InnerText))
                                    {
                                        int dtcurrentpaindingday = Convert.ToInt32((DateTime.Now - objLicenseInfo.InstalledDate).TotalDays);
                                        remainingDay = (Convert.ToInt32(objLicenseInfo.DemoPeriod) - dtcurrentpaindingday);
                                        nodPAINDINGDAY.InnerText = remainingDay.ToString();
                                        objLicenseInfo.RemainingDays = remainingDay;
                                        remainingday1 = remainingDay;
                                    }
                                    else
                                    {
                                        objLicenseInfo.RemainingDays = Convert.ToInt32(nodPAINDINGDAY.InnerText);
                                    }

                                }
                                // ENDDATE is filled once. On the first run it becomes now plus
                                // DEMOPERIOD whole days; later runs read it back unchanged.
                                XmlNode nodExpirydate = doc.SelectSingleNode("DATA/ENDDATE");
                                if (!string.IsNullOrEmpty(nodExpirydate.InnerText))
                                {
                                    objLicenseInfo.ExpiryDate = Convert.ToDateTime(nodExpirydate.InnerText);
                                }
                                else
                                {
                                    // DEMOPERIOD is parsed as a short here. A value above 32767
                                    // throws, and the outer catch turns that into a false return.
                                    TimeSpan dy = new TimeSpan((int)Convert.ToInt16(objLicenseInfo.DemoPeriod), 0, 0, 0);
                                    objLicenseInfo.ExpiryDate = DateTime.Now.Add(dy);
                                    nodExpirydate.InnerText = objLicenseInfo.ExpiryDate.ToString();
                                }

                                // The machine id is bound on the first run to the disk serial from
                                // HDDNumber and kept afterwards. If no serial is obtained, the
                                // node stays empty.
                                if (!string.IsNullOrEmpty(nodMACHINEID.InnerText))
                                { objLicenseInfo.machineID = nodMACHINEID.InnerText; }
                                else
                                {
                                    strInited = HDDNumber();
                                    if (!string.IsNullOrEmpty(strInited))
                                    {
                                        objLicenseInfo.machineID = strInited.Trim();
                                        nodMACHINEID.InnerText = objLicenseInfo.machineID;
                                    }
                                }

                                if (!string.IsNullOrEmpty(nodVersion.InnerText))
                                { objLicenseInfo.Version = nodVersion.InnerText; }
                                // The updated document is written inside the temp folder, so the
                                // finally block removes it once it has been re-encrypted.
                                strUpdatedPath = Path.Combine(strTempFolder, @"Updated.xml");
                                doc.Save(strUpdatedPath);
                            }
                            // Re-issue chain: EncryptXMLFile, then CreateXML.GenerateLicense
                            // writes a license into the assembly directory under the product name,
                            // then EncryptLicensFile runs. Success is recorded only when that last
                            // step returns a non-empty path.
                            bool bln = m_objSecurityMgr.EncryptXMLFile(strUpdatedPath);
                            if (bln)
                            {
                                CreateXML objTemp = new CreateXML();
                                string ExecutingAssemblyDirectory1 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                strCreateLECPath = objTemp.GenerateLicense(strUpdatedPath, ExecutingAssemblyDirectory1, strProductName);
                                str = m_objSecurityMgr.EncryptLicensFile(strCreateLECPath);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    blnCheck = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // blnCheck stays false here, and p_strMessage keeps whatever it held before the
                // exception.
                ExceptionLogger.LogError(m_strClassName, "UpdateLicensFile", ex);
            }
            finally
            {
                // Runs on every exit path, so the temp folder is emptied even after an exception.
                DeleteDecryptFolder(strTempFolder);
            }
            return blnCheck;
        }

        /// <summary>
        /// Returns the product name captured by the last UpdateLicensFile or CreateFullVersion
        /// call, or null if none has set it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProductName()
        {
            string strTemp = null;
            try
            {
                if (null != objLicenseInfo.productName)
                {
                    strTemp = objLicenseInfo.productName;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "GetProductName()", ex);
            }
            return strTemp;
        }

        /// <summary>
        /// Deletes only the top-level files of the folder and leaves the folder itself and any
        /// subfolders. A missing folder does nothing. Each failed delete is logged and skipped, so
        /// one locked file does not stop the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteDecryptFolder(string f_strApplicationPath)
        {
            try
            {
                if (Directory.Exists(f_strApplicationPath))
                {
                    string[] files = Directory.GetFiles(f_strApplicationPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        try
                        {
                            File.Delete(files[i]);
                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.LogError("LicenseDetails", "DeleteFile", ex);
                        }
                    }
                    // Logged after the loop even when some deletions failed.
                    ExceptionLogger.LogInformation("Temp Folder Deleted Successfully!!");
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "DeleteDecrptFolder", ex);
            }
        }

        /// <summary>
        /// Runs only the decrypt-and-extract half of UpdateLicensFile, on a license file the caller
        /// chooses. It returns the extracted XML path or null, and that path suits the input of
        /// CreateFullVersion. The file lives in DecryptTemp, which the next call to any of these
        /// methods empties, so it must be used first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetXMLDetails(string p_strSourcesLicenseFilePath)
        {
            string strXMLUpdatedPath = null;
            string strDecryptedPath = null;
            string ExecutingAssemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string strTempFolder = ExecutingAssemblyDirectory + @"\DecryptTemp";
            try
            {
                DeleteDecryptFolder(strTempFolder);
                this.objLicenseInfo = new LicenseInfo();
                m_objSecurityMgr = new SecurityManager();
                strDecryptedPath = m_objSecurityMgr.DecryptLicensFile(p_strSourcesLicenseFilePath);
                if (!string.IsNullOrEmpty(strDecryptedPath))
                {
                    objXMLDetails = new XMLDetails();
                    strXMLUpdatedPath = objXMLDetails.ReadXMLData();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(m_strClassName, "GetXMLDetails", ex);
            }
            return strXMLUpdatedPath;
        }

        /// <summary>
        /// Turns a decrypted license XML into a new license that behaves as unused. A fresh GUID
        /// gives ValidateLicenseFile no JobTable row to match. STARTDATE, ENDDATE and CHECKDATE are
        /// cleared so the first-run branches of UpdateLicensFile fill them. DEMOPERIOD and
        /// PAINDINGDAY take the requested period. Nodes missing from the source stay missing.
        /// Returns true when the encrypted license was produced in p_strDestPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateFullVersion(bool f_blnExtendedDemo, bool f_blnUnLimitedPeriodFullVer, bool f_blnBusinessLicense,
                                                     string p_strDcrptedLicensXMlFilePath, int p_intLicenPeriod, string p_strDestPath, out string p_ProductName)
        {
            string strUpdatedPath = null;
            string strCreateLECPath = null;
            string strProductName = null;
            bool blnCheck = false;
            p_ProductName = null;
            try
            {
                objLicenseInfo = new LicenseInfo();
                if (!string.IsNullOrEmpty(p_strDcrptedLicensXMlFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        doc.Load(p_strDcrptedLicensXMlFilePath);
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.LogError("Licensedetails", "CreateFullVersion", ex);
                    }

                    XmlNode GUID = doc.SelectSingleNode("DATA/GUID");
                    if (null != GUID)
                    {
                        // With a new GUID, ValidateLicenseFile finds no matching row and records
                        // fresh dates instead of reusing the old license's ones.
                        Guid strNEWGUIB = Guid.NewGuid(); 
                        GUID.InnerText = strNEWGUIB.ToString();
                    }

                    XmlNode nodProduct = doc.SelectSingleNode("DATA/PRODUCTNAME");
                    if (nodProduct != null && !string.IsNullOrEmpty(nodProduct.InnerText))
                    {
                        objLicenseInfo.productName = nodProduct.InnerText;
                        strProductName = nodProduct.InnerText.Trim();
                        p_ProductName = strProductName;
                    }
                    XmlNode nodDemoPeriod = doc.SelectSingleNode("DATA/DEMOPERIOD");
                    if (null != nodDemoPeriod)
                    {
                        objLicenseInfo.DemoPeriod = p_intLicenPeriod.ToString();
                        // Example: p_intLicenPeriod 365 sets both DEMOPERIOD and PAINDINGDAY to
                        // "365". The first UpdateLicensFile then reports 365 remaining days and an
                        // expiry 365 days after that run.
                        nodDemoPeriod.InnerText = p_intLicenPeriod.ToString();

                    }

                    XmlNode nodCreatedDate = doc.SelectSingleNode("DATA/STARTDATE");
                    if (null != nodCreatedDate)
                    {
                        nodCreatedDate.InnerText = string.Empty;                       
                    }

                    XmlNode nodentdingDays = doc.SelectSingleNode("DATA/PAINDINGDAY");
                    if (null != nodentdingDays)
                    {
                        nodentdingDays.InnerText = p_intLicenPeriod.ToString();
                    }
               
                    XmlNode nodExpiryDate = doc.SelectSingleNode("DATA/ENDDATE");
                    if (null != nodExpiryDate)
                    {
                        nodExpiryDate.InnerText = string.Empty;
                    }

                    XmlNode nodVersion = doc.SelectSingleNode("DATA/VERSION");
                    if (null != nodVersion)
                    {
                        // An extended demo keeps the text DEMO; everything else becomes FULL.
                        // IsFullVersion maps these texts to the demo and full statuses.
                        if (f_blnExtendedDemo)
                        {
                            objLicenseInfo.Version = "DEMO";
                            nodVersion.InnerText = "DEMO";
                        }
                        else
                        {
                            objLicenseInfo.Version = "FULL";
                            nodVersion.InnerText = "FULL";
                        }
                    }

                    if (f_blnUnLimitedPeriodFullVer)
                    {
                        XmlNode nodTemp = doc.SelectSingleNode("DATA/UNLIMITEDPERIOD");
                        if (null != nodTemp)
                        {
                            nodTemp.InnerText = "YES";
                        }
                    }
                    // BUSINESSLICENSE "YES" lets CheckHDNumber pass without comparing disk
                    // serials.
                    if (f_blnBusinessLicense)
                    {
                        XmlNode nodTemp = doc.SelectSingleNode("DATA/BUSINESSLICENSE");
                        if (null != nodTemp)
                        {
                            nodTemp.InnerText = "YES";
                        }
                    }

                    XmlNode nodCheckDate = doc.SelectSingleNode("DATA/CHECKDATE");
                    if (null != nodCheckDate)
                    {
                        nodCheckDate.InnerText = string.Empty;
                    }
                    // Output goes to p_strDestPath rather than the temp folder, and this method
                    // deletes none of the files it writes.
                    strUpdatedPath = Path.Combine(p_strDestPath, @"Updated.xml");
                    doc.Save(strUpdatedPath);

                    SecurityManager objSecurityMgr = new SecurityManager();
                    bool bln = objSecurityMgr.EncryptXMLFile(strUpdatedPath);
                    if (bln)
                    {
                        CreateXML objTemp = new CreateXML();
                        strCreateLECPath = objTemp.GenerateLicense(strUpdatedPath, p_strDestPath, strProductName);
                        // The input parameter is reused to hold the encrypted output path; only
                        // whether it is empty decides success.
                        p_strDcrptedLicensXMlFilePath = objSecurityMgr.EncryptLicensFile(strCreateLECPath);
                        if (!string.IsNullOrEmpty(p_strDcrptedLicensXMlFilePath))
                        {
                            blnCheck = true;
                        }                  
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(m_strClassName, "UpdateLicensFile", ex);
            }
            return blnCheck;
        }

        /// <summary>
        /// Returns the disk serial from HDDSerialNumber, or null if that call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string HDDNumber()
        {
            string strHddMachineID = null;
            try
            {
                HDDSerialNumber objTemp = new HDDSerialNumber();
                strHddMachineID = objTemp.getSerialNumber();

            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("ValidateLicens", "HDDNumber", ex);
            }
            return strHddMachineID;

        }

        /// <summary>
        /// Reports RemainingDays as last set by an update or by CalCulateRemainingDays, with
        /// negative values reported as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetRemainingDayForExpiration()
        {
            int remainingday = 0;
            try
            {
                if (objLicenseInfo.RemainingDays >= 0)
                {
                    remainingday = objLicenseInfo.RemainingDays;
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "RemainingDayForExpiration", ex);
            }
            return remainingday;
        }

        /// <summary>
        /// Returns the stored installed date. Before any update has filled the struct, this is
        /// DateTime.MinValue, not now, because the field starts at its default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GetProductInstalledDate()
        {
            DateTime dtInstalledDate = DateTime.Now;
            try
            {
                dtInstalledDate = objLicenseInfo.InstalledDate;

            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "RemainingDayForExpiration", ex);
            }
            return dtInstalledDate;
        }

        /// <summary>
        /// UpdateLicensFile must run before ValidateLicenseFile, because it fills the GUID, dates
        /// and version that the date check and the cascade below read. The cascade runs in order:
        /// any message gives InvalidLicense; a failed update gives UnableToUpdateLicensFile;
        /// otherwise the date status is combined with the version text. For example, valid dates
        /// with DEMO give DemoVersion without a serial check. Valid dates with FULL and a
        /// mismatched serial give InvalidLicense.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseStatus IsFullVersion()
        {
            string p_strMsg = null;
            bool blnCheck = UpdateLicensFile(out p_strMsg);
            LicenseStatus strTemp = ValidateLicenseFile();
            try
            {
                if (!string.IsNullOrEmpty(p_strMsg))
                {
                    strTemp=LicenseStatus.InvalidLicense;
                }              
                else if (!blnCheck && string.IsNullOrEmpty(p_strMsg))
                {
                    strTemp = LicenseStatus.UnableToUpdateLicensFile;
                }
                else if (LicenseStatus.ValidLicense == strTemp && objLicenseInfo.Version.ToUpper() == "DEMO")
                {
                    strTemp = LicenseStatus.DemoVersion;
                }
                else if (LicenseStatus.ValidLicense == strTemp && objLicenseInfo.Version.ToUpper() == "FULL")
                {
                    if (!CheckHDNumber())
                    {
                        strTemp = LicenseStatus.InvalidLicense;
                    }
                    else strTemp = LicenseStatus.FullVersion;
                }

                else if (LicenseStatus.LicenseExpired == strTemp && objLicenseInfo.Version.ToUpper() == "DEMO")
                {
                    strTemp = LicenseStatus.DemoVersionExpired;
                }
               
                else if (LicenseStatus.LicenseExpired == strTemp && objLicenseInfo.Version.ToUpper() == "FULL")
                {
                    strTemp = LicenseStatus.FullVersionExpired;
                }
                else
                {
                    // Covers every remaining case, such as an InvalidLicense date result or a
                    // version text that is neither DEMO nor FULL. These keep the date status
                    // unless the disk check fails.
                    if (!CheckHDNumber())
                    {
                        strTemp = LicenseStatus.InvalidLicense;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "IsFullVersion", ex);
            }
            return strTemp;
        }

        /// <summary>
        /// Looks up the license GUID in the JobTable store. A known GUID has its recorded start and
        /// end compared with now. An unknown GUID gets a new row holding this run's installed and
        /// expiry dates, which is saved, and the result is valid. Without a GUID the result is
        /// ValidLicense.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        LicenseStatus ValidateLicenseFile()
        {
            LicenseStatus blnReturn = LicenseStatus.ValidLicense;
            string strGUID = null;
            JobTable objJobTable = new JobTable();
            DataTable dtTemp = null;
            DateTime dtStartDate = DateTime.Now, dtEndDate = DateTime.Now;
            try
            {
                if ((null != objLicenseInfo.LicenseGuid))
                {
                    strGUID = objLicenseInfo.LicenseGuid;
                    dtTemp = objJobTable.GetJobDetail();
                    // Apostrophes are doubled so that a GUID containing one cannot break the
                    // Select filter expression.
                    DataRow[] dr = dtTemp.Select("Id='" + strGUID.Replace("'", "''") + "'");
                    if (dr.Length > 0)
                    {
                        foreach (DataRow row in dr)
                        {
                            // ItemArray positions 1 and 2 are StartDate and EndDate, following the
                            // column order in GetEmptyJobSummaryDT. If several rows match, the
                            // last row's result is returned.
                            object[] objects = row.ItemArray;
                            dtStartDate = Convert.ToDateTime(objects[1]);
                            dtEndDate = Convert.ToDateTime(objects[2]);
                            blnReturn = ComapareDate(dtStartDate, dtEndDate);
                        }
                    }
                    else
                    {
                        DataRow drTemp = dtTemp.NewRow();
                        drTemp[JobTable.ID] = strGUID;
                        // Later runs compare against the dates first recorded for this GUID,
                        // whatever the license file holds by then.
                        drTemp[JobTable.START_DATE] = objLicenseInfo.InstalledDate;
                        drTemp[JobTable.END_DATE] = objLicenseInfo.ExpiryDate;
                        dtTemp.Rows.Add(drTemp);
                        objJobTable.SaveJobDetail(dtTemp);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(m_strClassName, "ValidateLicenseFile", ex);
            }
            return blnReturn;
        }

        /// <summary>
        /// Classifies now against the recorded interval. Strictly inside it, the result is valid
        /// only while CalCulateRemainingDays is positive; for example, DEMOPERIOD 30, a start 31
        /// days ago and an end tomorrow give LicenseExpired. After both bounds gives
        /// LicenseExpired. Before both bounds means a future start and gives InvalidLicense. Every
        /// other case, such as now equal to exactly one bound, falls through to ValidLicense.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        LicenseStatus ComapareDate(DateTime P_StartDate, DateTime P_EndDate)
        {
            try
            {
                DateTime dtCurrentDate = DateTime.Now;
                int intCompare1 = DateTime.Compare(dtCurrentDate, P_StartDate);
                int intCompare2 = DateTime.Compare(dtCurrentDate, P_EndDate);
                int daycount = 0;
                if (intCompare1 > 0 && intCompare2 < 0)
                {
                    daycount = CalCulateRemainingDays(P_StartDate);
                    if (daycount > 0)
                        return LicenseStatus.ValidLicense;
                    return LicenseStatus.LicenseExpired;
                }
                else if (intCompare1 == 0 && intCompare2 == 0)
                {
                    daycount = CalCulateRemainingDays(P_StartDate);
                    if (daycount > 0)
                        return LicenseStatus.ValidLicense;
                    return LicenseStatus.LicenseExpired;
                }
                else if (intCompare1 > 0 && intCompare2 > 0)
                {
                    daycount = CalCulateRemainingDays(P_StartDate);
                    return LicenseStatus.LicenseExpired;
                }
                else if (intCompare1 < 0 && intCompare2 < 0)
                {
                    daycount = CalCulateRemainingDays(P_StartDate);
                    return LicenseStatus.InvalidLicense;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(m_strClassName, "ComapreDate", ex);
            }
            return LicenseStatus.ValidLicense;
        }
        /// <summary>
        /// Recomputes days left from the given start and stores the result in RemainingDays, but
        /// only while the current value is positive. Example: DEMOPERIOD 30, a start 12 days ago
        /// and a current value of 20 return 18. Once the value reaches 0 or below, it is pinned to
        /// 0 and 0 is returned. A non-numeric DEMOPERIOD is logged and also returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int CalCulateRemainingDays(DateTime P_InstalledDate)
        {
            int num = 0;
            try
            {
                int dtcurrentpaindingday = Convert.ToInt32((DateTime.Now - P_InstalledDate).TotalDays);
                int remainingDay = (Convert.ToInt32(objLicenseInfo.DemoPeriod) - dtcurrentpaindingday);
                if (objLicenseInfo.RemainingDays > 0)
                {
                    objLicenseInfo.RemainingDays = remainingDay;
                    num = remainingDay;
                    
                }
                else
                { objLicenseInfo.RemainingDays = 0; remainingDay=0;}
            }

            catch (Exception ex)
            {
                ExceptionLogger.LogError(m_strClassName, "CalCulateRemainingDays", ex);
            }
            return num;
        }
        /// <summary>
        /// A LicenseType of exactly "YES" passes at once. Otherwise the trimmed disk serial must
        /// equal the stored machine id exactly, including case. A null or empty serial fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckHDNumber()
        {
            bool blnTemp = false;
            try
            {
                if (objLicenseInfo.LicenseType == "YES")
                {
                    blnTemp = true;
                    return blnTemp;
                }
                string strHddMachineID = HDDNumber();

                if (!string.IsNullOrEmpty(strHddMachineID))
                {
                    if (objLicenseInfo.machineID == strHddMachineID.Trim())
                        blnTemp = true;
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "CheckHDNumber", ex);
            }
            return blnTemp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseDetails()
        {
            // Label used as the class name in log entries.
            m_strClassName = @"ValidateLicens";
            m_objSecurityMgr = null;
            objXMLDetails = null;
        }
    }
}
