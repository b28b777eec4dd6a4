namespace DalteRia {
    partial class TestImport {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestImport));
            dataGridViewResult = new DataGridView();
            buttonClose = new Button();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabelImportInfo = new ToolStripStatusLabel();
            splitContainer1 = new SplitContainer();
            toolStripImport = new ToolStrip();
            toolStripLabelPeriod = new ToolStripLabel();
            toolStripComboBoxPeriod = new ToolStripComboBox();
            toolStripLabelEntity = new ToolStripLabel();
            toolStripComboBoxEntities = new ToolStripComboBox();
            toolStripButtonImport = new ToolStripButton();
            toolStripButtonSendToAPI = new ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)dataGridViewResult).BeginInit();
            statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            toolStripImport.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridViewResult
            // 
            dataGridViewResult.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewResult.Dock = DockStyle.Fill;
            dataGridViewResult.Location = new Point(0, 0);
            dataGridViewResult.Name = "dataGridViewResult";
            dataGridViewResult.Size = new Size(776, 351);
            dataGridViewResult.TabIndex = 0;
            // 
            // buttonClose
            // 
            buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonClose.Location = new Point(713, 398);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(75, 23);
            buttonClose.TabIndex = 1;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabelImportInfo });
            statusStrip1.Location = new Point(0, 428);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(800, 22);
            statusStrip1.TabIndex = 3;
            statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelImportInfo
            // 
            toolStripStatusLabelImportInfo.Name = "toolStripStatusLabelImportInfo";
            toolStripStatusLabelImportInfo.Size = new Size(126, 17);
            toolStripStatusLabelImportInfo.Text = "Imported transactions:";
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            splitContainer1.Location = new Point(12, 12);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(toolStripImport);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(dataGridViewResult);
            splitContainer1.Size = new Size(776, 380);
            splitContainer1.SplitterDistance = 25;
            splitContainer1.TabIndex = 8;
            // 
            // toolStripImport
            // 
            toolStripImport.BackColor = SystemColors.Control;
            toolStripImport.GripStyle = ToolStripGripStyle.Hidden;
            toolStripImport.Items.AddRange(new ToolStripItem[] { toolStripLabelPeriod, toolStripComboBoxPeriod, toolStripLabelEntity, toolStripComboBoxEntities, toolStripButtonImport, toolStripButtonSendToAPI });
            toolStripImport.Location = new Point(0, 0);
            toolStripImport.Name = "toolStripImport";
            toolStripImport.Size = new Size(776, 25);
            toolStripImport.TabIndex = 0;
            toolStripImport.Text = "toolStripImport";
            // 
            // toolStripLabelPeriod
            // 
            toolStripLabelPeriod.Name = "toolStripLabelPeriod";
            toolStripLabelPeriod.Size = new Size(41, 22);
            toolStripLabelPeriod.Text = "Period";
            // 
            // toolStripComboBoxPeriod
            // 
            toolStripComboBoxPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxPeriod.Margin = new Padding(1, 0, 20, 0);
            toolStripComboBoxPeriod.Name = "toolStripComboBoxPeriod";
            toolStripComboBoxPeriod.Size = new Size(80, 25);
            // 
            // toolStripLabelEntity
            // 
            toolStripLabelEntity.Name = "toolStripLabelEntity";
            toolStripLabelEntity.Size = new Size(37, 22);
            toolStripLabelEntity.Text = "Entity";
            // 
            // toolStripComboBoxEntities
            // 
            toolStripComboBoxEntities.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxEntities.Margin = new Padding(1, 0, 20, 0);
            toolStripComboBoxEntities.Name = "toolStripComboBoxEntities";
            toolStripComboBoxEntities.Size = new Size(121, 25);
            // 
            // toolStripButtonImport
            // 
            toolStripButtonImport.Image = (Image)resources.GetObject("toolStripButtonImport.Image");
            toolStripButtonImport.ImageTransparentColor = Color.Magenta;
            toolStripButtonImport.Margin = new Padding(0, 1, 20, 2);
            toolStripButtonImport.Name = "toolStripButtonImport";
            toolStripButtonImport.Size = new Size(63, 22);
            toolStripButtonImport.Text = "Import";
            toolStripButtonImport.Click += toolStripButtonImport_Click;
            // 
            // toolStripButtonSendToAPI
            // 
            toolStripButtonSendToAPI.Image = (Image)resources.GetObject("toolStripButtonSendToAPI.Image");
            toolStripButtonSendToAPI.ImageTransparentColor = Color.Magenta;
            toolStripButtonSendToAPI.Name = "toolStripButtonSendToAPI";
            toolStripButtonSendToAPI.Size = new Size(123, 22);
            toolStripButtonSendToAPI.Text = "Send to Elravik API";
            toolStripButtonSendToAPI.Click += toolStripButtonSendToAPI_Click;
            // 
            // TestImport
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(splitContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(buttonClose);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimumSize = new Size(768, 486);
            Name = "TestImport";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Test Import";
            ((System.ComponentModel.ISupportInitialize)dataGridViewResult).EndInit();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            toolStripImport.ResumeLayout(false);
            toolStripImport.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private DataGridView dataGridViewResult;
        private Button buttonClose;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabelImportInfo;
        private SplitContainer splitContainer1;
        private ToolStrip toolStripImport;
        private ToolStripLabel toolStripLabelPeriod;
        private ToolStripComboBox toolStripComboBoxPeriod;
        private ToolStripButton toolStripButtonImport;
        private ToolStripButton toolStripButtonSendToAPI;
        private ToolStripLabel toolStripLabelEntity;
        private ToolStripComboBox toolStripComboBoxEntities;
    }
}
