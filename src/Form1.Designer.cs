namespace TiledConverter
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.o_filename = new System.Windows.Forms.Label();
            this.o_button = new System.Windows.Forms.Button();
            this.o_filedialog = new System.Windows.Forms.OpenFileDialog();
            this.o_text = new System.Windows.Forms.RichTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.o_filename);
            this.panel1.Controls.Add(this.o_button);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(384, 48);
            this.panel1.TabIndex = 0;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(337, 17);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(35, 13);
            this.linkLabel1.TabIndex = 2;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "About";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // o_filename
            // 
            this.o_filename.AutoSize = true;
            this.o_filename.Location = new System.Drawing.Point(105, 17);
            this.o_filename.Name = "o_filename";
            this.o_filename.Size = new System.Drawing.Size(0, 13);
            this.o_filename.TabIndex = 1;
            // 
            // o_button
            // 
            this.o_button.Location = new System.Drawing.Point(12, 12);
            this.o_button.Name = "o_button";
            this.o_button.Size = new System.Drawing.Size(75, 23);
            this.o_button.TabIndex = 0;
            this.o_button.Text = "Open File";
            this.o_button.UseVisualStyleBackColor = true;
            this.o_button.Click += new System.EventHandler(this.o_button_Click);
            // 
            // o_filedialog
            // 
            this.o_filedialog.Filter = "Tiled maps|*.tmx";
            this.o_filedialog.Title = "Select Tiled map";
            // 
            // o_text
            // 
            this.o_text.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.o_text.BulletIndent = 5;
            this.o_text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.o_text.Location = new System.Drawing.Point(0, 0);
            this.o_text.Name = "o_text";
            this.o_text.ReadOnly = true;
            this.o_text.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.o_text.Size = new System.Drawing.Size(384, 514);
            this.o_text.TabIndex = 0;
            this.o_text.Text = "";
            this.o_text.WordWrap = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.o_text);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 48);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(384, 514);
            this.panel2.TabIndex = 1;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 562);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tiled2GM Converter";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label o_filename;
        private System.Windows.Forms.Button o_button;
        private System.Windows.Forms.OpenFileDialog o_filedialog;
        private System.Windows.Forms.RichTextBox o_text;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.LinkLabel linkLabel1;
    }
}
