/*
 * A modal dialog that shows a file's name and asks for its password, with an optional message that
 * may carry one clickable link. All three ShowDialog overloads end in the five-argument one, which
 * resets the link, message, link area and password box before showing the form. Password reads the
 * box after the dialog closes. Clicking the link hands the stored link to
 * MainForm.OpenWithDesktop, and OK and Cancel close the dialog with their DialogResult, also by
 * Enter and Escape.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TorreDor
{
    /// <summary>
    /// Asks for the password of a protected PDF file. The same instance may be shown again, each
    /// time with its own message and an empty password box.
    /// </summary>
    public class PasswordDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Target of the link in the current message; it is replaced on each show and is null when
        /// no link was given.
        /// </summary>
        private string link;

        #region Defined in InitializeComponent
        private System.Windows.Forms.Label FileLabel;
        private System.Windows.Forms.Label FileNameLabel;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.TextBox PasswordBox;
        private System.Windows.Forms.LinkLabel MessageLabel;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelDialogButton;
        #endregion

        /// <summary>
        /// Only the file name part of path is displayed, and the label shortens long names with an
        /// ellipsis.
        /// </summary>
        public PasswordDialog(string path)
        {
            InitializeComponent();
            this.FileNameLabel.Text = Path.GetFileName(path);
        }

        public string Password
        {
            get { return this.PasswordBox.Text; }
        }

        /// <summary>
        /// The new modifier hides Form.ShowDialog(owner), so the reset runs only when the call is
        /// made through a PasswordDialog reference, not through a Form reference.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            return this.ShowDialog(owner, string.Empty, null, 0, 0);
        }

        public DialogResult ShowDialog(IWin32Window owner, string message)
        {
            return this.ShowDialog(owner, message, null, 0, 0);
        }

        public DialogResult ShowDialog(IWin32Window owner, string message, string link, int start, int end)
        {
            this.link = link;
            this.MessageLabel.Text = message;
            // Without a link the whole message is plain text.
            this.MessageLabel.LinkArea = new LinkArea(start, end - start);
            // The area set above runs from start up to but not including end, so start 4 and end 9
            // give LinkArea(4, 5); with no link target the link is removed.
            if (link == null) this.MessageLabel.Links.Clear();
            // The box is emptied so an answer from an earlier show does not come back when the
            // dialog asks again.
            this.PasswordBox.Text = string.Empty;
            this.ActiveControl = this.PasswordBox;
            // The call blocks until OK or Cancel closes the form, and Password can then be read.
            return base.ShowDialog(owner);
        }

        private void MessageLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens whatever link the latest ShowDialog call stored.
            MainForm.OpenWithDesktop(this.link);
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// The password box masks its input with the system password character, and TabIndex 0 puts
        /// it first in tab order.
        /// </summary>
        private void InitializeComponent()
        {
            this.FileLabel = new System.Windows.Forms.Label();
            this.FileNameLabel = new System.Windows.Forms.Label();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.PasswordBox = new System.Windows.Forms.TextBox();
            this.MessageLabel = new System.Windows.Forms.LinkLabel();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelDialogButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // FileLabel
            // 
            this.FileLabel.AutoSize = true;
            this.FileLabel.Location = new System.Drawing.Point(12, 15);
            this.FileLabel.Name = "FileLabel";
            this.FileLabel.Size = new System.Drawing.Size(53, 12);
            this.FileLabel.TabIndex = 4;
            this.FileLabel.Text = "ファイル:";
            // 
            // FileNameLabel
            // 
            this.FileNameLabel.AutoEllipsis = true;
            this.FileNameLabel.Location = new System.Drawing.Point(80, 15);
            this.FileNameLabel.Name = "FileNameLabel";
            this.FileNameLabel.Size = new System.Drawing.Size(260, 12);
            this.FileNameLabel.TabIndex = 5;
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(12, 42);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(60, 12);
            this.PasswordLabel.TabIndex = 6;
            this.PasswordLabel.Text = "パスワード:";
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new System.Drawing.Point(80, 39);
            this.PasswordBox.Name = "PasswordBox";
            this.PasswordBox.Size = new System.Drawing.Size(260, 19);
            this.PasswordBox.TabIndex = 0;
            this.PasswordBox.UseSystemPasswordChar = true;
            // 
            // MessageLabel
            // 
            this.MessageLabel.Location = new System.Drawing.Point(12, 66);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(328, 36);
            this.MessageLabel.TabIndex = 3;
            this.MessageLabel.TabStop = true;
            this.MessageLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.MessageLabel_LinkClicked);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(184, 108);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // CancelDialogButton
            // 
            this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDialogButton.Location = new System.Drawing.Point(265, 108);
            this.CancelDialogButton.Name = "CancelDialogButton";
            this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
            this.CancelDialogButton.TabIndex = 2;
            this.CancelDialogButton.Text = "キャンセル";
            this.CancelDialogButton.UseVisualStyleBackColor = true;
            // 
            // PasswordDialog
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelDialogButton;
            this.ClientSize = new System.Drawing.Size(352, 143);
            this.Controls.Add(this.FileLabel);
            this.Controls.Add(this.FileNameLabel);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.PasswordBox);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelDialogButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "パスワードの入力";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
