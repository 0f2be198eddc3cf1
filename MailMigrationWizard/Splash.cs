using System.Windows.Forms;

namespace MailMigrationWizard
{
    /// <summary>
    /// Window with the product's picture, shown while the program starts.
    /// </summary>
    public class Splash : Form
    {
        public Splash()
        {
            BackgroundImage = Properties.Resources.SplashThunderbird;
            BackgroundImageLayout = ImageLayout.Stretch;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}
