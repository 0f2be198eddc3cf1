using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.DirectoryServices;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using MailMigrationWizard.Properties;
using MailMigrationWizard.UserControls;
using TORTEZA.ADExchangeManager;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Active Directory stand-in (stubs/ad/ad.sh): slapd started once for the directory tests at the
    /// address the settings name (ActiveDirectory), stopped by its pid at the end.
    /// </summary>
    public class ADStandIn : IDisposable
    {
        internal static readonly string Server = ConfigurationManager.AppSettings["ActiveDirectory"];
        internal static readonly string Admin = ConfigurationManager.AppSettings["Administrator"];
        internal static readonly string Password = ConfigurationManager.AppSettings["AdminPassword"];
        private static readonly string Script = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ADStandIn).Assembly.Location), "..", "..", "..", "..", "stubs", "ad", "ad.sh"));
        private readonly string m_run;

        public ADStandIn()
        {
            m_run = Bash("start " + Server.Split(':')[1]);
        }

        public void Dispose()
        {
            Bash("stop " + m_run);
        }

        private static string Bash(string p_args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("bash", Script + " " + p_args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string strOut = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("ad.sh " + p_args + " failed (" + p.ExitCode + ")");
                return strOut;
            }
        }
    }

    /// <summary>The directory tests run on their own: ExchangeUsrCntrl's window may not be built beside another test's.</summary>
    [CollectionDefinition("Directory", DisableParallelization = true)]
    public class DirectoryCollection : ICollectionFixture<ADStandIn>
    {
    }

    /// <summary>
    /// The Active Directory library (ADExchangeManager) and the wizard's ExchangeUsrCntrl against the Active Directory stand-in. The seed (stubs/ad):
    /// jsmith (SMTP john.smith@corp.local, on EX2010), mjones (mary.jones@corp.local, on EX2007), pbrown (no
    /// mailbox), alee (anna.lee@corp.local, on EX2010). Mono's limits (serverless binds, RootDSE, NativeObject, SetPassword, non-string values on save)
    /// stop the Exchange server search, the mailbox and new-user writes, the domain name, the OU list and the admin check: README, "Limits under Mono".
    /// </summary>
    [Collection("Directory")]
    public class DirectoryTests
    {
        private const string Org = "CN=First Organization,CN=Microsoft Exchange,CN=Services,CN=Configuration,DC=corp,DC=local";
        private const string EX2010 = "/o=First Organization/ou=Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=Configuration/cn=Servers/cn=EX2010";
        private const string EX2007 = "/o=First Organization/ou=First Administrative Group/cn=Configuration/cn=Servers/cn=EX2007";
        private static readonly string Ldap = "LDAP://" + ADStandIn.Server + "/";

        private static ExchangeUserCredentials Credentials()
        {
            return new ExchangeUserCredentials { ExchangeActDirIP = ADStandIn.Server, UserAdmin = new NetworkCredential(ADStandIn.Admin, ADStandIn.Password) };
        }

        [Fact]
        public void SearchUserFindsAUserByUpnOrSmtpAddressAndFillsItsSmtpAddress()
        {
            ADOperations objOps = new ADOperations();
            ExchangeUserCredentials c = Credentials();
            c.SamAccountName = " jsmith@corp.local ";
            Assert.True(objOps.SearchUser(ref c, false));
            Assert.Equal("john.smith@corp.local", c.UserSMTPAdd);
            c.SamAccountName = "Mary.Jones@corp.local";
            Assert.True(objOps.SearchUser(ref c, false));
            Assert.Equal("mary.jones@corp.local", c.UserSMTPAdd);
            // by SMTP address, a user listed after one without proxyAddresses (pbrown)
            c.SamAccountName = "anna.lee@corp.local";
            Assert.True(objOps.SearchUser(ref c, false));
            Assert.Equal("anna.lee@corp.local", c.UserSMTPAdd);
            // an unknown user: false, and no address left from the user before
            c.SamAccountName = "nobody@corp.local";
            Assert.False(objOps.SearchUser(ref c, false));
            Assert.Null(c.UserSMTPAdd);
        }

        [Fact]
        public void TheSmtpAddressOfAUserAtAServerOrAtTheConfiguredServer()
        {
            ADOperations objOps = new ADOperations();
            Assert.Equal("mary.jones@corp.local", objOps.getUserSMTPAddress("mjones", ADStandIn.Admin, ADStandIn.Password, ADStandIn.Server));
            Assert.Null(objOps.getUserSMTPAddress("nobody", ADStandIn.Admin, ADStandIn.Password, ADStandIn.Server));
            // the settings' server (ActiveDirectory, Administrator, AdminPassword), after the serverless bind Mono lacks
            Assert.Equal("john.smith@corp.local", objOps.getUserSMTPAddress("jsmith"));
            Assert.True(objOps.SearchUser("mjones"));
            Assert.False(objOps.SearchUser("pbrown"));
        }

        [Fact]
        public void TheExchangeServerOfAUserAtTheConfiguredServer()
        {
            ADOperations objOps = new ADOperations();
            Assert.Equal("EX2007", objOps.getExchServerName("mjones"));
            Assert.Equal("EX2010", objOps.getExchServerName("jsmith"));
            Assert.Null(objOps.getExchServerName("pbrown"));
        }

        [Fact]
        public void TheVersionOfAnExchangeServerFromItsSerialNumber()
        {
            CreateExchangeMailBox objMailBox = new CreateExchangeMailBox();
            Func<string, string> version = dn => objMailBox.GetExchangeServerVersionFromDirectoryEntry(new DirectoryEntry(Ldap + dn, ADStandIn.Admin, ADStandIn.Password));
            Assert.Equal("Exchange 2010", version("CN=EX2010,CN=Servers,CN=Exchange Administrative Group (FYDIBOHF23SPDLT),CN=Administrative Groups," + Org));
            Assert.Equal("Exchange 2007", version("CN=EX2007,CN=Servers,CN=First Administrative Group,CN=Administrative Groups," + Org));
        }

        [Fact]
        public void ShortNamesOfTheServersAndStoresAndBack()
        {
            // GetExchangeServerPathsAndMailsStorePaths' result for the stand-in's servers, as it is built where the root DSE can be read
            string strDb2010 = Ldap + "CN=Mailbox Database 01,CN=Databases,CN=Exchange Administrative Group (FYDIBOHF23SPDLT),CN=Administrative Groups," + Org;
            string strStore2007 = Ldap + "CN=Mailbox Database,CN=First Storage Group,CN=InformationStore,CN=EX2007,CN=Servers,CN=First Administrative Group,CN=Administrative Groups," + Org;
            Dictionary<string, ArrayList> dictServers = new Dictionary<string, ArrayList> { { EX2010, new ArrayList { strDb2010 } }, { EX2007, new ArrayList { strStore2007 } } };
            CreateExchangeMailBox objMailBox = new CreateExchangeMailBox();
            Dictionary<string, string> dictShortServers;
            Dictionary<string, Dictionary<string, string>> dictStores;
            objMailBox.GetShortAndFullExchServPathAndMailStorePath(dictServers, ADStandIn.Server, out dictShortServers, out dictStores);

            Assert.Equal(new[] { "First Organization/Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=EX2010", "First Organization/First Administrative Group/cn=EX2007" }, dictShortServers.Keys);
            Assert.Equal(new[] { "Databases/Mailbox Database 01" }, dictStores[EX2010].Keys);
            Assert.Equal(EX2007, objMailBox.GetFullExchServerPathFromShortExchServerPath(dictShortServers, "First Organization/First Administrative Group/cn=EX2007"));
            Assert.Equal(strStore2007, objMailBox.GetFullMailStorePathFromShortMailStorePath(dictStores, "First Storage Group/Mailbox Database", EX2007));
            Assert.Null(objMailBox.GetFullExchServerPathFromShortExchServerPath(dictShortServers, "First Organization/First Administrative Group/cn=EX2003"));
            Assert.Null(objMailBox.GetFullMailStorePathFromShortMailStorePath(dictStores, "Databases/Mailbox Database 01", EX2007));
        }

        [Fact]
        public void AUserWhoHasAMailboxGetsNoOther()
        {
            bool bStatus;
            string strError = new CreateExchangeMailBox().CreateMailBoxForUser(ADStandIn.Admin, ADStandIn.Password, Ldap + "CN=John Smith,OU=Sales,DC=corp,DC=local", "jsmith", "jsmith@corp.local",
                Ldap + "CN=Mailbox Database 01,CN=Databases,CN=Exchange Administrative Group (FYDIBOHF23SPDLT),CN=Administrative Groups," + Org, EX2010, out bStatus);
            Assert.False(bStatus);
            Assert.EndsWith("Due To:'Mailbox already exists.'", strError);
        }

        [Fact]
        public void Office365CredentialsAreInvalidWhenTheServiceCannotBeReached()
        {
            ADOperations objOps = new ADOperations();
            Assert.False(objOps.ValidateOffice365EmailID("jsmith@corp.local", "administrator@corp.local", ADStandIn.Password));
            Assert.False(objOps.ValidateOffice365EmailID("jsmith@corp.local", "administrator@corp.local", ADStandIn.Password, true));
        }

        private static DataTable Files(params string[] p_names)
        {
            DataTable objTable = new DataTable();
            objTable.Columns.Add(Common.Strings.FileName);
            foreach (string s in p_names) objTable.Rows.Add(s);
            return objTable;
        }

        /// <summary>Whether a cell shows the image: its opaque pixels (libgdiplus premultiplies the others when it draws).</summary>
        private static bool SameImage(object p_cell, Bitmap p_objImage)
        {
            Bitmap objCell = (Bitmap)p_cell;
            for (int x = 0; x < p_objImage.Width; x++)
                for (int y = 0; y < p_objImage.Height; y++)
                    if (p_objImage.GetPixel(x, y).A == 255 && objCell.GetPixel(x, y) != p_objImage.GetPixel(x, y)) return false;
            return true;
        }

        /// <summary>
        /// Hands what a worker ends with on to the thread of a form. Mono's WindowsFormsSynchronizationContext (which
        /// a new control puts in place) hands it to the first window thread of the process, in a test run maybe
        /// another test's.
        /// </summary>
        private class FormContext : SynchronizationContext
        {
            private readonly Form m_objForm;

            public FormContext(Form p_objForm)
            {
                m_objForm = p_objForm;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                m_objForm.BeginInvoke(d, state);
            }
        }

        /// <summary>
        /// Hosts the control in a form on a thread of its own (a window of its own, as in a program), types the
        /// mailboxes into the rows one after another as a user would (each once the lookup before has ended, or
        /// all at once), then checks the control once every lookup has ended and closes the form.
        /// </summary>
        private static void Host(DataTable p_objFiles, string[] p_strMailboxes, bool p_bAllAtOnce, Action<ExchangeUsrCntrl> p_check)
        {
            Exception objError = null;
            Thread objThread = new Thread(() =>
            {
                try
                {
                    using (Form objForm = new Form())
                    using (System.Windows.Forms.Timer objTimer = new System.Windows.Forms.Timer { Interval = 50 })
                    {
                        ExchangeUsrCntrl objCtrl = new ExchangeUsrCntrl(p_objFiles, Credentials()) { Dock = DockStyle.Fill };
                        objForm.Controls.Add(objCtrl);
                        DataGridView objGrid = objCtrl.MailboxGridView;
                        int iRow = -1;
                        objTimer.Tick += (s, e) =>
                        {
                            if (iRow >= 0 && objCtrl.m_objAuthorisedMailbox.Count <= iRow)
                                return;
                            if (++iRow == p_strMailboxes.Length)
                            {
                                objTimer.Stop();
                                try { p_check(objCtrl); }
                                catch (Exception ex) { objError = ex; }
                                objForm.Close();
                                return;
                            }
                            for (; ; iRow++)
                            {
                                objGrid.CurrentCell = objGrid.Rows[iRow].Cells[1];
                                objGrid.BeginEdit(true);
                                objGrid.EditingControl.Text = p_strMailboxes[iRow];
                                SynchronizationContext.SetSynchronizationContext(new FormContext(objForm));
                                objGrid.EndEdit();
                                if (!p_bAllAtOnce || iRow == p_strMailboxes.Length - 1) break;
                            }
                        };
                        objForm.Shown += (s, e) => objTimer.Start();
                        Application.Run(objForm);
                    }
                }
                catch (Exception ex)
                {
                    objError = ex;
                }
            });
            objThread.IsBackground = true;
            objThread.SetApartmentState(ApartmentState.STA);
            objThread.Start();
            Assert.True(objThread.Join(60000), "the lookups did not end");
            if (objError != null) throw objError;
        }

        [Fact]
        public void EachTypedMailboxIsLookedUpAndTickedOrCrossed()
        {
            // Typed one after another, and the second before the first lookup has ended.
            foreach (bool bAllAtOnce in new[] { false, true })
                Host(Files("Inbox.mbox", "Sent.mbox"), new[] { "jsmith@corp.local", "nobody@corp.local" }, bAllAtOnce, objCtrl =>
                {
                    DataGridViewRowCollection rows = objCtrl.MailboxGridView.Rows;
                    Assert.Equal(new Dictionary<string, bool> { { "Inbox.mbox", true }, { "Sent.mbox", false } }, objCtrl.m_objAuthorisedMailbox);
                    Assert.True(SameImage(rows[0].Cells["Authentication"].Value, Resources.Complete));
                    Assert.True(SameImage(rows[1].Cells["Authentication"].Value, Resources.cancel1));
                    Assert.Equal("john.smith@corp.local", rows[0].Cells["ExchangeMailbox"].Tag);
                    Assert.Null(rows[1].Cells["ExchangeMailbox"].Tag);
                });
        }

        [Fact]
        public void TheControlOfTheWizardListsTheSelectedFiles()
        {
            using (ExchangeUsrCntrl objCtrl = new ExchangeUsrCntrl(Files("a.mbox", "b.mbox"), (MailMigrationWizard.MainForm)null))
                Assert.Equal(new[] { "a.mbox", "b.mbox" }, objCtrl.MailboxGridView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        }
    }
}
