using System;
using System.Data;
using System.Net;
using System.Windows.Forms;
using MailMigrationWizard.UserControls;
using TORTEZA.Writer.SysWriterCommon;

namespace Examples
{
    /// <summary>
    /// The wizard's ExchangeUsrCntrl, hosted in a form with two rows (two mailbox files). A mailbox name is
    /// typed into each row in turn; the control looks it up in Active Directory (ADExchangeManager's SearchUser) and shows a
    /// tick or a cross. The window stays open until it is closed.
    /// </summary>
    internal static class ExchangeUsersExample
    {
        internal static int Run(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("usage: Examples.exe exchange-users <ldap host:port> <admin> <password> <mailbox 1> <mailbox 2>");
                return 1;
            }
            DataTable objFiles = new DataTable();
            objFiles.Columns.Add(Common.Strings.FileName);
            objFiles.Rows.Add("Inbox.mbox");
            objFiles.Rows.Add("Sent.mbox");
            ExchangeUserCredentials objCredentials = new ExchangeUserCredentials { ExchangeActDirIP = args[1], UserAdmin = new NetworkCredential(args[2], args[3]) };
            ExchangeUsrCntrl objCtrl = new ExchangeUsrCntrl(objFiles, objCredentials) { Dock = DockStyle.Fill };
            Form objForm = new Form { Text = "ExchangeUsrCntrl", ClientSize = new System.Drawing.Size(1160, 280) };
            objForm.Controls.Add(objCtrl);

            // types the mailbox of each row once the lookup of the row before has ended, as a user would
            int iRow = -1;
            Timer objTimer = new Timer { Interval = 200 };
            objTimer.Tick += (s, e) =>
            {
                // an empty mailbox starts no lookup: nothing to wait for
                if (iRow >= 0 && args[4 + iRow] != "" && !objCtrl.m_objAuthorisedMailbox.ContainsKey((string)objFiles.Rows[iRow][0]))
                    return;
                if (++iRow == objFiles.Rows.Count)
                {
                    objTimer.Stop();
                    foreach (DataGridViewRow r in objCtrl.MailboxGridView.Rows)
                    {
                        bool bFound;
                        string strResult = objCtrl.m_objAuthorisedMailbox.TryGetValue((string)r.Cells[0].Value, out bFound) ? (bFound ? "tick" : "cross") : "no lookup";
                        Console.WriteLine(r.Cells[0].Value + "  " + r.Cells[1].Value + "  " + strResult + "  " + r.Cells[1].Tag);
                    }
                    return;
                }
                DataGridView objGrid = objCtrl.MailboxGridView;
                objGrid.CurrentCell = objGrid.Rows[iRow].Cells[1];
                objGrid.BeginEdit(true);
                objGrid.EditingControl.Text = args[4 + iRow];
                objGrid.EndEdit();
            };
            objForm.Shown += (s, e) => objTimer.Start();
            Application.Run(objForm);
            return 0;
        }
    }
}
