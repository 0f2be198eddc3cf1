/*
 * Exercises the licence library through its public calls. MakeDemoLicence seals a licence with the
 * generator, and the status checks read the licence lying beside the library assembly.
 * LicenseDetails reads licences and issues full ones. Tests that install a licence write it into
 * LibDir, and Dispose deletes every .Lic and .prop file there along with the scratch folder, so a
 * later test does not find an earlier one's files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using SysLicensGeneration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence library (SysLicensGeneration) through its public calls. The licence check reads the one .Lic
    /// beside the SysLicensGeneration assembly, so these tests share that folder and run one at a time.
    /// </summary>
    [Collection("Licence")]
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// Folder holding the library assembly, where the status check looks for its licence.
        /// </summary>
        internal static readonly string LibDir = Path.GetDirectoryName(typeof(SysLicenseUtil).Assembly.Location);
        private readonly string m_tmp = TempDir.Create();

        public void Dispose()
        {
            // Removing .prop files as well as licences clears everything of these kinds that was
            // left beside the library before the next test starts.
            foreach (string f in Directory.GetFiles(LibDir, "*.Lic")) File.Delete(f);
            foreach (string f in Directory.GetFiles(LibDir, "*.prop")) File.Delete(f);
            Directory.Delete(m_tmp, true);
        }

        /// <summary>The vendor's four generator calls; the xml may be edited before it is sealed.</summary>
        internal static string MakeDemoLicence(string p_product, string p_days, string p_destDir, Action<XmlDocument> p_edit = null)
        {
            CreateXML objCreate = new CreateXML();
            // GenerateXMlData returns the path of the xml it writes, which the optional edit step
            // loads and saves back in place.
            string xml = objCreate.GenerateXMlData(p_product, p_days, "1.0", p_destDir);
            if (p_edit != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xml);
                p_edit(doc);
                // Edits are saved before EncryptXMLFile runs on the file at that path, so they end
                // up in the sealed licence.
                doc.Save(xml);
            }
            SecurityManager objSecurity = new SecurityManager();
            objSecurity.EncryptXMLFile(xml);
            // The encrypted licence's returned value is what callers later pass to GetXMLDetails.
            return objSecurity.EncryptLicensFile(objCreate.GenerateLicense(xml, p_destDir, p_product));
        }

        [Fact]
        public void DemoLicenceMadeByTheGeneratorIsADemoWithDaysLeft()
        {
            MakeDemoLicence("DemoProduct", "30", LibDir);
            Assert.Equal(LicenseStatus.DemoVersion, SysLicenseUtil.GetLicenseStatus());
            // A 30-day demo that has just been created has more than zero days left.
            Assert.True(SysLicenseUtil.GetRemainingDays() > 0);
            // the second start still finds the demo running
            Assert.Equal(LicenseStatus.DemoVersion, SysLicenseUtil.GetLicenseStatus());
            Assert.Equal("DemoProduct", SysLicenseUtil.GetProductName());
        }

        [Fact]
        public void NoLicenceCannotBeUpdated()
        {
            // With no .Lic beside the library, the status is UnableToUpdateLicensFile rather than
            // a demo or expired state.
            Assert.Equal(LicenseStatus.UnableToUpdateLicensFile, SysLicenseUtil.GetLicenseStatus());
        }

        [Fact]
        public void LicencePastItsEndDateExpires()
        {
            MakeDemoLicence("OldProduct", "1", LibDir, doc =>
            {
                // Start and end are moved ten and nine days into the past, so the one-day period
                // has already ended.
                doc.SelectSingleNode("DATA/STARTDATE").InnerText = DateTime.Now.AddDays(-10).ToString();
                doc.SelectSingleNode("DATA/ENDDATE").InnerText = DateTime.Now.AddDays(-9).ToString();
            });
            SysLicenseUtil.GetLicenseStatus(); // the first start of a licence is recorded
            // The second call reports the recorded licence as expired.
            Assert.Equal(LicenseStatus.DemoVersionExpired, SysLicenseUtil.GetLicenseStatus());
        }

        [Fact]
        public void FullLicenceIssuedFromACustomersLicence()
        {
            // Made in m_tmp, so this licence is never installed beside the library.
            string customer = MakeDemoLicence("CustomerProduct", "30", m_tmp);
            LicenseDetails objDetails = new LicenseDetails();
            string xml = objDetails.GetXMLDetails(customer);
            string outDir = Directory.CreateDirectory(Path.Combine(m_tmp, "out")).FullName;
            string product;
            // The product name returned here also names the issued .Lic in outDir, which the next
            // steps read and install.
            Assert.True(objDetails.CreateFullVersion(false, false, true, xml, 365, outDir, out product));
            Assert.Equal("CustomerProduct", product);

            // the issued licence reads back as a full business licence of 365 days
            string issued = new LicenseDetails().GetXMLDetails(Path.Combine(outDir, product + ".Lic"));
            // The issued licence is decrypted to xml and its fields are read by node path.
            XmlDocument doc = new XmlDocument();
            doc.Load(issued);
            Assert.Equal("FULL", doc.SelectSingleNode("DATA/VERSION").InnerText);
            Assert.Equal("YES", doc.SelectSingleNode("DATA/BUSINESSLICENSE").InnerText);
            Assert.Equal("365", doc.SelectSingleNode("DATA/DEMOPERIOD").InnerText);

            // installed beside the library it starts as the full version
            File.Copy(Path.Combine(outDir, product + ".Lic"), Path.Combine(LibDir, product + ".Lic"));
            // The copy in LibDir is removed again by Dispose.
            Assert.Equal(LicenseStatus.FullVersion, SysLicenseUtil.GetLicenseStatus());
        }

        [Fact]
        public void GetXMLDetailsReadsTheLicenceAskedFor()
        {
            string first = MakeDemoLicence("FirstCustomer", "30", Directory.CreateDirectory(Path.Combine(m_tmp, "a")).FullName);
            string second = MakeDemoLicence("SecondCustomer", "30", Directory.CreateDirectory(Path.Combine(m_tmp, "b")).FullName);
            // The second licence is read first, so the next call must return the first licence's
            // data, not anything left over from that read.
            new LicenseDetails().GetXMLDetails(second);
            XmlDocument doc = new XmlDocument();
            doc.Load(new LicenseDetails().GetXMLDetails(first));
            Assert.Equal("FirstCustomer", doc.SelectSingleNode("DATA/PRODUCTNAME").InnerText);
        }

        [Fact]
        public void SettingStoredOnThisMachineReadsBack()
        {
            CustomAttributes objAttributes = new CustomAttributes();
            Assert.True(objAttributes.SetValue("Colour", "Blue"));
            Assert.True(objAttributes.SetValue("Size", "Large"));
            // Values set through one instance are read back through new instances, so they are
            // stored outside the object.
            Assert.Equal("Blue", new CustomAttributes().GetValue("Colour"));
            Assert.Equal("Large", new CustomAttributes().GetValue("Size"));
        }
    }
}
