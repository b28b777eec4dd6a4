namespace DalteRia
{
    partial class Main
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            splitContainer3 = new System.Windows.Forms.SplitContainer();
            toolStripImports = new System.Windows.Forms.ToolStrip();
            toolStripDropDownButtonAddImport = new System.Windows.Forms.ToolStripDropDownButton();
            addScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            scriptFromClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripButtonEditImport = new System.Windows.Forms.ToolStripButton();
            toolStripButtonDeleteImport = new System.Windows.Forms.ToolStripButton();
            listViewImports = new System.Windows.Forms.ListView();
            imageListMain = new System.Windows.Forms.ImageList(components);
            splitContainer2 = new System.Windows.Forms.SplitContainer();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripButtonTestImport = new System.Windows.Forms.ToolStripButton();
            toolStripButtonStartStopService = new System.Windows.Forms.ToolStripButton();
            toolStripButtonViewServiceLogs = new System.Windows.Forms.ToolStripButton();
            splitContainer4 = new System.Windows.Forms.SplitContainer();
            propertyGridSettings = new System.Windows.Forms.PropertyGrid();
            propertyGridAPISetting = new System.Windows.Forms.PropertyGrid();
            buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer3).BeginInit();
            splitContainer3.Panel1.SuspendLayout();
            splitContainer3.Panel2.SuspendLayout();
            splitContainer3.SuspendLayout();
            toolStripImports.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer4).BeginInit();
            splitContainer4.Panel1.SuspendLayout();
            splitContainer4.Panel2.SuspendLayout();
            splitContainer4.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(splitContainer3);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(splitContainer2);
            splitContainer1.Size = new System.Drawing.Size(808, 536);
            splitContainer1.SplitterDistance = 309;
            splitContainer1.TabIndex = 1;
            // 
            // splitContainer3
            // 
            splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer3.IsSplitterFixed = true;
            splitContainer3.Location = new System.Drawing.Point(0, 0);
            splitContainer3.Name = "splitContainer3";
            splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            splitContainer3.Panel1.Controls.Add(toolStripImports);
            // 
            // splitContainer3.Panel2
            // 
            splitContainer3.Panel2.Controls.Add(listViewImports);
            splitContainer3.Size = new System.Drawing.Size(309, 536);
            splitContainer3.SplitterDistance = 25;
            splitContainer3.TabIndex = 0;
            // 
            // toolStripImports
            // 
            toolStripImports.BackColor = System.Drawing.SystemColors.Control;
            toolStripImports.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStripImports.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripDropDownButtonAddImport, toolStripButtonEditImport, toolStripButtonDeleteImport });
            toolStripImports.Location = new System.Drawing.Point(0, 0);
            toolStripImports.Name = "toolStripImports";
            toolStripImports.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            toolStripImports.Size = new System.Drawing.Size(309, 25);
            toolStripImports.TabIndex = 0;
            toolStripImports.Text = "toolStrip2";
            // 
            // toolStripDropDownButtonAddImport
            // 
            toolStripDropDownButtonAddImport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { addScriptToolStripMenuItem, scriptFromClipboardToolStripMenuItem });
            toolStripDropDownButtonAddImport.Image = (System.Drawing.Image)resources.GetObject("toolStripDropDownButtonAddImport.Image");
            toolStripDropDownButtonAddImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripDropDownButtonAddImport.Name = "toolStripDropDownButtonAddImport";
            toolStripDropDownButtonAddImport.Size = new System.Drawing.Size(97, 22);
            toolStripDropDownButtonAddImport.Text = "Add import";
            // 
            // addScriptToolStripMenuItem
            // 
            addScriptToolStripMenuItem.Name = "addScriptToolStripMenuItem";
            addScriptToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            addScriptToolStripMenuItem.Text = "Add script";
            addScriptToolStripMenuItem.Click += addScriptToolStripMenuItem_Click;
            // 
            // scriptFromClipboardToolStripMenuItem
            // 
            scriptFromClipboardToolStripMenuItem.Name = "scriptFromClipboardToolStripMenuItem";
            scriptFromClipboardToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            scriptFromClipboardToolStripMenuItem.Text = "Script from Clipboard";
            scriptFromClipboardToolStripMenuItem.Click += scriptFromClipboardToolStripMenuItem_Click;
            // 
            // toolStripButtonEditImport
            // 
            toolStripButtonEditImport.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonEditImport.Image");
            toolStripButtonEditImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonEditImport.Name = "toolStripButtonEditImport";
            toolStripButtonEditImport.RightToLeft = System.Windows.Forms.RightToLeft.No;
            toolStripButtonEditImport.Size = new System.Drawing.Size(79, 22);
            toolStripButtonEditImport.Text = "Edit script";
            toolStripButtonEditImport.Click += toolStripButtonEditImport_Click;
            // 
            // toolStripButtonDeleteImport
            // 
            toolStripButtonDeleteImport.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStripButtonDeleteImport.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonDeleteImport.Image");
            toolStripButtonDeleteImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonDeleteImport.Name = "toolStripButtonDeleteImport";
            toolStripButtonDeleteImport.Size = new System.Drawing.Size(60, 22);
            toolStripButtonDeleteImport.Text = "Delete";
            toolStripButtonDeleteImport.ToolTipText = "Delete import";
            toolStripButtonDeleteImport.Click += toolStripButtonDeleteImport_Click;
            // 
            // listViewImports
            // 
            listViewImports.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewImports.FullRowSelect = true;
            listViewImports.Location = new System.Drawing.Point(0, 0);
            listViewImports.MultiSelect = false;
            listViewImports.Name = "listViewImports";
            listViewImports.Size = new System.Drawing.Size(309, 507);
            listViewImports.SmallImageList = imageListMain;
            listViewImports.TabIndex = 0;
            listViewImports.UseCompatibleStateImageBehavior = false;
            listViewImports.View = System.Windows.Forms.View.Details;
            listViewImports.DrawColumnHeader += listViewImports_DrawColumnHeader;
            listViewImports.DrawItem += listViewImports_DrawItem;
            listViewImports.DrawSubItem += listViewImports_DrawSubItem;
            listViewImports.SelectedIndexChanged += listViewImports_SelectedIndexChanged;
            listViewImports.SizeChanged += listViewImports_SizeChanged;
            listViewImports.DoubleClick += listViewImports_DoubleClick;
            listViewImports.MouseUp += listViewImports_MouseUp;
            // 
            // imageListMain
            // 
            imageListMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            imageListMain.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageListMain.ImageStream");
            imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            imageListMain.Images.SetKeyName(0, "error-7-16.png");
            imageListMain.Images.SetKeyName(1, "stop-3-16.png");
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer2.IsSplitterFixed = true;
            splitContainer2.Location = new System.Drawing.Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(toolStrip1);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(splitContainer4);
            splitContainer2.Size = new System.Drawing.Size(495, 536);
            splitContainer2.SplitterDistance = 25;
            splitContainer2.TabIndex = 3;
            // 
            // toolStrip1
            // 
            toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripButtonTestImport, toolStripButtonStartStopService, toolStripButtonViewServiceLogs });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            toolStrip1.Size = new System.Drawing.Size(495, 25);
            toolStrip1.TabIndex = 0;
            toolStrip1.Text = "toolStripSettings";
            // 
            // toolStripButtonTestImport
            // 
            toolStripButtonTestImport.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonTestImport.Image");
            toolStripButtonTestImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonTestImport.Name = "toolStripButtonTestImport";
            toolStripButtonTestImport.Size = new System.Drawing.Size(87, 22);
            toolStripButtonTestImport.Text = "Test import";
            toolStripButtonTestImport.Click += toolStripButtonTestImport_Click;
            // 
            // toolStripButtonStartStopService
            // 
            toolStripButtonStartStopService.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStripButtonStartStopService.Checked = true;
            toolStripButtonStartStopService.CheckState = System.Windows.Forms.CheckState.Checked;
            toolStripButtonStartStopService.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonStartStopService.Image");
            toolStripButtonStartStopService.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonStartStopService.Name = "toolStripButtonStartStopService";
            toolStripButtonStartStopService.Size = new System.Drawing.Size(118, 22);
            toolStripButtonStartStopService.Text = "Start/stop service";
            toolStripButtonStartStopService.Click += toolStripButtonStartStopService_Click;
            // 
            // toolStripButtonViewServiceLogs
            // 
            toolStripButtonViewServiceLogs.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            toolStripButtonViewServiceLogs.Image = (System.Drawing.Image)resources.GetObject("toolStripButtonViewServiceLogs.Image");
            toolStripButtonViewServiceLogs.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonViewServiceLogs.Name = "toolStripButtonViewServiceLogs";
            toolStripButtonViewServiceLogs.Size = new System.Drawing.Size(116, 22);
            toolStripButtonViewServiceLogs.Text = "View service logs";
            toolStripButtonViewServiceLogs.Click += toolStripButtonViewServiceLogs_Click;
            // 
            // splitContainer4
            // 
            splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer4.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            splitContainer4.Location = new System.Drawing.Point(0, 0);
            splitContainer4.Name = "splitContainer4";
            splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer4.Panel1
            // 
            splitContainer4.Panel1.Controls.Add(propertyGridSettings);
            splitContainer4.Panel1MinSize = 250;
            // 
            // splitContainer4.Panel2
            // 
            splitContainer4.Panel2.Controls.Add(propertyGridAPISetting);
            splitContainer4.Panel2MinSize = 250;
            splitContainer4.Size = new System.Drawing.Size(495, 507);
            splitContainer4.SplitterDistance = 330;
            splitContainer4.TabIndex = 0;
            // 
            // propertyGridSettings
            // 
            propertyGridSettings.BackColor = System.Drawing.SystemColors.Control;
            propertyGridSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            propertyGridSettings.Location = new System.Drawing.Point(0, 0);
            propertyGridSettings.Name = "propertyGridSettings";
            propertyGridSettings.Size = new System.Drawing.Size(495, 330);
            propertyGridSettings.TabIndex = 2;
            propertyGridSettings.ToolbarVisible = false;
            propertyGridSettings.PropertyValueChanged += propertyGridSettings_PropertyValueChanged;
            // 
            // propertyGridAPISetting
            // 
            propertyGridAPISetting.BackColor = System.Drawing.SystemColors.Control;
            propertyGridAPISetting.Dock = System.Windows.Forms.DockStyle.Fill;
            propertyGridAPISetting.Location = new System.Drawing.Point(0, 0);
            propertyGridAPISetting.Name = "propertyGridAPISetting";
            propertyGridAPISetting.Size = new System.Drawing.Size(495, 173);
            propertyGridAPISetting.TabIndex = 0;
            propertyGridAPISetting.ToolbarVisible = false;
            propertyGridAPISetting.PropertyValueChanged += propertyGridAPISetting_PropertyValueChanged;
            // 
            // buttonClose
            // 
            buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonClose.Location = new System.Drawing.Point(721, 544);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new System.Drawing.Size(75, 23);
            buttonClose.TabIndex = 2;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // Main
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(808, 574);
            Controls.Add(buttonClose);
            Controls.Add(splitContainer1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(768, 486);
            Name = "Main";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "PAPI Connect";
            Shown += Main_Shown;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.Panel1.PerformLayout();
            splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer3).EndInit();
            splitContainer3.ResumeLayout(false);
            toolStripImports.ResumeLayout(false);
            toolStripImports.PerformLayout();
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel1.PerformLayout();
            splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            splitContainer4.Panel1.ResumeLayout(false);
            splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer4).EndInit();
            splitContainer4.ResumeLayout(false);
            ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.ToolStrip toolStripImports;
        private System.Windows.Forms.ListView listViewImports;
        private System.Windows.Forms.PropertyGrid propertyGridSettings;
        private System.Windows.Forms.ImageList imageListMain;
        private System.Windows.Forms.ToolStripButton toolStripButtonEditImport;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeleteImport;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonTestImport;
        private System.Windows.Forms.ToolStripButton toolStripButtonStartStopService;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonAddImport;
        private System.Windows.Forms.ToolStripMenuItem addScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scriptFromClipboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButtonViewServiceLogs;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.PropertyGrid propertyGridAPISetting;
    }
}
