/*
 * A modal settings dialog. On construction it shows the shared FormMain.n_id, n_pw and homepage
 * values. When OK is clicked it writes the edited values back and closes. Cancel closes through
 * its DialogResult and leaves the shared values unchanged. homepage is kept as the text of the
 * combo index: 0 YouTube, 1 Google Video, 2 ニコニコ動画.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace iTube
{
	/// <summary>
	/// 設定画面です。ニコニコ動画のユーザーIDとパスワード、スタートページを設定します。
	/// </summary>
	public class FormConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxId;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBoxHomepage;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormConfig()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			//現在の設定を表示する
			this.textBoxId.Text = FormMain.n_id;
			this.textBoxPassword.Text = FormMain.n_pw;
			// homepage must hold 0, 1 or 2: int.Parse fails on other text, and SelectedIndex
			// rejects an index outside the three items.
			this.comboBoxHomepage.SelectedIndex = int.Parse(FormMain.homepage);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxId = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxHomepage = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.textBoxId);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.textBoxPassword);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(360, 84);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "ニコニコ動画";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(130, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "ユーザーID（メール）:";
			// 
			// textBoxId
			// 
			this.textBoxId.Location = new System.Drawing.Point(148, 21);
			this.textBoxId.Name = "textBoxId";
			this.textBoxId.Size = new System.Drawing.Size(200, 19);
			this.textBoxId.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(130, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "パスワード:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(148, 49);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(200, 19);
			this.textBoxPassword.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(118, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "スタートページ:";
			// 
			// comboBoxHomepage
			// 
			this.comboBoxHomepage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHomepage.Items.AddRange(new object[] {
            "YouTube",
            "Google Video",
            "ニコニコ動画"});
			this.comboBoxHomepage.Location = new System.Drawing.Point(160, 109);
			this.comboBoxHomepage.Name = "comboBoxHomepage";
			this.comboBoxHomepage.Size = new System.Drawing.Size(200, 20);
			this.comboBoxHomepage.TabIndex = 2;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(216, 144);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(297, 144);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// FormConfig
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 179);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxHomepage);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "設定";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 入力された設定を反映して閉じる
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			FormMain.n_id = this.textBoxId.Text;
			FormMain.n_pw = this.textBoxPassword.Text;
			// The index is saved back as text, so choosing ニコニコ動画 stores "2", which the
			// constructor parses the next time the dialog opens.
			FormMain.homepage = this.comboBoxHomepage.SelectedIndex.ToString();
			this.DialogResult = DialogResult.OK;
		}
	}
}
