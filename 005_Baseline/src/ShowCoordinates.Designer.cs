namespace Baseline
{
    partial class ShowCoordinates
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
            this.DataGridViewCoordinates = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewCoordinates)).BeginInit();
            this.SuspendLayout();
            // 
            // DataGridViewCoordinates
            // 
            this.DataGridViewCoordinates.AllowUserToAddRows = false;
            this.DataGridViewCoordinates.AllowUserToDeleteRows = false;
            this.DataGridViewCoordinates.AllowUserToResizeRows = false;
            this.DataGridViewCoordinates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DataGridViewCoordinates.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridViewCoordinates.Location = new System.Drawing.Point(9, 6);
            this.DataGridViewCoordinates.MultiSelect = false;
            this.DataGridViewCoordinates.Name = "DataGridViewCoordinates";
            this.DataGridViewCoordinates.ReadOnly = true;
            this.DataGridViewCoordinates.RowHeadersVisible = false;
            this.DataGridViewCoordinates.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.DataGridViewCoordinates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridViewCoordinates.Size = new System.Drawing.Size(325, 342);
            this.DataGridViewCoordinates.TabIndex = 0;
            this.DataGridViewCoordinates.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewCoordinates_CellClick);
            // 
            // ShowCoordinates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 360);
            this.Controls.Add(this.DataGridViewCoordinates);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ShowCoordinates";
            this.Text = "ShowCoordinates";
            this.Load += new System.EventHandler(this.ShowCoordinates_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewCoordinates)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView DataGridViewCoordinates;
    }
}
