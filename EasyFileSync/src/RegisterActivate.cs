using System;
using System.Windows.Forms;
using gscheck;

namespace SmartFileNDbSync
{
    /// <summary>
    /// Shown at the start of a copy that is not activated: the user enters a licence key, goes
    /// on with the trial while days remain, or cancels, which ends the program.
    /// </summary>
    public partial class RegisterActivate : Form
    {
        public RegisterActivate(int keep_trial)
        {
            InitializeComponent();
            if (keep_trial > 0)
            {
                lblTrial.Text = string.Format("Trial version: {0} day(s) left.", keep_trial);
            }
            else
            {
                lblTrial.Text = "The trial is over. Please activate the software with your licence key.";
            }
            btnTrial.Enabled = keep_trial > 0;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            if (txtLicenseKey.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter the licence key.");
                txtLicenseKey.Focus();
                return;
            }
            string info = GsCheckLicense.Activate(txtLicenseKey.Text.Trim());
            if (info.StartsWith("Suc:"))
            {
                MessageBox.Show("The software is activated.", "Activation");
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show("Activation failed: " + info, "Activation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnTrial_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
