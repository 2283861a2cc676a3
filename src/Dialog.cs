/*
 * A Windows Forms dialog that reads a model file through an IFCController and lists the model's
 * groups in a grid. In the grid each group can be checked, given a material and reordered, and
 * text boxes hold its origin, scale and rotation. Dialog_Load builds the bound DataTables once,
 * restores earlier transform text and re-reads the file. Browse and Reload call the controller's
 * setReaderEngine, initModel and getModel in that order, then LoadModelData refills the grid. On
 * OK the controller validates the transform text and the model's groups are rebuilt from the grid
 * rows in their shown order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.Web;

using IController.Properties;

 namespace IController
 {
	/// <summary>
	/// Grid edits stay in the DataTable _dt until OK copies them into the controller's current
	/// model as new group objects.
	/// </summary>
	public class Dialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// Last grid cell the pointer entered, stored by dataGridGroups_CellMouseEnter. The
        /// context-menu handlers use its column to decide which items apply and its row as the
        /// source row when copying a material. It is null until the pointer first enters a cell.
        /// </summary>
        private DataGridViewCellEventArgs mouseLocation;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label lblGroups;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DataGridView dataGridGroups;
        private ContextMenuStrip cntxtMenu;
        private Button btnHelp;
        private ToolStripMenuItem cntxMenuCheckAll;
        private ToolStripMenuItem cntxMenuUnCheckAll;
        private ToolStripMenuItem cntxMenuSetSameMaterial;
        public ProgressBar progressBar1;

        /// <summary>
        /// Set by Dialog_Load once the tables and grid columns exist; while true, a later Load
        /// skips that setup, since adding a column name a second time to a DataTable throws.
        /// </summary>
        public bool isInitialized
        {
            get { return _isInitialized; }
            set { _isInitialized = value; }
        }

        /// <summary>
        /// When false, Dialog_Load makes the file box read-only, hides the browse button and reads
        /// the file name from the controller's current model, which then has to exist.
        /// </summary>
        public bool CanChangeFilename = true;

        /// <summary>
        /// Text shown by the Info form when there is no current model with a reader; set when a
        /// chosen file cannot be read.
        /// </summary>
        private string errorLog = string.Empty;

		private IFCController _controller = null;

		/// <summary>
		/// Bound to the grid with columns Selected, Group and Material; several handlers use a grid
		/// row index directly as an index into this table, so grid order and table order must
		/// match.
		/// </summary>
		private System.Data.DataTable _dt = new System.Data.DataTable();
        private DataTable _cutModeDt = new DataTable();
        /// <summary>
        /// Filled by initMaterials with '*' first, '&lt;Object Color&gt;' second and the
        /// controller's materials after them; LoadModelData depends on that order.
        /// </summary>
        private DataTable _materialsDt = new DataTable();
        private DataTable _groupTypeDt = new DataTable();
        /// <summary>
        /// Data source of the grid's Group combo column: GroupNameValue holds the raw group name
        /// stored in _dt and GroupNameDescr the translated name that is displayed.
        /// </summary>
        private DataTable _groupNameDt = new DataTable();
		
        /// <summary>
        /// Passed as is to every initModel and getModel call; the dialog itself never changes it.
        /// </summary>
        public List<MgdPluginGroup> oldGroups = null; 
		/// <summary>
		/// Transform settings in the form origin|scale|rotation|1|createSubGroups, as built by
		/// ValidateUIParameters; Dialog_Load splits it back into the text boxes and a successful OK
		/// stores the new string here.
		/// </summary>
		public string translationParams = string.Empty;

		/// <summary>
		/// Handed to the controller by reference in LoadModelData and getModelData, so the dialog
		/// and controller then share the same arrays; only scale is set, to 1,1,1, by the
		/// constructor.
		/// </summary>
		public double[] mPosition = new double[3];
		public double[] mScale = new double[3];
		public double[] mRotation = new double[3];
        private Button btnInfo;
        private ToolStripMenuItem cntxMenuSetSameCutMode;

        /// <summary>
        /// Lengths get three decimals and angles four; numbers are written with '.' and then '.' is
        /// replaced by NumberDecimalSeparator.
        /// </summary>
        private string lenFormat = "0.000";
        private string angFormat = "0.0000";
 
        private bool _isInitialized = false;
        /// <summary>
        /// Grid width at the last column adjustment; adjustColumns spreads the difference between
        /// the current width and this value over the columns.
        /// </summary>
        private int _gridWidth = 0;
        private Button btnMoveUp;
        private Button btnMoveDown;
        /// <summary>
        /// True while adjustColumns runs, so a SizeChanged raised during it does not start a nested
        /// adjustment.
        /// </summary>
        private bool _adjustIsRunning = false;
        private ToolTip toolTip1;

        private IContainer components;
        private Button buttonFileSelect;
        private Label lblProgress;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox txtOrigo;
        private TextBox txtScale;
        private TextBox txtRotation;
        private CheckBox ckObjectInfo;
        private Button btnReload;
        private TextBox txtMainGroup;
        private Label lbGroupFiller;
        private ComboBox cbxSubgroup;
        private ComboBox cbEngine;
        private CheckBox checkBoxCreateSubGroups;
        /// <summary>
        /// Static, so each new Dialog overwrites it in its constructor for all instances.
        /// </summary>
        public static string NumberDecimalSeparator = ".";

        private string engine = "Assimp";

        /// <summary>
        /// Builds the controls, keeps the controller and captures the user's decimal separator
        /// before any number is formatted.
        /// </summary>
        public Dialog(IFCController Controller)
        {
            InitializeComponent();
            _controller = Controller;

            // Reads CultureInfo's non-public static UserDefaultCulture property through
            // reflection, rather than the thread's current culture, and keeps only its number
            // decimal separator.
            Type cultureType = typeof(CultureInfo);
            PropertyInfo userDefaultCultureProperty = cultureType.GetProperty("UserDefaultCulture",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty);
            CultureInfo userCulture = userDefaultCultureProperty.GetValue(null, new object[0]) as CultureInfo;
            NumberDecimalSeparator = userCulture.NumberFormat.NumberDecimalSeparator;

            // Position and rotation stay at 0 while scale starts as 1 on every axis, so an
            // untouched transform leaves the model unchanged in size.
            mScale[0] = mScale[1] = mScale[2] = 1.0;
        }

        /// <summary>
        /// Applies translated captions through the controller and then resets the three transform
        /// boxes to their neutral values.
        /// </summary>
        private void setTexts()
		{
            this.Text = _controller.getTranslation("IFCPlugin dialog");
           
            lblGroups.Text = _controller.getTranslation("Main group");

            lbGroupFiller.Text = _controller.getTranslation("Filter sub group by");
            
            btnInfo.Text = _controller.getTranslation("Infos") + " ...";
            btnHelp.Text = _controller.getTranslation("Help") + " ...";
            btnCancel.Text = _controller.getTranslation("Cancel") + " ...";

            ckObjectInfo.Text = _controller.getTranslation("Object Info");

            //cntxtMenu (ContextMenu)
            cntxMenuCheckAll.Text = _controller.getTranslation("Check All");
            cntxMenuUnCheckAll.Text = _controller.getTranslation("Uncheck All");
            cntxMenuSetSameMaterial.Text = _controller.getTranslation("Set Same Material");
            cntxMenuSetSameCutMode.Text = _controller.getTranslation("Set Same Cut Mode");

            // Writes origin 0, scale 1 and rotation 0; e.g. with separator ',' and '.' in the
            // formatted text, the scale box becomes 1,000;1,000;1,000.
            double Ox = 0, Oy = 0, Oz = 0;
            double Rx = 0, Ry = 0, Rz = 0;
            double Sx = 1, Sy = 1, Sz = 1;

            txtOrigo.Text = string.Format("{0};{1};{2}", Ox.ToString(lenFormat), Oy.ToString(lenFormat), Oz.ToString(lenFormat)).Replace(".", NumberDecimalSeparator);
            txtScale.Text = string.Format("{0};{1};{2}", Sx.ToString(lenFormat), Sy.ToString(lenFormat), Sz.ToString(lenFormat)).Replace(".", NumberDecimalSeparator);
            txtRotation.Text = string.Format("{0};{1};{2}", Rx.ToString(angFormat), Ry.ToString(angFormat), Rz.ToString(angFormat)).Replace(".", NumberDecimalSeparator);

		}

		/// <summary>
		/// Binds the grid to _dt and swaps two generated columns for combo columns; the data tables
		/// must already have their columns, which is why Dialog_Load calls the table builders
		/// first.
		/// </summary>
		private void initDialog()
		{
			
			try
			{
				dataGridGroups.EditMode = DataGridViewEditMode.EditOnEnter;
                // Baseline for adjustColumns, taken before any resize so that later adjustments
                // only spread growth or shrinkage relative to this width.
                _gridWidth = dataGridGroups.Width;
				
                this.openFileDialog1.FileName = "*.ifc";
				this.openFileDialog1.Filter = "IFC files (*.ifc)|*.ifc|All files (*.*)|*.*";
				this.openFileDialog1.FilterIndex = 1;
				this.openFileDialog1.RestoreDirectory = true;

				// Binding generates one column per _dt column, so columns named Group and Material
				// exist and can be removed and replaced by combo columns at the same indexes 1 and
				// 2.
				this.dataGridGroups.DataSource =  _dt;
                DataGridViewComboBoxColumn cmbCol = new DataGridViewComboBoxColumn();
                cmbCol.DataSource = _groupNameDt;
                cmbCol.Name = "Group";
                cmbCol.ValueMember = "GroupNameValue";
                cmbCol.DisplayMember = "GroupNameDescr";
                // DataPropertyName ties the cell to _dt's Group value, which must match a
                // GroupNameValue in _groupNameDt; the cell then shows the matching translated
                // GroupNameDescr.
                cmbCol.DataPropertyName = "Group";
                cmbCol.HeaderText = _controller.getTranslation("Sub group");
                // Read-only with no drop-down button, so the group cell acts as a label showing
                // the translated name.
                cmbCol.ReadOnly = true;
                cmbCol.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                this.dataGridGroups.Columns.Remove("Group");
                this.dataGridGroups.Columns.Insert(1, cmbCol);

                // Material cells are editable combos whose values and texts both come from
                // _materialsDt's Material column.
                cmbCol = new DataGridViewComboBoxColumn();
                cmbCol.DataSource = _materialsDt;
                cmbCol.Name = "Material";
                cmbCol.ValueMember = "Material";
                cmbCol.DisplayMember = "Material";
                cmbCol.DataPropertyName = "Material";
                cmbCol.HeaderText = _controller.getTranslation("Material");
                this.dataGridGroups.Columns.Remove("Material");
                this.dataGridGroups.Columns.Insert(2, cmbCol);

                // Widths are set by column name after the swap, so they apply to the new combo
                // columns.
                dataGridGroups.Columns["Selected"].Width = 60;
                dataGridGroups.Columns["Group"].Width = 250;
                dataGridGroups.Columns["Material"].Width = 120;
                
                dataGridGroups.Columns["Selected"].HeaderText = _controller.getTranslation("Selected");
                
                toolTip1.SetToolTip(btnMoveUp, _controller.translations["Move row up"]);
                toolTip1.SetToolTip(btnMoveDown, _controller.translations["Move row down"]);
				
                btnInfo.BackColor = SystemColors.Control; 

				setTexts();  //locale

            }
			catch(Exception e)
			{
				// Any failure shows its message and stack trace, and the remaining steps,
				// including setTexts, are skipped.
				MessageBox.Show(e.Message+e.StackTrace );
			}
              
        }



        private void initCutModeDataTable()
        {
            _cutModeDt.Clear();
            // Create new DataColumns, set DataType, ColumnName and add to DataTable    
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.Int32");
            column.AllowDBNull = false;
            column.Caption = "CutValue";
            column.ColumnName = "CutValue";
            column.DefaultValue = 1;
            _cutModeDt.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "CutDescr";
            column.ColumnName = "CutDescr";
            column.DefaultValue = "";
            _cutModeDt.Columns.Add(column);

            DataRow myDataRow = _cutModeDt.NewRow();
            myDataRow["CutValue"] = 0;
            myDataRow["CutDescr"] = _controller.getTranslation("No Cut");
            _cutModeDt.Rows.Add(myDataRow);
            myDataRow = _cutModeDt.NewRow();

            myDataRow["CutValue"] = 1;
            myDataRow["CutDescr"] = _controller.getTranslation("Cut");
            _cutModeDt.Rows.Add(myDataRow);
            myDataRow = _cutModeDt.NewRow();

            myDataRow["CutValue"] = 2;
            myDataRow["CutDescr"] = _controller.getTranslation("Weld");
            _cutModeDt.Rows.Add(myDataRow);

            myDataRow = _cutModeDt.NewRow();
            myDataRow["CutValue"] = 0;
            myDataRow["CutDescr"] = _controller.getTranslation(""); 
            _cutModeDt.Rows.Add(myDataRow);

        }

        /// <summary>
        /// Gives the Group combo's data source its two columns; the rows come from the model's
        /// groups in LoadModelData and getModelData.
        /// </summary>
        private void initGroupNameDataTable()
        {
            _groupNameDt.Clear();
            // Create new DataColumns, set DataType, ColumnName and add to DataTable    
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "GroupNameValue";
            column.ColumnName = "GroupNameValue";
            column.DefaultValue = 1;
            _groupNameDt.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "GroupNameDescr";
            column.ColumnName = "GroupNameDescr";
            column.DefaultValue = "";
            _groupNameDt.Columns.Add(column);
        }
        
        private void initGroupTypeDataTable()
        {
            _groupTypeDt.Clear();

            // Create new DataColumns, set DataType, ColumnName and add to DataTable    
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.Int32");
            column.AllowDBNull = false;
            column.Caption = "GroupTypeValue";
            column.ColumnName = "GroupTypeValue";
            column.DefaultValue = 1;
            _groupTypeDt.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "GroupTypeDescr";
            column.ColumnName = "GroupTypeDescr";
            column.DefaultValue = "";
            _groupTypeDt.Columns.Add(column);

            DataRow myDataRow = _groupTypeDt.NewRow();
            myDataRow["GroupTypeValue"] = 0;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Other Group");
            _groupTypeDt.Rows.Add(myDataRow);
            myDataRow = _groupTypeDt.NewRow();

            myDataRow["GroupTypeValue"] = 1;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Surface");
            _groupTypeDt.Rows.Add(myDataRow);
            myDataRow = _groupTypeDt.NewRow();

            myDataRow["GroupTypeValue"] = 2;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Breakline");
            _groupTypeDt.Rows.Add(myDataRow);

            myDataRow = _groupTypeDt.NewRow();
            myDataRow["GroupTypeValue"] = 3;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Pipe Network");
            _groupTypeDt.Rows.Add(myDataRow);

            myDataRow = _groupTypeDt.NewRow();
            myDataRow["GroupTypeValue"] = 4;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Alignment");
            _groupTypeDt.Rows.Add(myDataRow);

            myDataRow = _groupTypeDt.NewRow();
            myDataRow["GroupTypeValue"] = 5;
            myDataRow["GroupTypeDescr"] = _controller.getTranslation("Corridor Surface");
            _groupTypeDt.Rows.Add(myDataRow);
        
        }




 		
        /// <summary>
        /// Gives the materials table its single column; the rows are supplied by initMaterials on
        /// each Load.
        /// </summary>
        private void initMaterialsDataTable()
        {
            // Create new DataColumns, set DataType, ColumnName and add to DataTable    
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "Material";
            column.ColumnName = "Material";
            column.DefaultValue = "";
            _materialsDt.Columns.Add(column);
        }

        /// <summary>
        /// Rebuilds the material choices: the two fixed entries first, then one row per name in the
        /// controller's materialList, duplicates included.
        /// </summary>
        private void initMaterials()
        {
            _materialsDt.Clear();

            DataRow row = _materialsDt.NewRow();
            row["Material"] = "*";
            _materialsDt.Rows.Add(row);

            row = _materialsDt.NewRow();
            row["Material"] = "<Object Color>";
            _materialsDt.Rows.Add(row);

            foreach(string m in _controller.materialList)
            {
             row = _materialsDt.NewRow();
             row["Material"] = m;
             _materialsDt.Rows.Add(row);
             
           }
        }

        /// <summary>
        /// Defines the grid's three bound columns; new rows start with Selected set to true. Clear
        /// removes rows only, so like the other table builders this runs once per instance.
        /// </summary>
        private void initDataTable()
       {
            _dt.Clear();
            // Create new DataColumns, set DataType, ColumnName and add to DataTable    
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.Boolean");
            column.AllowDBNull = false;
            column.Caption = "Selected";
            column.ColumnName = "Selected";
            column.DefaultValue = true;
 
            _dt.Columns.Add(column);

            // Create second column. 
            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;
            column.Caption = "Group";
            column.ColumnName = "Group";
            column.DefaultValue = "";
            _dt.Columns.Add(column);


            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.AllowDBNull = false;

            column.Caption = "Material";
            column.ColumnName = "Material";
            column.DefaultValue = "";
            _dt.Columns.Add(column);
        }

        /// <summary>
        /// Progress callback from the reader. Mode 1 sets a new maximum, resets the bar and shows
        /// the message; mode 2 advances by value and shows the message; mode 3 only changes the
        /// maximum; other modes just repaint.
        /// </summary>
        public void OnReaderEventMessage(int mode, int value, string message)
        {
            if (mode == 1) //setmax
            {
                progressBar1.Maximum = value;
                progressBar1.Value = 0;
                lblProgress.Text = message;
            }
            else
             if (mode == 2) //add step
            {
                progressBar1.Increment(value);
                lblProgress.Text = message;
            } else
                if (mode == 3) //set max
                {

                    progressBar1.Maximum = value;
                } //no message

            // Application.DoEvents processes queued window messages so the bar and label repaint
            // while the read keeps the UI thread busy; other queued input can also run at this
            // point.
            this.progressBar1.Invalidate();
            Application.DoEvents();
        }

        /// <summary>
        /// Reads fileName with initModel then getModel, both given oldGroups, under a wait cursor;
        /// an empty name does nothing. The getModel result is not checked here, so callers look at
        /// currentModel afterwards.
        /// </summary>
        private void readModel(string fileName)
        {
            if (fileName.Length < 1)
                return;

             Cursor currentCursor = Cursor.Current;
             Cursor.Current = Cursors.WaitCursor;
             this.progressBar1.Value = 0;
             this._controller.initModel(fileName, this.oldGroups);
             this._controller.getModel(fileName, this.oldGroups);
             
             adjustColumns();
             this.progressBar1.Value = 0;
             this.lblProgress.Text = _controller.translations["Ready"];
            Cursor.Current = currentCursor;
        }

        /// <summary>
        /// Builds the transform string from the text boxes and hands it to the controller for
        /// parsing. The string is returned through the ref parameter even when validation fails.
        /// </summary>
        private bool ValidateUIParameters(ref string transformParameters)
        {
            string scaleStr = txtScale.Text.Trim();
            if (scaleStr.Length == 0)
            {
                scaleStr = "1.000,1.000,1.000";
            }

            // e.g. with default boxes and Create sub-groups checked:
            // 0.000;0.000;0.000|1.000;1.000;1.000|0.0000;0.0000;0.0000|1|1, the fourth field
            // always being 1.
            transformParameters = this.txtOrigo.Text + "|" + scaleStr 
                + "|" + this.txtRotation.Text;
            transformParameters += "|" + 1;
            transformParameters += "|" + (this.checkBoxCreateSubGroups.Checked ? "1" : "0" );
            int returnValue = _controller.settransformParams(transformParameters);
            
            // 0 is a general parse failure, -1, -2 and -3 name origin, scale and rotation; any
            // other value counts as valid.
            switch (returnValue)
            {
                case (0):
                    MessageBox.Show(Resources.InvalidNumber);
                    return false;

                case (-1):
                    MessageBox.Show(Resources.InvalidNumber + ": " + _controller.getTranslation("Origo"));
                    return false;

                case (-2):
                    MessageBox.Show(Resources.InvalidNumber + ": " + _controller.getTranslation("Scale")); 
                    return false;

                case (-3):
                    MessageBox.Show(Resources.InvalidNumber + ": " + _controller.getTranslation("Rotation")); 
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Lets the user pick a file, stores it in the text box as a path relative to the
        /// controller's working path where possible, reads it with the hidden engine combo's choice
        /// and refills the sub-group list and grid.
        /// </summary>
        private void btnSelectFile_Click(object sender, System.EventArgs e)
        {
            // Resets the Info button colour, which turns gray or red below after a failed read or
            // logged errors.
            this.btnInfo.BackColor = Color.FromArgb(240, 240, 240);
            
            if (DialogResult.OK == this.openFileDialog1.ShowDialog())
            {
                string workingpath = string.Empty;
                if (_controller != null)
                {
                    workingpath = _controller.workingpath;
                }

                //convert to relative path
                String fileName = this.openFileDialog1.FileName;
                String basePath = workingpath;
                basePath = basePath.Replace("/", "\\");
                // Slashes in the working path are turned into backslashes only for this prefix
                // test against the file dialog's backslash path.
                if (fileName.StartsWith(basePath))
                {
                    // Only drive-rooted or UNC working paths go through Uri; any other working
                    // path leaves the full file name in the box.
                    if (workingpath.Contains(@":\")
                        || workingpath.Contains(@"\\"))  //remote path
                    {
                        // MakeRelativeUri treats a last segment without a trailing separator as a
                        // file name, so C:\proj would be resolved against C:\; appending '/' keeps
                        // proj as the base folder.
                        if (!workingpath.EndsWith("/") && !workingpath.EndsWith("\\"))
                            workingpath += "/";

                        //attempt to fix failure in URI parsing due to '+' ---> 
                        String realFileName = fileName;
                        String realBasePath = workingpath;
                        // '+' is swapped for this marker before building the URIs and swapped back
                        // after decoding, because UrlDecode turns '+' into a space; e.g.
                        // C:\proj\models\a+b.ifc under C:\proj/ ends as models/a+b.ifc, not
                        // models/a b.ifc.
                        String plusMarker = "Acb2Zxy01Km"; //unlikely character sequence in filename
                          realFileName = realFileName.Replace("+", plusMarker);   //            
                         realBasePath = realBasePath.Replace("+", plusMarker);

                        Uri fileUri = new Uri(realFileName);
                        Uri baseUri = new Uri(realBasePath);
                        
                        // The relative URI escapes characters such as spaces as %20; UrlDecode
                        // restores them.
                        string relPath = baseUri.MakeRelativeUri(fileUri).ToString();


                        relPath = HttpUtility.UrlDecode(relPath);
                        
                         relPath = relPath.Replace(plusMarker, "+");

                        // If no relative form exists MakeRelativeUri returns the absolute file
                        // URI; its 'file:' scheme is dropped and slashes are turned into
                        // backslashes.
                        if(relPath.StartsWith("file:")) {
                            relPath = relPath.Substring(5);
                            relPath = relPath.Replace("/",@"\");
                        }
                        this.txtFile.Text = relPath;
                        
                    }
                    else
                    {
                        this.txtFile.Text = fileName;
                    }
                }
                else
                {
                    this.txtFile.Text = fileName;
                }


                Cursor.Current = Cursors.WaitCursor;

                // The engine comes from the hidden combo, which Dialog_Load sets to index 1, its
                // second item.
                string fileEngine = cbEngine.Items[cbEngine.SelectedIndex].ToString();




                string  transformParameters = string.Empty;
                // The transform text must parse before anything is read; on failure a message was
                // already shown and the dialog stays as it is.
                if (!ValidateUIParameters(ref transformParameters))
                    return;

                _controller.mAutoScale = true;
    
                // A current model read with a different engine is removed from the controller's
                // list and cleared before the new engine is set.
                if(_controller.currentModel != null)
                {
                    if (_controller.currentModel.enginName != fileEngine)
                    {
                        _controller._models.Remove(_controller.currentModel);
                        _controller.currentModel = null;
                    }
                }
                

                // The engine is set first, then initModel and getModel run, matching the order
                // used by Reload and ReadModel.
                _controller.setReaderEngine(fileEngine);
                _controller.initModel(txtFile.Text, oldGroups);

                bool ok = false;
                string fileNameStr = this.txtFile.Text;
                // A path containing ':\' is treated as absolute; anything else is taken as
                // relative to the working path.
                if ( txtFile.Text.Contains(@":\"))
                    ok = _controller.getModel(txtFile.Text, oldGroups);
                else
                {  //convert from relative to absolute

                    // The relative text is resolved against the working path with the same
                    // trailing-separator and '+' marker handling as above.
                    string absBasePath = workingpath;
                    if (!workingpath.EndsWith("/") && !workingpath.EndsWith("\\"))
                        absBasePath += "/";
                    String plusMarker = "Acb2Zxy01Km";
                    Uri baseUri = new Uri(absBasePath.Replace("+", plusMarker));
                    // Make a proper relative path into an absolute path
                    Uri contentFileUri = new Uri(baseUri, txtFile.Text.Replace("+", plusMarker));
                    // LocalPath gives a Windows path; e.g. base C:\proj/ and models/a.ifc give
                    // C:\proj\models\a.ifc.
                    String contentFilePath = contentFileUri.LocalPath;

                    contentFilePath = HttpUtility.UrlDecode(contentFilePath);
                    contentFilePath = contentFilePath.Replace(plusMarker, "+");
                    fileNameStr = contentFilePath;
                    ok = _controller.getModel(contentFilePath, oldGroups);
                }


                
                // A failed read is recorded only in errorLog, which the Info form shows, and the
                // Info button turns gray; the grid keeps its previous rows.
                if (!ok)
                {
                    errorLog = "Can not read file: " + fileNameStr;
                    btnInfo.BackColor = Color.Gray;
                }
                else
                {
                    Cursor.Current = Cursors.Default;
                    if (_controller.currentModel == null)
                        return;

                    // The main group name defaults to the file name part of the text box, e.g.
                    // models\a.ifc gives a.ifc.
                    txtMainGroup.Text = System.IO.Path.GetFileName(txtFile.Text);
                    
                    
                    List<string> properties = _controller.currentModel.reader.ListProperties();

                    cbxSubgroup.Items.Clear();
                    // The combo is Sorted, so the object-type entry may sit anywhere among the
                    // property names and is found by exact text. Selecting it raises
                    // SelectedIndexChanged, which sets GroupBy, sorts the groups and calls
                    // LoadModelData, but only if the index actually changes.
                    cbxSubgroup.Items.Add(Model.GroupByObjType);
                    for (int i = 0; i < properties.Count; ++i)
                    {
                        cbxSubgroup.Items.Add(properties[i]);
                    }
                    cbxSubgroup.SelectedIndex = cbxSubgroup.FindStringExact(Model.GroupByObjType);

                    // Runs in every case, so the grid is refreshed even when selecting the entry
                    // raised no event.
                    LoadModelData();
                }

            }
        }


        /// <summary>
        /// Refills the Group choices and the grid rows from the controller's current model without
        /// reading the file again, then sets the Info button colour and column widths.
        /// </summary>
        private void LoadModelData()
        {
            // The rows are cleared before the null checks, so the grid ends up empty when there is
            // no controller or model.
            this._dt.Rows.Clear();


            if (_controller == null)
                return;

            // Shares the dialog's position, scale and rotation arrays with the controller before
            // the rows are built.
            _controller.mPosition = this.mPosition;
            _controller.mScale = this.mScale;
            _controller.mRotation = this.mRotation;

            DataRow myDataRow;

            //create subgroup list

            _groupNameDt.Clear();

            if (_controller.currentModel == null)
                return;

            // The Group combo's choices must be complete before any _dt row refers to a group
            // name, or the cell would have no matching item.
            for (int i = 0; i < _controller.currentModel.groups.Count; ++i)
            {
                string val = _controller.currentModel.groups[i].name;
                string name = translateGroupName(val);

                myDataRow = _groupNameDt.NewRow();
                myDataRow["GroupNameValue"] = val;
                myDataRow["GroupNameDescr"] = name;
                this._groupNameDt.Rows.Add(myDataRow);
            }

            // Second pass turns each group into a grid row, fixing the group's material first so
            // the Material combo can show it.
            for (int i = 0; i < _controller.currentModel.groups.Count; ++i)
            {
                MgdPluginGroup group = _controller.currentModel.groups[i];

                // An empty material becomes row 1 of _materialsDt, which initMaterials fills with
                // '<Object Color>'; '*' is used only if that row does not exist. The value is
                // written back into the model's group.
                if (group.materialName.Length == 0)
                {
                    if (this._materialsDt.Rows.Count > 1)
                        group.materialName = this._materialsDt.Rows[1]["Material"].ToString();
                    else
                        group.materialName = "*";
                }


                // Single quotes are doubled for the filter expression, e.g. Steel'X becomes
                // 'Steel''X'; a material not in the list is replaced by '*'.
                DataRow[] rows = this._materialsDt.Select("material = '" + group.materialName.Replace("'", "''") + "'");
                if (rows.Length == 0)
                    group.materialName = "*";


                myDataRow = this._dt.NewRow();
                myDataRow["Selected"] = group.selected;
                myDataRow["Group"] = group.name;
                myDataRow["Material"] = group.materialName;
                 
                this._dt.Rows.Add(myDataRow);
            }
           

            // A red Info button signals that the model's reader logged errors.
            if (_controller.currentModel.reader.errorLog.Length > 0)
                btnInfo.BackColor = Color.Red;
            else
                btnInfo.BackColor = SystemColors.Control; 

            adjustColumns();
        }

        /// <summary>
        /// Used by Dialog_Load: re-reads fileName through readModel and then builds the Group
        /// choices and grid rows as LoadModelData does. It lists the sub-group properties but
        /// selects none. With an empty name nothing is read and the tables come from whatever model
        /// is current.
        /// </summary>
        private void getModelData(string fileName)
        {
          _dt.Rows.Clear();


		  if(_controller == null)
				return;

          _controller.mPosition = this.mPosition;
          _controller.mScale = this.mScale;

          _controller.mRotation = this.mRotation;

            readModel(fileName);

            DataRow myDataRow;

            _groupNameDt.Clear();
          

            if ( _controller.currentModel == null)
                return;
            


            for (int i = 0; i < _controller.currentModel.groups.Count; ++i)
            {
                string val = _controller.currentModel.groups[i].name;
                string name = translateGroupName(val);

                myDataRow = _groupNameDt.NewRow();
                myDataRow["GroupNameValue"] = val;
                myDataRow["GroupNameDescr"] = name;
                _groupNameDt.Rows.Add(myDataRow);
            }

            for (int i = 0; i < _controller.currentModel.groups.Count; ++i)
            {
                MgdPluginGroup group = _controller.currentModel.groups[i];

                if (group.materialName.Length == 0)
                {
                    if (_materialsDt.Rows.Count > 1)
                        group.materialName = _materialsDt.Rows[1]["Material"].ToString();
                    else
                        group.materialName = "*";
                }

          
                DataRow[] rows = this._materialsDt.Select("material = '" + group.materialName.Replace("'", "''") + "'");
                if (rows.Length == 0)
                    group.materialName = "*";

                
                myDataRow = this._dt.NewRow();
                myDataRow["Selected"] = group.selected;
                myDataRow["Group"] = group.name;
                myDataRow["Material"] = group.materialName;

                _dt.Rows.Add(myDataRow);
            }
           

			if(_controller.currentModel.reader.errorLog.Length > 0)
				btnInfo.BackColor = Color.Red;
			else
				btnInfo.BackColor = SystemColors.Control; 

            List<string> properties = _controller.currentModel.reader.ListProperties();
            cbxSubgroup.Items.Clear();
            cbxSubgroup.Items.Add(Model.GroupByObjType);
            for (int i = 0; i < properties.Count; ++i)
            { 
                cbxSubgroup.Items.Add(properties[i]);
            }
        }

        /// <summary>
        /// Replaces the _Breakline suffix with its translation for display only; e.g.
        /// Road_Breakline becomes Road_ plus translations["Breakline"]. The raw name stays the
        /// stored value.
        /// </summary>
        private string translateGroupName(string name)
        {
            string result = name;
            if (name.EndsWith("_Breakline"))
              result = name.Replace("_Breakline", "_" + _controller.translations["Breakline"]);
            return result;
        }

		/// <summary>
		/// Sets up the tables once, restores transform text from translationParams or the current
		/// model, derives the file box text and re-reads the file. The grouping is then
		/// synchronised with the sub-group combo.
		/// </summary>
		private void Dialog_Load(object sender, System.EventArgs e)
		{
			if(!isInitialized)
			{
				
				// The tables must have their columns before initDialog binds the grid and swaps
				// columns by name.
				initDataTable();

                initCutModeDataTable();
                
                initGroupTypeDataTable();
                initMaterialsDataTable();
                initGroupNameDataTable();
               
                
                
                initDialog();
 
				isInitialized = true;
			}


            cbEngine.SelectedIndex = 1;
            // Runs on every Load, so the material list follows the controller's current
            // materialList.
            initMaterials();

			// e.g. 0;0;0|1;1;1|0;0;0|1|0 has five parts: the first three fill the boxes, the
			// fourth is skipped and '0' in the fifth unchecks Create sub-groups; with fewer than
			// five parts the box is checked.
			string[] translationParameters = translationParams.Split(new char[]{'|'});
            if (translationParameters.Length < 3)
            {
                
            }
            else
            {
                txtOrigo.Text = translationParameters[0];
                txtScale.Text = translationParameters[1];
                txtRotation.Text = translationParameters[2];
            }

            if (translationParameters.Length > 4)
                checkBoxCreateSubGroups.Checked = translationParameters[4] == "1";
            else
                checkBoxCreateSubGroups.Checked = true;

			string fileName = string.Empty;

            // A current model overrides translationParams with its stored position, scale and
            // rotation.
            if (_controller != null && _controller.currentModel != null)
            {
                txtOrigo.Text = string.Format("{0};{1};{2}", _controller.currentModel.mPosition[0].ToString(lenFormat),
                    _controller.currentModel.mPosition[1].ToString(lenFormat),
                    _controller.currentModel.mPosition[2].ToString(lenFormat)).
                    Replace(".", NumberDecimalSeparator);

                txtScale.Text = string.Format("{0};{1};{2}", _controller.currentModel.mScale[0].ToString(lenFormat),
                    _controller.currentModel.mScale[1].ToString(lenFormat),
                    _controller.currentModel.mScale[2].ToString(lenFormat)).Replace(".", NumberDecimalSeparator);

                // Rotation is stored in radians and shown in degrees; e.g. Math.PI / 2 is shown as
                // 90.0000 before the separator replacement.
                txtRotation.Text = string.Format("{0};{1};{2}", (_controller.currentModel.mRotation[0] * 180.0 / Math.PI).ToString(angFormat),
                    (_controller.currentModel.mRotation[1] * 180.0 / Math.PI).ToString(angFormat),
                    (_controller.currentModel.mRotation[2] * 180.0 / Math.PI).ToString(angFormat)).Replace(".", NumberDecimalSeparator);

                // The working path is given a trailing separator and backslashes so that it can be
                // found inside the model's file path.
                string workingpath = _controller.workingpath;
                if (!workingpath.EndsWith("/") && !workingpath.EndsWith("\\"))
                                workingpath += "/";
                workingpath = workingpath.Replace("/", @"\");

                // Unlike the browse handler this checks Contains rather than StartsWith, and no
                // 'file:' prefix is stripped from the result.
                if (_controller.currentModel.filePath.Contains(workingpath))
                {
                    String basePath = workingpath;
                    if (basePath.Contains(@":\")
                        || basePath.Contains(@"\\"))  //remote path
                    {
                        String plusMarker = "Acb2Zxy01Km"; //unlikely character sequence in filename
                        String realFileName = _controller.currentModel.filePath.Replace("+", plusMarker);
                        String realBasePath = basePath.Replace("+", plusMarker);

                        Uri fileUri = new Uri(realFileName);
                        Uri baseUri = new Uri(realBasePath);
                       
                        string relPath = baseUri.MakeRelativeUri(fileUri).ToString();
                        
                        relPath = HttpUtility.UrlDecode(relPath);
                        relPath = relPath.Replace(plusMarker, "+");
                        this.txtFile.Text = relPath;
                        
                        
                    }
                    else
                    {
                        this.txtFile.Text = _controller.currentModel.filePath;
                    }
                }
                else
                {
                    this.txtFile.Text = _controller.currentModel.filePath;
                }

                // An empty stored main group falls back to the file name part of the text box.
                txtMainGroup.Text = _controller.currentModel.MainGroup;
                if (txtMainGroup.Text.Length < 1)
                    txtMainGroup.Text = Path.GetFileName(txtFile.Text);

            }
            else
            {
                // Without a model the file and main group boxes are cleared. The transform boxes
                // are reset only if translationParams did not already fill them.
                txtFile.Text = string.Empty;
                txtMainGroup.Text = string.Empty;
                cbxSubgroup.Items.Clear();

                double Ox = 0, Oy = 0, Oz = 0;
                double Rx = 0, Ry = 0, Rz = 0;
                double Sx = 1, Sy = 1, Sz = 1;
                if (translationParameters.Length < 3)
                {
                    txtOrigo.Text = string.Format("{0};{1};{2}", Ox.ToString(lenFormat),
                        Oy.ToString(lenFormat),
                        Oz.ToString(lenFormat)).
                        Replace(".", NumberDecimalSeparator);

                    txtScale.Text = string.Format("{0};{1};{2}", Sx.ToString(lenFormat),
                        Sy.ToString(lenFormat),
                        Sz.ToString(lenFormat)).Replace(".", NumberDecimalSeparator);

                    txtRotation.Text = string.Format("{0};{1};{2}", Rx.ToString(angFormat),
                        Ry.ToString(angFormat),
                        Rz.ToString(angFormat)).Replace(".", NumberDecimalSeparator);

                }
            }


            // This branch reads currentModel.filePath, so a caller that clears CanChangeFilename
            // must have a current model.
            if (!CanChangeFilename)
            {
                txtFile.ReadOnly = true;
                buttonFileSelect.Visible = false;
                fileName = _controller.currentModel.filePath;
            }
            else
              if (_controller.currentModel != null)
                  fileName = _controller.currentModel.filePath;

         
            // The file is read again here, even when the model is already loaded.
            getModelData(fileName);

            if (_controller.currentModel != null)
            {
                // A model without a grouping takes the combo's text; otherwise the combo is set to
                // the model's grouping, or to no selection when the combo has no such item.
                if (_controller.currentModel.GroupBy.Length == 0 && cbxSubgroup.Text.Length > 0)
                    _controller.currentModel.GroupBy = cbxSubgroup.Text;
                else
                {
                    if (cbxSubgroup.Items.Contains(_controller.currentModel.GroupBy))
                    {
                        int findByProperty = cbxSubgroup.Items.IndexOf(_controller.currentModel.GroupBy);
                        cbxSubgroup.SelectedIndex = findByProperty;
                    }
                    else
                    {
                        cbxSubgroup.SelectedIndex = -1;
                    }

                }
                
            }

            lblProgress.Text = _controller.translations["Ready"];
            progressBar1.Value = 0;

            adjustColumns();
		}

        private void cntxtMenuItemsetMaterial_Click(object sender, System.EventArgs e)
        {
            for (int i = 0; i < dataGridGroups.SelectedRows.Count; i++)
            {
                DataGridViewRow row = this.dataGridGroups.SelectedRows[i];
                row.Cells["Material"].Value = "B_Col_DBlue";

            }

        }

        /// <summary>
        /// Validates the transform, stores main group and object-info choices in the controller and
        /// applies the transform to the current model. It then rebuilds the model's groups from the
        /// grid and closes with OK.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // Verify the UI parameters
            string transformParameters = string.Empty;
            if (!ValidateUIParameters(ref transformParameters))
                return;


            _controller.MainGroup = this.txtMainGroup.Text;
            _controller.ShowObjectInfo = this.ckObjectInfo.Checked;



            if (_controller.currentModel != null)
            {
                // The model's own parser must return exactly 1; any other value shows the
                // invalid-number message and keeps the dialog open.
                int retVal = _controller.currentModel.SetTransform(transformParameters);
                if (retVal != 1)
                {
                    MessageBox.Show(Resources.InvalidNumber);
                    return;
                }

                _controller.currentModel.MainGroup = txtMainGroup.Text;
                _controller.currentModel.mAutoScale = true;
                // Stored so the next Load of this dialog restores the same transform text.
                translationParams = transformParameters;
              
            }
                
            try
            {
                // The model's groups are rebuilt from the grid rows, so any reordering done with
                // the move buttons becomes the order of the groups. Each keeps the type it had.
                List<MgdPluginGroup> previous = new List<MgdPluginGroup>(_controller.currentModel.groups);
                _controller.currentModel.groups.Clear();
                
            
                // Only checked rows advance the counter, so each row gets the number the next
                // checked row would get; e.g. checked, unchecked, checked gives 1, 2, 2.
                int selNum = 1; 
                for (int i = 0; i < _dt.Rows.Count; ++i)
                {
                   DataRow dsRow =_dt.Rows[i];
                    // Every rebuilt group gets NO_CUT; its type is taken from the first previous
                    // group with the same name, otherwise SURFACE.
                    CUT_MODE cm = CUT_MODE.NO_CUT;
                    MgdPluginGroup old = previous.Find(g => g.name == dsRow["Group"].ToString());
                    GROUP_TYPE gt = old != null ? old.type : GROUP_TYPE.SURFACE;

                    MgdPluginGroup groupNew = new
                        MgdPluginGroup(
                        dsRow["Group"].ToString(),
                        dsRow["material"].ToString(),
                        cm,
                        gt,   
                        (bool)dsRow["Selected"],
                        false,
                        selNum
                        );

                    _controller.currentModel.groups.Add(groupNew);
                    if ((bool)dsRow["Selected"])
                        selNum++;
                }
            }
            catch (Exception)
            { }
			// The dialog closes with OK even if rebuilding threw; without a current model the
			// access throws inside the try and no groups are rebuilt.
			this.DialogResult = DialogResult.OK;

			this.Close();
           
        }

        #region gridView0
     

        /// <summary>
        /// Copies the row, inserts the copy above and removes the original, now one further down;
        /// e.g. [A,B,C] with index 1 gives [B,A,B,C] and then [B,A,C]. Index 0 has no row above,
        /// and the move-up button is disabled there.
        /// </summary>
        private void moveRowUp(int rowIndex)
        {
            DataRow tmpRow = _dt.NewRow();
            tmpRow.ItemArray = _dt.Rows[rowIndex].ItemArray;

            // Insert the new row 
            _dt.Rows.InsertAt(tmpRow, rowIndex - 1);

            // Delete the original row 
            _dt.Rows.RemoveAt(rowIndex + 1);
        }

        /// <summary>
        /// Inserts the copy two places down and removes the original; e.g. [A,B,C] with index 1
        /// gives [A,B,C,B] and then [A,C,B].
        /// </summary>
        private void moveRowDown(int rowIndex)
        {
            DataRow tmpRow = _dt.NewRow();
            tmpRow.ItemArray = _dt.Rows[rowIndex].ItemArray;

            // Insert the new row 
            _dt.Rows.InsertAt(tmpRow, rowIndex + 2);

            // Delete the original row 
            _dt.Rows.RemoveAt(rowIndex);
            

        }

        /// <summary>
        /// Width changes made by adjustColumns itself are ignored through the flag.
        /// </summary>
        private void dataGridGroups_SizeChanged(object sender, EventArgs e)
        {
            if (!_adjustIsRunning)
                adjustColumns();
        }

        /// <summary>
        /// Spreads the change in grid width over the columns and sizes the last column to fill what
        /// remains. Example: grid 647 grows to 747, changeX 100 and three columns give 33 each, so
        /// Selected 60→93 and Group 250→283. Row headers 30 plus a scroll bar width of 17 makes
        /// totalWidth 423, and Material becomes 747-423-20 = 304.
        /// </summary>
        private void adjustColumns()
        {
              
            int changeX = dataGridGroups.Width - _gridWidth;
           
            int columnCount = dataGridGroups.Columns.Count;
            
            if (columnCount == 0)
                return;

            _adjustIsRunning = true;

            ScrollBars scrollBars = this.dataGridGroups.ScrollBars;

            int totalWidth = dataGridGroups.RowHeadersWidth;

            // This tests the ScrollBars setting, not whether a vertical bar is showing, so with
            // Both the bar width is always subtracted.
            bool bVerticalBarVisible = scrollBars == ScrollBars.Both || scrollBars == ScrollBars.Vertical;
            if (bVerticalBarVisible)
                totalWidth += SystemInformation.VerticalScrollBarWidth;

            for (int ix = 0; ix < dataGridGroups.Columns.Count-1; ix++)
            {
                DataGridViewColumn col = dataGridGroups.Columns[ix];
                col.Width += changeX / columnCount;
                totalWidth += col.Width;
            }
            // The last column takes whatever width is left after the others, the row headers, the
            // possible scroll bar and a 20-pixel margin.
            dataGridGroups.Columns[columnCount-1].Width = dataGridGroups.Width - totalWidth - 20;

            _gridWidth = dataGridGroups.Width;

            _adjustIsRunning = false;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            _controller.showHelp();

        }

        /// <summary>
        /// Enables items by the column under the pointer: columns 0 and 1, Selected and Group,
        /// allow check and uncheck, and column 2, Material, allows copying the material. For any
        /// other column the items keep their earlier enabled state.
        /// </summary>
        private void cntxtMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mouseLocation == null)
                return;

           
                switch (mouseLocation.ColumnIndex)
                {
                    case 0:
                    case 1:
                        cntxMenuCheckAll.Enabled = true;
                        cntxMenuUnCheckAll.Enabled = true;
                        cntxMenuSetSameMaterial.Enabled = false;
                        cntxMenuSetSameCutMode.Enabled = false; 
                        break;
                    case 2:
                        cntxMenuCheckAll.Enabled = false;
                        cntxMenuUnCheckAll.Enabled = false;
                        cntxMenuSetSameMaterial.Enabled = true;
                        cntxMenuSetSameCutMode.Enabled = false;
                        break;
                    case 4: 
                        cntxMenuCheckAll.Enabled = false;
                        cntxMenuUnCheckAll.Enabled = false;
                        cntxMenuSetSameMaterial.Enabled = false;
                        cntxMenuSetSameCutMode.Enabled = true;
                        break;	
                }
            
        }

        /// <summary>
        /// Checking happens only when the pointer is over column 0 or 1; other columns do nothing.
        /// </summary>
        private void cntMenuCheckAll_Click(object sender, EventArgs e)
        {
            if (mouseLocation == null)
                return;
            
            int cellIx = mouseLocation.ColumnIndex;
            if (cellIx == 0)
                checkAllSelected(true);
            else
                if (cellIx == 1)
                    checkAllSelected(true);
        }

        /// <summary>
        /// With fewer than two grid rows selected, every row in _dt is set; otherwise only the
        /// selected rows are. With full-row selection a single selected row therefore affects the
        /// whole table.
        /// </summary>
        private void checkAllSelected(bool check)
        {
            if (dataGridGroups.SelectedRows.Count < 2)
            {
                for (int i = 0; i < _dt.Rows.Count; ++i)
                {
                    DataRow row = _dt.Rows[i];
                    row["Selected"] = check;
                }
                return;
            }
            for (int i = 0; i < dataGridGroups.SelectedRows.Count; ++i)
            {
                DataGridViewRow gridRow = dataGridGroups.SelectedRows[i];
                // The grid row index is used directly as the _dt row index.
                DataRow row = _dt.Rows[gridRow.Index];
                row["Selected"] = check;
            }  

        }

        private void checkAllModify(bool check)
        {
            if (dataGridGroups.SelectedRows.Count < 2)
            {
                for (int i = 0; i < _dt.Rows.Count; ++i)
                {
                    DataRow row = _dt.Rows[i];
                    row["AllowModify"] = check;
                }
                return;
            }
            for (int i = 0; i < dataGridGroups.SelectedRows.Count; ++i)
            {
                DataGridViewRow gridRow = dataGridGroups.SelectedRows[i];
                DataRow row = _dt.Rows[gridRow.Index];
                row["AllowModify"] = check;
            }  

        }

        private void cntMenuUnCheckAll_Click(object sender, EventArgs e)
        {
            if (mouseLocation == null)
                return;

            int cellIx = mouseLocation.ColumnIndex;
            if (cellIx == 0)
                checkAllSelected(false);
            else
                if (cellIx == 1)
                    checkAllSelected(false);
        }

        /// <summary>
        /// Copies the material of the row under the pointer into all selected rows; header cells
        /// with row index -1 are ignored.
        /// </summary>
        private void cntMenuSetSameMaterial_Click(object sender, EventArgs e)
        {
            if (mouseLocation == null)
                return;

            int rowIx = mouseLocation.RowIndex;
            if (rowIx < 0)
                return;

            setSameMaterial(rowIx);
        }

        /// <summary>
        /// e.g. pointer on row 2 with material M and rows 0 and 4 selected: rows 0 and 4 get M.
        /// </summary>
        private void setSameMaterial(int rowIndex)
        {
            int count = dataGridGroups.SelectedRows.Count;
            string material = _dt.Rows[rowIndex]["Material"] as string;

            for (int i = 0; i < count; ++i)
            {
                int r = dataGridGroups.SelectedRows[i].Index;
                _dt.Rows[r]["Material"] = material;
            }
        }


        /// <summary>
        /// Records the cell on each pointer entry, including header cells whose row or column index
        /// is -1.
        /// </summary>
        private void dataGridGroups_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
		  
        {
            mouseLocation = e;

		}

    #endregion
      
         
       

        
        /// <summary>
        /// Opens the info form just above the Info button, showing the reader's error log when a
        /// model with a reader exists, else the dialog's own errorLog.
        /// </summary>
        private void btnErrors_Click(object sender, EventArgs e)
        {
            FrmInfor frm = new FrmInfor(_controller);
            
            // PointToScreen turns the button's client position into screen coordinates; the form
            // is placed its height plus 10 pixels above that point.
            Point p = this.PointToScreen(btnInfo.Location);
            frm.Location = new Point(p.X, p.Y - frm.Height - 10 );
            if (_controller.currentModel != null && _controller.currentModel.reader != null)
                frm.txtErrors.Text = _controller.currentModel.reader.errorLog.ToString();
			else
				if(errorLog != null)
				{
					frm.txtErrors.Text = errorLog;
				}
            frm.Show();
        }

        private void cntxMenuSetSameCutMode_Click(object sender, EventArgs e)
        {
            if (mouseLocation == null)
                return;

            int rowIx = mouseLocation.RowIndex;
            if (rowIx < 0)
                return;

            setSameCutMode(rowIx);
        }

        private void setSameCutMode(int rowIndex)
        {
            int count = dataGridGroups.SelectedRows.Count;

            int CutMode = (int) (_dt.Rows[rowIndex]["CutMode"]);
            for (int i = 0; i < count; ++i)
            {
                int r = dataGridGroups.SelectedRows[i].Index;
                _dt.Rows[r]["CutMode"] = CutMode;
            }
        }

		private void dataGridGroups_DragOver(object sender, DragEventArgs e)
		{
          System.Diagnostics.Debug.Print(Environment.NewLine + "DragOver=" + mouseLocation.RowIndex.ToString() + mouseLocation.ColumnIndex.ToString());

		}

		private void dataGridGroups_DragDrop(object sender, DragEventArgs e)
		{
            System.Diagnostics.Debug.Print(Environment.NewLine + "DragDrop=" + mouseLocation.RowIndex.ToString() + mouseLocation.ColumnIndex.ToString());
		}
 
		private void dataGridGroups_DragEnter(object sender, DragEventArgs e)
		{
			System.Diagnostics.Debug.Print(Environment.NewLine + "Enter=" + mouseLocation.RowIndex.ToString() + mouseLocation.ColumnIndex.ToString());
		}

		private void dataGridGroups_DragLeave(object sender, EventArgs e)
		{
			System.Diagnostics.Debug.Print(Environment.NewLine + "Leave=" + mouseLocation.RowIndex.ToString() + mouseLocation.ColumnIndex.ToString());
		}

        /// <summary>
        /// Moves the current row up one place and moves the selection and current cell with it; any
        /// failure, such as moving the first row, is swallowed.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            try
            {
           
            DataGridViewRow currentRow = this.dataGridGroups.CurrentRow;
                if (currentRow != null)
                {
                    int currentRowIndex = currentRow.Index;
                    moveRowUp(currentRowIndex);
                    dataGridGroups.ClearSelection();
                    dataGridGroups.Rows[currentRowIndex - 1].Selected = true;
                    dataGridGroups.CurrentCell = dataGridGroups.Rows[currentRowIndex - 1].Cells[0];
                   
                }
            }
            catch
            { } 
        }

        /// <summary>
        /// Moves the current row down one place and follows it with the selection; failures are
        /// swallowed.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            try
            {

                DataGridViewRow currentRow = this.dataGridGroups.CurrentRow;
                if (currentRow != null)
                {
                    int currentRowIndex = currentRow.Index;
                    moveRowDown(currentRowIndex);
                    dataGridGroups.ClearSelection();
                    dataGridGroups.Rows[currentRowIndex + 1].Selected = true;
                    dataGridGroups.CurrentCell = dataGridGroups.Rows[currentRowIndex + 1].Cells[0];
                               
                }
            }
            catch
            { } 

        }

        /// <summary>
        /// Disables both move buttons for a multi-row selection, move up when the first row is
        /// selected and move down when the last is. The first-row test wins when there is a single
        /// row.
        /// </summary>
        private void dataGridGroups_SelectionChanged(object sender, EventArgs e)
        {

            if (dataGridGroups.Rows.Count == 0)
                return;

            if (dataGridGroups.SelectedRows.Count > 1)
            {
                btnMoveDown.Enabled = false;
                btnMoveUp.Enabled = false;
            }
            else
            {
                if (this.dataGridGroups.Rows[0].Selected)
                {
                    btnMoveUp.Enabled = false;
                    btnMoveDown.Enabled = true;
                }
                else if (this.dataGridGroups.Rows[this.dataGridGroups.Rows.Count - 1].Selected)
                {
                    btnMoveUp.Enabled = true;
                    btnMoveDown.Enabled = false;
                }
                else
                {
                    btnMoveUp.Enabled = true;
                    btnMoveDown.Enabled = true;
                }
            }
       }

        /// <summary>
        /// F1 on the form opens the same help as the Help button.
        /// </summary>
        private void Dialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            _controller.showHelp();
        }

        private void checkBoxCurrentDWG_CheckedChanged(object sender, EventArgs e)
        {
        }

    private string GetDblStr(double d, int prec)
    {
        switch (prec)
        {
            case (1):
                break;
            case (2):
                break;
            case (3):
                break;
            case (4):
                break;
        }
        return "";
    }

        /// <summary>
        /// With a current model, refills the transform boxes and file box from the model and reads
        /// its file again, restoring grouping and engine choices. Without a model it falls back to
        /// ReadModel with the text box contents.
        /// </summary>
        private void btnReload_Click(object sender, EventArgs e)
        {
            if (_controller.currentModel != null)
            {
                txtOrigo.Text = string.Format("{0};{1};{2}", _controller.currentModel.mPosition[0].ToString(lenFormat),
                    _controller.currentModel.mPosition[1].ToString(lenFormat),
                    _controller.currentModel.mPosition[2].ToString(lenFormat)).
                    Replace(".", NumberDecimalSeparator);

                txtScale.Text = string.Format("{0};{1};{2}", _controller.currentModel.mScale[0].ToString(lenFormat),
                    _controller.currentModel.mScale[1].ToString(lenFormat),
                    _controller.currentModel.mScale[2].ToString(lenFormat)).
                    Replace(".", NumberDecimalSeparator);
 
      
                txtRotation.Text = string.Format("{0};{1};{2}", (_controller.currentModel.mRotation[0] * 180.0 / Math.PI).ToString(angFormat),
                    (_controller.currentModel.mRotation[1] * 180.0 / Math.PI).ToString(angFormat),
                    (_controller.currentModel.mRotation[2] * 180.0 / Math.PI).ToString(angFormat)). 
                    Replace(".", NumberDecimalSeparator);

                txtFile.Text = _controller.currentModel.filePath;

                // The reader is marked as not read before initModel and getModel run again.
                _controller.currentModel.reader.isRead = false;

                _controller.setReaderEngine(cbEngine.Items[cbEngine.SelectedIndex].ToString());

                // The button stays disabled after a failed read; only a successful read turns it
                // back on.
                btnReload.Enabled = false;

                Cursor.Current = Cursors.WaitCursor;


              
                _controller.initModel(_controller.currentModel.filePath, oldGroups);
                bool ok = _controller.getModel(_controller.currentModel.filePath, oldGroups);

                // A failed re-read is logged in the model's reader, where the Info form shows it.
                if (!ok)
                {
                    _controller.currentModel.reader.LogError("Can not read " +_controller.currentModel.filePath);
                }
                else
                {
                    btnReload.Enabled = true;

                    Cursor.Current = Cursors.Default;

                    txtMainGroup.Text = _controller.currentModel.MainGroup;
                    if (txtMainGroup.Text.Length < 1)
                    {
                        txtMainGroup.Text = Path.GetFileName(_controller.currentModel.filePath);
                    }



                    List<string> properties = _controller.currentModel.reader.ListProperties();

                    cbxSubgroup.Items.Clear();
                    cbxSubgroup.Items.Add(Model.GroupByObjType);
                    for (int i = 0; i < properties.Count; ++i)
                    {
                        cbxSubgroup.Items.Add(properties[i]);
                    }

                    // The model's grouping is reselected when it is in the rebuilt list, otherwise
                    // the first sorted entry is selected.
                    int indx = cbxSubgroup.FindStringExact(_controller.currentModel.GroupBy);
                    if(indx != -1)
                        cbxSubgroup.SelectedIndex = indx;
                    else 
                        cbxSubgroup.SelectedIndex = 0;

                    // The engine combo is set back to the model's engine name, or to the first
                    // item if no item matches.
                    indx = cbEngine.FindStringExact(_controller.currentModel.enginName);
                    if (indx != -1)
                        cbEngine.SelectedIndex = indx;
                    else
                        cbEngine.SelectedIndex = 0;
                }

            }
            else
            {
                ReadModel(txtFile.Text); 
            }
        }

        /// <summary>
        /// Reads fileName, or a file chosen in a new open dialog when the name is empty, with the
        /// engine combo's choice. On success it fills the main group, sub-group list and grid.
        /// </summary>
        private void ReadModel(string fileName)
        {
            if (_controller == null)
                return;

            string fileToRead = fileName;

            // Cancelling the open dialog ends the read with nothing changed.
            if (fileName.Length == 0)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = @"Ifc files (*.ifc)|*.ifc|All files (*.*)|*.*";
                ofd.Multiselect = false;
                ofd.Title = "Select IFC files";

                if (DialogResult.OK != ofd.ShowDialog())
                {
                    return;
                }
                fileToRead = ofd.FileName;
            }

            // Here the relative path is computed against the current drawing name rather than
            // against the controller's working path. After the text box is filled, drawingPath is
            // trimmed to the drawing's folder, including the trailing backslash, or becomes empty
            // when there is no backslash.
            string drawingPath = PluginReader.Reader.GetCurrentWDGName();

            //convert to relative path

            if (drawingPath.Contains(@":\"))
            {
                String plusMarker = "Acb2Zxy01Km"; //unlikely character sequence in filename

                // e.g. drawing C:\dwg\site.dwg and file C:\dwg\ifc\a.ifc give ifc/a.ifc, since the
                // drawing's file name is treated as the last segment of the base. The read below
                // still uses the absolute fileToRead.
                Uri fileUri = new Uri(fileToRead.Replace("+", plusMarker));
                Uri baseUri = new Uri(drawingPath.Replace("+", plusMarker));

                string relPath = baseUri.MakeRelativeUri(fileUri).ToString();
               
                relPath = HttpUtility.UrlDecode(relPath);
                
                relPath = relPath.Replace(plusMarker, "+");
                txtFile.Text = relPath;
                int last = drawingPath.LastIndexOf("\\");
                if (last > 0)
                    drawingPath = drawingPath.Substring(0, last+1);
                else
                    drawingPath = string.Empty;
            }
            else
            {
                txtFile.Text = fileToRead;
            }

            Cursor.Current = Cursors.WaitCursor;

            // As in the browse handler, a current model from a different engine is removed and
            // cleared before the engine is set.
            string fileEngine = cbEngine.Items[cbEngine.SelectedIndex].ToString();
            if (_controller.currentModel != null)
            {
                if (_controller.currentModel.enginName != fileEngine)
                {
                    _controller._models.Remove(_controller.currentModel);
                    _controller.currentModel = null;
                }
            } 
            
            _controller.setReaderEngine(fileEngine);
            
            _controller.initModel(fileToRead, oldGroups);
            bool ok = _controller.getModel(fileToRead, oldGroups);

            // On failure the UI thread pauses two seconds, then the message goes to the current
            // model's reader log or, without a model, to errorLog with a gray Info button.
            if (!ok)
            {
                System.Threading.Thread.Sleep(2000);
                if (_controller.currentModel != null)
                    _controller.currentModel.reader.LogError("Can not read " + txtFile.Text);
                else
                {
                    errorLog = "Can not read file: " + txtFile.Text;
                    btnInfo.BackColor = Color.Gray;
                }
            }
            else
            {
                Cursor.Current = Cursors.Default;

                if (_controller.currentModel == null)
                    return;

                txtMainGroup.Text = Path.GetFileName(txtFile.Text);





                List<string> properties = _controller.currentModel.reader.ListProperties();

                cbxSubgroup.Items.Clear();
                cbxSubgroup.Items.Add(Model.GroupByObjType);
                for (int i = 0; i < properties.Count; ++i)
                {
                    cbxSubgroup.Items.Add(properties[i]);
                }
                cbxSubgroup.SelectedIndex = cbxSubgroup.FindStringExact(Model.GroupByObjType);
               
                LoadModelData();
            }
        }

        /// <summary>
        /// Selecting a sub-group property sets it as the model's grouping, re-sorts the groups and
        /// rebuilds the grid; a cleared or empty list is ignored.
        /// </summary>
        private void cbxSubgroup_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (cbxSubgroup.Items.Count == 0 || cbxSubgroup.SelectedIndex < 0)
                return;
            
            _controller.currentModel.GroupBy = cbxSubgroup.Items[cbxSubgroup.SelectedIndex].ToString();
            _controller.currentModel.SortGroup();
            LoadModelData();

        }

        private void UpdateItemsByGroup()
        {
        }

        
        private void dataGridGroups_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

        }

        private void ctl_Enter(object sender, EventArgs e)
        {
            (sender as ComboBox).DroppedDown = true;
        }

        /// <summary>
        /// Clearing the combo's text while it has items resets the grouping to empty and rebuilds
        /// the grid.
        /// </summary>
        private void OnSubGroupFilterChange(object sender, EventArgs e)
        {
            if (cbxSubgroup.Text.Length == 0 && cbxSubgroup.Items.Count > 0)
            {
                _controller.currentModel.GroupBy = "";
                _controller.currentModel.SortGroup();
                LoadModelData();
            }
        }

        /// <summary>
        /// Any key pressed while the list is dropped down closes it.
        /// </summary>
        private void OnKeyDownOnSubGroup(object sender, KeyEventArgs e)
        {
            if ((sender as ComboBox).DroppedDown)
                (sender as ComboBox).DroppedDown = false;
        }

        /// <summary>
        /// Disposes the container that holds the context menu and tool tip, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

         #region Windows Form Designer generated code

		/// <summary>
		/// Creates and lays out the controls and wires the grid, menu, button and combo events to
		/// the handlers above. The engine combo is hidden and offers two items, and the grid uses
		/// full-row selection, which the SelectedRows-based handlers depend on.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dialog));
            this.txtFile = new System.Windows.Forms.TextBox();
            this.lblFileName = new System.Windows.Forms.Label();
            this.lblGroups = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.dataGridGroups = new System.Windows.Forms.DataGridView();
            this.cntxtMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cntxMenuCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxMenuUnCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxMenuSetSameMaterial = new System.Windows.Forms.ToolStripMenuItem();
            this.cntxMenuSetSameCutMode = new System.Windows.Forms.ToolStripMenuItem();
            this.btnHelp = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnInfo = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.buttonFileSelect = new System.Windows.Forms.Button();
            this.lblProgress = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOrigo = new System.Windows.Forms.TextBox();
            this.txtScale = new System.Windows.Forms.TextBox();
            this.txtRotation = new System.Windows.Forms.TextBox();
            this.ckObjectInfo = new System.Windows.Forms.CheckBox();
            this.btnReload = new System.Windows.Forms.Button();
            this.txtMainGroup = new System.Windows.Forms.TextBox();
            this.lbGroupFiller = new System.Windows.Forms.Label();
            this.cbxSubgroup = new System.Windows.Forms.ComboBox();
            this.cbEngine = new System.Windows.Forms.ComboBox();
            this.checkBoxCreateSubGroups = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridGroups)).BeginInit();
            this.cntxtMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtFile
            // 
            this.txtFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFile.Location = new System.Drawing.Point(92, 11);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(461, 20);
            this.txtFile.TabIndex = 0;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(12, 11);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(74, 13);
            this.lblFileName.TabIndex = 2;
            this.lblFileName.Text = "Select the file:";
            // 
            // lblGroups
            // 
            this.lblGroups.AutoSize = true;
            this.lblGroups.Location = new System.Drawing.Point(12, 40);
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Size = new System.Drawing.Size(65, 13);
            this.lblGroups.TabIndex = 4;
            this.lblGroups.Text = "Main groups";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(529, 408);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(81, 23);
            this.btnOk.TabIndex = 9;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(615, 408);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(81, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // dataGridGroups
            // 
            this.dataGridGroups.AllowUserToAddRows = false;
            this.dataGridGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridGroups.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridGroups.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridGroups.ContextMenuStrip = this.cntxtMenu;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridGroups.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridGroups.Location = new System.Drawing.Point(11, 97);
            this.dataGridGroups.Name = "dataGridGroups";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridGroups.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridGroups.RowHeadersWidth = 30;
            this.dataGridGroups.RowTemplate.Height = 24;
            this.dataGridGroups.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridGroups.Size = new System.Drawing.Size(647, 237);
            this.dataGridGroups.TabIndex = 4;
            this.dataGridGroups.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridGroups_CellMouseEnter);
            this.dataGridGroups.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridGroups_EditingControlShowing);
            this.dataGridGroups.SelectionChanged += new System.EventHandler(this.dataGridGroups_SelectionChanged);
            this.dataGridGroups.SizeChanged += new System.EventHandler(this.dataGridGroups_SizeChanged);
            this.dataGridGroups.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGridGroups_DragDrop);
            this.dataGridGroups.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGridGroups_DragEnter);
            this.dataGridGroups.DragOver += new System.Windows.Forms.DragEventHandler(this.dataGridGroups_DragOver);
            this.dataGridGroups.DragLeave += new System.EventHandler(this.dataGridGroups_DragLeave);
            // 
            // cntxtMenu
            // 
            this.cntxtMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cntxMenuCheckAll,
            this.cntxMenuUnCheckAll,
            this.cntxMenuSetSameMaterial,
            this.cntxMenuSetSameCutMode});
            this.cntxtMenu.Name = "cntxtMenu";
            this.cntxtMenu.Size = new System.Drawing.Size(185, 92);
            this.cntxtMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cntxtMenu_Opening);
            // 
            // cntxMenuCheckAll
            // 
            this.cntxMenuCheckAll.Name = "cntxMenuCheckAll";
            this.cntxMenuCheckAll.Size = new System.Drawing.Size(184, 22);
            this.cntxMenuCheckAll.Text = "Check All";
            this.cntxMenuCheckAll.Click += new System.EventHandler(this.cntMenuCheckAll_Click);
            // 
            // cntxMenuUnCheckAll
            // 
            this.cntxMenuUnCheckAll.Name = "cntxMenuUnCheckAll";
            this.cntxMenuUnCheckAll.Size = new System.Drawing.Size(184, 22);
            this.cntxMenuUnCheckAll.Text = "Uncheck All";
            this.cntxMenuUnCheckAll.Click += new System.EventHandler(this.cntMenuUnCheckAll_Click);
            // 
            // cntxMenuSetSameMaterial
            // 
            this.cntxMenuSetSameMaterial.Name = "cntxMenuSetSameMaterial";
            this.cntxMenuSetSameMaterial.Size = new System.Drawing.Size(184, 22);
            this.cntxMenuSetSameMaterial.Text = "Set Same Material";
            this.cntxMenuSetSameMaterial.Click += new System.EventHandler(this.cntMenuSetSameMaterial_Click);
            // 
            // cntxMenuSetSameCutMode
            // 
            this.cntxMenuSetSameCutMode.Enabled = false;
            this.cntxMenuSetSameCutMode.Name = "cntxMenuSetSameCutMode";
            this.cntxMenuSetSameCutMode.Size = new System.Drawing.Size(184, 22);
            this.cntxMenuSetSameCutMode.Text = "Set Same Cut Mode";
            this.cntxMenuSetSameCutMode.Click += new System.EventHandler(this.cntxMenuSetSameCutMode_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(433, 408);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(81, 23);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "Help";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(11, 427);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(205, 23);
            this.progressBar1.TabIndex = 11;
            this.progressBar1.Visible = false;
            // 
            // btnInfo
            // 
            this.btnInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInfo.Location = new System.Drawing.Point(346, 408);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new System.Drawing.Size(81, 23);
            this.btnInfo.TabIndex = 7;
            this.btnInfo.Text = "Info...";
            this.btnInfo.UseVisualStyleBackColor = true;
            this.btnInfo.Click += new System.EventHandler(this.btnErrors_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveDown.BackgroundImage = global::IController.Properties.Resources.down;
            this.btnMoveDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnMoveDown.Image = global::IController.Properties.Resources.down;
            this.btnMoveDown.Location = new System.Drawing.Point(665, 206);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(33, 33);
            this.btnMoveDown.TabIndex = 6;
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoveUp.BackgroundImage = global::IController.Properties.Resources.up;
            this.btnMoveUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnMoveUp.Image = global::IController.Properties.Resources.up;
            this.btnMoveUp.Location = new System.Drawing.Point(665, 167);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(33, 33);
            this.btnMoveUp.TabIndex = 5;
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // buttonFileSelect
            // 
            this.buttonFileSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFileSelect.Location = new System.Drawing.Point(559, 9);
            this.buttonFileSelect.Name = "buttonFileSelect";
            this.buttonFileSelect.Size = new System.Drawing.Size(62, 23);
            this.buttonFileSelect.TabIndex = 1;
            this.buttonFileSelect.Text = "Browse...";
            this.buttonFileSelect.UseVisualStyleBackColor = true;
            this.buttonFileSelect.Click += new System.EventHandler(this.btnSelectFile_Click);
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(556, 35);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(13, 13);
            this.lblProgress.TabIndex = 12;
            this.lblProgress.Text = "_";
            this.lblProgress.Visible = false;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 349);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Origin:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 404);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Scale:";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 378);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Rotation:";
            // 
            // txtOrigo
            // 
            this.txtOrigo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtOrigo.Location = new System.Drawing.Point(61, 349);
            this.txtOrigo.Name = "txtOrigo";
            this.txtOrigo.Size = new System.Drawing.Size(225, 20);
            this.txtOrigo.TabIndex = 15;
            this.txtOrigo.Text = "0.000;0.000;0.000";
            // 
            // txtScale
            // 
            this.txtScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtScale.Location = new System.Drawing.Point(61, 401);
            this.txtScale.Name = "txtScale";
            this.txtScale.Size = new System.Drawing.Size(225, 20);
            this.txtScale.TabIndex = 15;
            this.txtScale.Text = "1.000;1.000;1.000";
            // 
            // txtRotation
            // 
            this.txtRotation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtRotation.Location = new System.Drawing.Point(61, 375);
            this.txtRotation.Name = "txtRotation";
            this.txtRotation.Size = new System.Drawing.Size(225, 20);
            this.txtRotation.TabIndex = 15;
            this.txtRotation.Text = "0.0000;0.0000;0.0000";
            // 
            // ckObjectInfo
            // 
            this.ckObjectInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ckObjectInfo.AutoSize = true;
            this.ckObjectInfo.Checked = true;
            this.ckObjectInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckObjectInfo.Location = new System.Drawing.Point(310, 377);
            this.ckObjectInfo.Name = "ckObjectInfo";
            this.ckObjectInfo.Size = new System.Drawing.Size(78, 17);
            this.ckObjectInfo.TabIndex = 16;
            this.ckObjectInfo.Text = "Object Info";
            this.ckObjectInfo.UseVisualStyleBackColor = true;
            // 
            // btnReload
            // 
            this.btnReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReload.Location = new System.Drawing.Point(625, 9);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(67, 23);
            this.btnReload.TabIndex = 17;
            this.btnReload.Text = "Reload";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // txtMainGroup
            // 
            this.txtMainGroup.Location = new System.Drawing.Point(14, 56);
            this.txtMainGroup.Name = "txtMainGroup";
            this.txtMainGroup.Size = new System.Drawing.Size(295, 20);
            this.txtMainGroup.TabIndex = 18;
            // 
            // lbGroupFiller
            // 
            this.lbGroupFiller.AutoSize = true;
            this.lbGroupFiller.Location = new System.Drawing.Point(325, 40);
            this.lbGroupFiller.Name = "lbGroupFiller";
            this.lbGroupFiller.Size = new System.Drawing.Size(56, 13);
            this.lbGroupFiller.TabIndex = 4;
            this.lbGroupFiller.Text = "Sub group";
            // 
            // cbxSubgroup
            // 
            this.cbxSubgroup.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbxSubgroup.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbxSubgroup.FormattingEnabled = true;
            this.cbxSubgroup.Location = new System.Drawing.Point(330, 56);
            this.cbxSubgroup.Name = "cbxSubgroup";
            this.cbxSubgroup.Size = new System.Drawing.Size(184, 21);
            this.cbxSubgroup.Sorted = true;
            this.cbxSubgroup.TabIndex = 19;
            this.cbxSubgroup.SelectedIndexChanged += new System.EventHandler(this.cbxSubgroup_SelectedIndexChanged);
            this.cbxSubgroup.TextChanged += new System.EventHandler(this.OnSubGroupFilterChange);
            this.cbxSubgroup.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDownOnSubGroup);

            // 
            // cbEngine
            // 
            this.cbEngine.FormattingEnabled = true;
            this.cbEngine.Items.AddRange(new object[] {
            "ASSIMP",
            "IFCENGINE"});
            this.cbEngine.Location = new System.Drawing.Point(559, 55);
            this.cbEngine.Name = "cbEngine";
            this.cbEngine.Size = new System.Drawing.Size(43, 21);
            this.cbEngine.TabIndex = 19;
            this.cbEngine.Visible = false;
            // 
            // checkBoxCreateSubGroups
            // 
            this.checkBoxCreateSubGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxCreateSubGroups.AutoSize = true;
            this.checkBoxCreateSubGroups.Checked = true;
            this.checkBoxCreateSubGroups.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCreateSubGroups.Location = new System.Drawing.Point(310, 351);
            this.checkBoxCreateSubGroups.Name = "checkBoxCreateSubGroups";
            this.checkBoxCreateSubGroups.Size = new System.Drawing.Size(112, 17);
            this.checkBoxCreateSubGroups.TabIndex = 20;
            this.checkBoxCreateSubGroups.Text = "Create sub-groups";
            this.checkBoxCreateSubGroups.UseVisualStyleBackColor = true;
            // 
            // Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(707, 453);
            this.Controls.Add(this.checkBoxCreateSubGroups);
            this.Controls.Add(this.cbEngine);
            this.Controls.Add(this.cbxSubgroup);
            this.Controls.Add(this.txtMainGroup);
            this.Controls.Add(this.btnReload);
            this.Controls.Add(this.txtRotation);
            this.Controls.Add(this.ckObjectInfo);
            this.Controls.Add(this.txtScale);
            this.Controls.Add(this.txtOrigo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.dataGridGroups);
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.lbGroupFiller);
            this.Controls.Add(this.lblGroups);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.buttonFileSelect);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(676, 451);
            this.Name = "Dialog";
            this.Text = "IFCPlugin";
            this.Load += new System.EventHandler(this.Dialog_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Dialog_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridGroups)).EndInit();
            this.cntxtMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion



	}
}
