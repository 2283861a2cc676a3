namespace IController
{
    partial class NewUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewUI));
            this.label1 = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtMainGroup = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbxSubgroup = new System.Windows.Forms.ComboBox();
            this.cbxSubGroup1 = new System.Windows.Forms.ComboBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.listViewGroup = new System.Windows.Forms.TreeListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.cbxMaterials = new MyComboBox();
            this.cbxMaterialByPro = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.listViewMaterial = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.txtOrigo = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRotation = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtScale = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbEngine = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnReload = new System.Windows.Forms.Button();
            this.chkBox_AutoScale = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "File:";
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(12, 25);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(362, 20);
            this.txtFile.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(377, 25);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(62, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtMainGroup
            // 
            this.txtMainGroup.Location = new System.Drawing.Point(12, 74);
            this.txtMainGroup.Name = "txtMainGroup";
            this.txtMainGroup.Size = new System.Drawing.Size(168, 20);
            this.txtMainGroup.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Main group:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(186, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Sub group:";
            // 
            // cbxSubgroup
            // 
            this.cbxSubgroup.FormattingEnabled = true;
            this.cbxSubgroup.Location = new System.Drawing.Point(189, 74);
            this.cbxSubgroup.Name = "cbxSubgroup";
            this.cbxSubgroup.Size = new System.Drawing.Size(159, 21);
            this.cbxSubgroup.TabIndex = 6;
            this.cbxSubgroup.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbxSubgroup.SelectedIndexChanged += new System.EventHandler(this.cbxSubgroup_SelectedIndexChanged);
            this.cbxSubgroup.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbxSubgroup_DrawItem);
            // 
            // cbxSubGroup1
            // 
            this.cbxSubGroup1.FormattingEnabled = true;
            this.cbxSubGroup1.Location = new System.Drawing.Point(354, 73);
            this.cbxSubGroup1.Name = "cbxSubGroup1";
            this.cbxSubGroup1.Size = new System.Drawing.Size(159, 21);
            this.cbxSubGroup1.TabIndex = 7;
            this.cbxSubGroup1.Visible = false;
            // 
            // chkBox_AutoScale
            // 
            this.chkBox_AutoScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkBox_AutoScale.AutoSize = true;
            this.chkBox_AutoScale.Location = new System.Drawing.Point(257, 415);
            this.chkBox_AutoScale.Name = "chkBox_AutoScale";
            this.chkBox_AutoScale.Size = new System.Drawing.Size(149, 17);
            this.chkBox_AutoScale.TabIndex = 30;
            this.chkBox_AutoScale.Text = "Automatic scale";
            this.chkBox_AutoScale.UseVisualStyleBackColor = true;
            this.chkBox_AutoScale.CheckedChanged += new System.EventHandler(this.chkBox_AutoScale_CheckedChanged);
            // 
            // listViewGroup
            // 
            this.listViewGroup.AllowColumnReorder = true;
            this.listViewGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewGroup.CheckBoxes = System.Windows.Forms.CheckBoxesTypes.Recursive;
            this.listViewGroup.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.listViewGroup.Comparer = treeListViewItemCollectionComparer1;
            this.listViewGroup.HideSelection = false;
            this.listViewGroup.Location = new System.Drawing.Point(12, 119);
            this.listViewGroup.Name = "listViewGroup";
            this.listViewGroup.Size = new System.Drawing.Size(730, 235);
            this.listViewGroup.TabIndex = 8;
            this.listViewGroup.SmallImageList = this.imageList1;
            this.listViewGroup.UseCompatibleStateImageBehavior = false;
            this.listViewGroup.BeforeExpand += new System.Windows.Forms.TreeListViewCancelEventHandler(this.listViewGroup_BeforeExpand);
            this.listViewGroup.BeforeCollapse += new System.Windows.Forms.TreeListViewCancelEventHandler(this.listViewGroup_BeforeCollapse);
            this.listViewGroup.BeforeLabelEdit += new System.Windows.Forms.TreeListViewBeforeLabelEditEventHandler(this.listViewGroup_BeforeLabelEdit);
            this.listViewGroup.AfterExpand += new System.Windows.Forms.TreeListViewEventHandler(this.listViewGroup_AfterExpand);
            this.listViewGroup.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewGroup_MouseUp);
            this.listViewGroup.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewGroup_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Content";
            this.columnHeader1.Width = 174;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Material";
            this.columnHeader2.Width = 227;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "";
            this.columnHeader3.Width = 73;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Import data:";
            // 
            // cbxMaterialByPro
            // 
            this.cbxMaterialByPro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxMaterialByPro.FormattingEnabled = true;
            this.cbxMaterialByPro.Location = new System.Drawing.Point(530, 119);
            this.cbxMaterialByPro.Name = "cbxMaterialByPro";
            this.cbxMaterialByPro.Size = new System.Drawing.Size(229, 21);
            this.cbxMaterialByPro.TabIndex = 11;
            this.cbxMaterialByPro.Visible = false;
            // 
            // cbxMaterials
            // 
            this.cbxMaterials.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxMaterials.FormattingEnabled = true;
            this.cbxMaterials.Location = new System.Drawing.Point(530, 119);
            this.cbxMaterials.Name = "cbxMaterials";
            this.cbxMaterials.Size = new System.Drawing.Size(229, 21);
            this.cbxMaterials.TabIndex = 21;
            this.cbxMaterials.Visible = false;
            this.cbxMaterials.SelectedIndexChanged += new System.EventHandler(this.cbxMaterials_SelectedIndexChanged);
            this.cbxMaterials.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbxMaterials_KeyUp);
            this.cbxMaterials.Leave += new System.EventHandler(this.cbxMaterials_Leave);
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(527, 103);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(102, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Material by property:";
            this.label5.Visible = false;
            // 
            // listViewMaterial
            // 
            this.listViewMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewMaterial.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5});
            this.listViewMaterial.Location = new System.Drawing.Point(530, 146);
            this.listViewMaterial.Name = "listViewMaterial";
            this.listViewMaterial.Size = new System.Drawing.Size(229, 208);
            this.listViewMaterial.TabIndex = 12;
            this.listViewMaterial.UseCompatibleStateImageBehavior = false;
            this.listViewMaterial.View = System.Windows.Forms.View.Details;
            this.listViewMaterial.Visible = false;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Value";
            this.columnHeader4.Width = 117;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Material";
            this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeader5.Width = 82;
            // 
            // txtOrigo
            // 
            this.txtOrigo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtOrigo.Location = new System.Drawing.Point(77, 362);
            this.txtOrigo.Name = "txtOrigo";
            this.txtOrigo.Text = "0.000,0.000,0.000";
            this.txtOrigo.Size = new System.Drawing.Size(168, 20);
            this.txtOrigo.TabIndex = 14;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 365);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Origo:";
            // 
            // txtRotation
            // 
            this.txtRotation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtRotation.Location = new System.Drawing.Point(77, 388);
            this.txtRotation.Name = "txtRotation";
            this.txtRotation.Text = "0.000,0.000,0.000";
            this.txtRotation.Size = new System.Drawing.Size(168, 20);
            this.txtRotation.TabIndex = 16;
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 391);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 15;
            this.label7.Text = "Rotation:";
            // 
            // txtScale
            // 
            this.txtScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtScale.Location = new System.Drawing.Point(77, 414);
            this.txtScale.Name = "txtScale";
            this.txtScale.Text = "1.000,1.000,1.000";
            this.txtScale.Size = new System.Drawing.Size(168, 20);
            this.txtScale.TabIndex = 18;
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 417);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(37, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "Scale:";
            // 
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Location = new System.Drawing.Point(610, 407);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(70, 23);
            this.btnImport.TabIndex = 19;
            this.btnImport.Text = "OK";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(686, 407);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(73, 23);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cbEngine
            // 
            this.cbEngine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEngine.FormattingEnabled = true;
            this.cbEngine.Items.AddRange(new object[] {
            "ASSIMP",
            "IFCENGINE"});
            this.cbEngine.Location = new System.Drawing.Point(638, 6);
            this.cbEngine.Name = "cbEngine";
            this.cbEngine.Size = new System.Drawing.Size(121, 21);
            this.cbEngine.TabIndex = 21;
            this.cbEngine.SelectedIndexChanged += new System.EventHandler(this.cbEngine_SelectedIndexChanged);
            this.cbEngine.Visible = false;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(561, 8);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(68, 13);
            this.label9.TabIndex = 22;
            this.label9.Text = "Read engine";
            this.label9.Visible = false;
            // 
            // btnReload
            // 
            this.btnReload.Location = new System.Drawing.Point(445, 25);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(68, 23);
            this.btnReload.TabIndex = 23;
            this.btnReload.Text = "ReLoad";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Visible = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // NewUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(771, 448);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cbEngine);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtScale);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtRotation);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtOrigo);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.listViewMaterial);
            this.Controls.Add(this.cbxMaterialByPro);
            this.Controls.Add(this.cbxMaterials);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.listViewGroup);
            this.Controls.Add(this.cbxSubGroup1);
            this.Controls.Add(this.cbxSubgroup);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtMainGroup);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnReload);
            this.Controls.Add(this.chkBox_AutoScale);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "NewUI";
            this.Text = "IFCPlugin";
            this.Load += new System.EventHandler(this.NewUI_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.TextBox txtMainGroup;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbxSubgroup;
        private System.Windows.Forms.ComboBox cbxSubGroup1;
        private System.Windows.Forms.TreeListView listViewGroup;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbxMaterialByPro;
        private MyComboBox cbxMaterials;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListView listViewMaterial;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.TextBox txtOrigo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtRotation;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtScale;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cbEngine;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.CheckBox chkBox_AutoScale;
    }
}
