/*
 * Implements the IFC import dialog. It reads a model file through the IFCController, lists the
 * model's groups in a tree list view where each row's material can be changed, and on OK writes
 * the groups, materials and transform back into the controller's current model. NewUI_Load fills
 * the controls from controller.currentModel when one exists. Browse, ReLoad and ReadModel call
 * setReaderEngine, initModel and getModel in that order and then rebuild the sub-group combo.
 * Picking a sub-group sets the model's GroupBy, sorts its groups and refills the list through
 * UpdateItemsByGroup, while a per-cell native hit test places the floating cbxMaterials editor
 * over the material column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace IController
{
    public partial class NewUI : Form
    {
        /// <summary>
        /// Passed unchanged to every initModel and getModel call in this form. The form never
        /// assigns it, so a caller sets it before the dialog runs.
        /// </summary>
        public List<MgdPluginGroup> oldGroups = null;

        /// <summary>
        /// The constructor reads it right after InitializeComponent, while it still holds its
        /// initializer. NewUI_Load reads it again, so a value the caller sets after construction
        /// but before the form loads still makes txtFile read-only and hides Browse.
        /// </summary>
        public bool CanChangeFilename = true;

        /// <summary>
        /// Native list-view message codes sent through SendMessage. LVM_SETITEM writes the text and
        /// image of one subitem; LVM_GETSUBITEMRECT and LVM_GETCOLUMNORDERARRAY feed HitTest.
        /// </summary>
        private const int LVM_SETITEM = 0x1006;
        private const int LVM_GETSUBITEMRECT = 0x1038;
        private const int LVM_GETCOLUMNORDERARRAY = 0x103B;
        /// <summary>
        /// Mask bits for LV_ITEM that tell LVM_SETITEM both pszText and iImage are filled in; the
        /// UpdateSubsColor overloads OR them together.
        /// </summary>
        private const uint LVIF_TEXT = 0x0001;
        private const uint LVIF_IMAGE = 0x0002;

        /// <summary>
        /// Fills lpPoint with the cursor position in screen coordinates; used only by
        /// GetCursorPosition.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// Overload whose lParam is a RECT passed by reference, so LVM_GETSUBITEMRECT can read its
        /// inputs from the struct and write the bounds back into the same struct.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg,
           int wParam, ref RECT lParam);

        /// <summary>
        /// Overload taking an int array, which is marshalled as a pointer for
        /// LVM_GETCOLUMNORDERARRAY to fill with column indexes in display order.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg,
           int wParam, int[] lParam);


        /// <summary>
        /// Field layout matches the Win32 POINT that GetCursorPos writes. The implicit conversion
        /// lets GetCursorPosition return it as a System.Drawing.Point.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        /// <summary>
        /// Same field order as the Win32 RECT. For LVM_GETSUBITEMRECT, top carries the subitem
        /// index and left the bounds kind on the way in, and all four fields hold list client
        /// coordinates on the way out.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Name sources for the sample rows built by AddItems, where value i of each enum labels
        /// the i-th top-level row. For example, i = 1 gives "Group D" and "Second group".
        /// </summary>
        private enum Drives { C, D, E, Z };
        private enum DrivesDescr { First, Second, Third, Fourth };

        /// <summary>
        /// Subitem indexes into each list row: 0 is the group name, 1 the material text used by the
        /// material editor and btnImport_Click, 2 the bitmap column, and 3 the subitem written by
        /// the UpdateSubsColor overloads that take an item.
        /// </summary>
        int iGName = 0;
        int iGMaterialBitmap = 2;
        int iGMaterial = 1;  // if it is changed modify HitTest function
        int iGSelected = 3;

        /// <summary>
        /// Set once by the constructor. Most handlers use it, and its currentModel, directly, so
        /// the dialog needs a non-null controller for its whole life.
        /// </summary>
        IFCController _controller = null;

        bool collapse = false;

        public NewUI(IFCController Controller)
        {
            // InitializeComponent must run first because it creates cbxMaterials and the other
            // controls used below.
            InitializeComponent();
            _controller = Controller;

            // Gives the custom combo box a reference back to this form.
            cbxMaterials.xform = this;

            if (!CanChangeFilename)
            {
                txtFile.ReadOnly = true;
                btnBrowse.Visible = false;
            }
        }

        /// <summary>
        /// Only enables or disables the scale box. The checkbox state itself is read later by
        /// btnBrowse_Click and btnImport_Click when they build the transform string.
        /// </summary>
        private void chkBox_AutoScale_CheckedChanged(object sender, EventArgs e)
        {
            txtScale.Enabled = !chkBox_AutoScale.Checked;
        }

        /// <summary>
        /// Runs when the form is shown. With a current model, it copies the model's position,
        /// scale, rotation, file, groups and engine into the controls. Without one, it resets them
        /// to defaults and selects engine index 1, "IFCENGINE". In both cases the material combo is
        /// then filled from controller.materialList.
        /// </summary>
        private void NewUI_Load(object sender, EventArgs e)
        {
            // The auto-scale box starts unchecked and hidden. With a model it is then set from
            // mAutoScale, but it stays hidden.
            chkBox_AutoScale.Checked = false;
            txtScale.Enabled = !chkBox_AutoScale.Checked;
            chkBox_AutoScale.Visible = false;
            if (_controller.currentModel != null)
            {
                txtOrigo.Text = string.Format("{0:0.000},{1:0.000},{2:0.000}", _controller.currentModel.mPosition[0], _controller.currentModel.mPosition[1], _controller.currentModel.mPosition[2]);
                txtScale.Text = string.Format("{0:0.000},{1:0.000},{2:0.000}", _controller.currentModel.mScale[0], _controller.currentModel.mScale[1], _controller.currentModel.mScale[2]);
                // Rotation is stored in radians and shown in degrees with four decimals, so a
                // stored π/2 becomes 90.0000. Position and scale show three decimals.
                txtRotation.Text = string.Format("{0:0.0000},{1:0.0000},{2:0.0000}", _controller.currentModel.mRotation[0] * 180.0 / Math.PI, _controller.currentModel.mRotation[1] * 180.0 / Math.PI, _controller.currentModel.mRotation[2] * 180.0 / Math.PI);

                var wkspath = _controller.workingpath;
                // A trailing separator makes Uri treat the working path as a folder. Without it,
                // MakeRelativeUri would drop the last segment and resolve against the parent
                // folder.
                if (!wkspath.EndsWith("/") && !wkspath.EndsWith("\\")) wkspath += "/";
                // Only drive paths (containing :\\) and UNC paths (containing \\\\) are made
                // relative; any other working path leaves the stored filePath as shown.
                if (wkspath.Contains(":\\") || wkspath.Contains("\\\\"))
                {
                    //get a relative path from a path given working path
                    string plusMarker = "Acb2Zxy01Km";     //unlikely character sequence in filename, swapped in for every +
                    // Every + is swapped for the marker before the Uris are built and swapped back
                    // after UrlDecode, because UrlDecode turns + into a space.
                    Uri fileURI = new Uri(_controller.currentModel.filePath.Replace("+", plusMarker));
                    Uri wdsURI = new Uri(wkspath.Replace("+", plusMarker));
                    // For example, working path C:\\proj\\ and file C:\\proj\\models\\a b.ifc give
                    // models/a%20b.ifc, which UrlDecode turns into models/a b.ifc.
                    string modelpath = wdsURI.MakeRelativeUri(fileURI).ToString();
                    modelpath = System.Web.HttpUtility.UrlDecode(modelpath);
                    modelpath = modelpath.Replace(plusMarker, "+");
                    txtFile.Text = modelpath;
                }
                else
                    txtFile.Text = _controller.currentModel.filePath;

                txtMainGroup.Text = _controller.currentModel.MainGroup;
                // An empty main group falls back to the file-name part of the displayed path.
                if (txtMainGroup.Text.Length < 1) txtMainGroup.Text = Path.GetFileName(txtFile.Text);
                // Update SubGroup
                List<string> properties = _controller.currentModel.reader.ListProperties();
                cbxSubgroup.Items.Clear();
                // GroupByObjType goes first unless it already is the current GroupBy, so index 0
                // is always the object-type grouping, drawn bold by cbxSubgroup_DrawItem. The
                // current GroupBy comes next, then every reader property.
                if (_controller.currentModel.GroupBy != Model.GroupByObjType)
                    cbxSubgroup.Items.Add(Model.GroupByObjType);
                cbxSubgroup.Items.Add(_controller.currentModel.GroupBy);

                for (int i = 0; i < properties.Count; i++)
                {
                    cbxSubgroup.Items.Add(properties[i]);
                }

                // FindStringExact returns the first match, so if GroupBy also appears among the
                // properties, its earlier copy is selected. Setting SelectedIndex raises
                // cbxSubgroup_SelectedIndexChanged, which regroups the model and refills
                // listViewGroup.
                int index = cbxSubgroup.FindStringExact(_controller.currentModel.GroupBy);
                if (index != -1)
                {
                    cbxSubgroup.SelectedIndex = index; // GroupByObjType
                }
                else // add this group by
                {
                    // Fallback when no exact match is found: GroupBy is appended again and that
                    // new entry is selected.
                    index = cbxSubgroup.Items.Add(_controller.currentModel.GroupBy);
                    cbxSubgroup.SelectedIndex = index; // GroupByObjType
                }

                cbEngine.Visible = false;
                label9.Visible = false;
                // An engine name that matches neither item falls back to index 0, "ASSIMP", and
                // the engine combo and its label stay hidden either way. A changed index raises
                // cbEngine_SelectedIndexChanged, which clears the model reader's isRead flag.
                index = cbEngine.FindStringExact(_controller.currentModel.enginName);
                if (index != -1)
                    cbEngine.SelectedIndex = index;
                else
                    cbEngine.SelectedIndex = 0;

                chkBox_AutoScale.Checked = _controller.currentModel.mAutoScale;

            }
            else
            {
                
                // Setting the index here raises cbEngine_SelectedIndexChanged, which returns at
                // once because there is no current model.
                cbEngine.SelectedIndex = 1;

                listViewGroup.Items.Clear();
                txtFile.Text = string.Empty;
                txtMainGroup.Text = string.Empty;
                cbxSubgroup.Items.Clear();
                txtOrigo.Text = "0.000,0.000,0.000";
                txtScale.Text = "1.000,1.000,1.000";
                txtRotation.Text = "0.0000,0.0000,0.0000";
            }

            // Fill combobox with existing material Names
            cbxMaterials.Items.Clear();
            // Each entry of materialList becomes one dropdown item; UpdateMaterial and the
            // material editor match names against these items.
            foreach (string matpair in _controller.materialList)
            {
                cbxMaterials.Items.Add(matpair);
            }

            if (!CanChangeFilename)
            {
                txtFile.ReadOnly = true;
                btnBrowse.Visible = false;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike btnImport_Click, which sets OK first.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Picks a file, shows it relative to the working path when possible, and checks the
        /// transform boxes through settransformParams. It then reads the file with the selected
        /// engine and rebuilds the sub-group list. The group list is cleared before the file dialog
        /// opens, so cancelling the dialog leaves the list empty.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (_controller == null) return;

            listViewGroup.Items.Clear();
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Ifc files (*.ifc)|*.ifc|All files (*.*)|*.*";
            openFileDialog1.Multiselect = false;
            openFileDialog1.Title = "Select IFC files";
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string initPath = string.Empty;
            if (_controller != null)
            {
                initPath = _controller.workingpath;
            }

            // Multiselect is off, so this loop runs at most once. Each early return below leaves
            // txtFile showing the chosen path.
            foreach (string file in openFileDialog1.FileNames)
            {
                // Unlike NewUI_Load, only drive paths are made relative here; a UNC working path
                // leaves the absolute file name in the box.
                if (initPath.Contains(":\\"))
                {
                    //get a relative path from a path given working path
                    if (!initPath.EndsWith("/") && !initPath.EndsWith("\\")) initPath += "/";
                    string plusMarker = "Acb2Zxy01Km";     //unlikely character sequence in filename, swapped in for every +
                    Uri fileURI = new Uri(file.Replace("+", plusMarker));
                    Uri wdsURI = new Uri(initPath.Replace("+", plusMarker));
                    string modelpath = wdsURI.MakeRelativeUri(fileURI).ToString();
                    modelpath = System.Web.HttpUtility.UrlDecode(modelpath);
                    modelpath = modelpath.Replace(plusMarker, "+");
                    txtFile.Text = modelpath;
                }
                else
                    txtFile.Text = file;
 
                Cursor.Current = Cursors.WaitCursor;
                string readerEngine = cbEngine.Items[cbEngine.SelectedIndex].ToString();
                // Setup new Model for and initialize for readers
                string sc = txtScale.Text.Trim();
                // An empty scale box is sent as zeros rather than left blank.
                if (sc.Length == 0)
                {
                    sc = "0.000,0.000,0.000";
                }
                // The string has the form origo|scale|rotation, and the auto flag is appended
                // below. For example: 0.000,0.000,0.000|1.000,1.000,1.000|0.0000,0.0000,0.0000|0,
                // with the box texts passed exactly as typed.
                string newTrans = txtOrigo.Text + "|" + sc + "|" + txtRotation.Text;
              
                int flag = 0;
                if (chkBox_AutoScale.Checked)
                    flag=_controller.settransformParams(newTrans + "|1");
                else
                    flag=_controller.settransformParams(newTrans + "|0");

                // settransformParams returns 0 for a general invalid number and -1, -2 or -3 for
                // origo, scale or rotation. Each of these aborts before anything is read; any
                // other value lets the read go ahead.
                if (flag == 0)
                {
                    MessageBox.Show(Properties.Resources.InvalidNumber);
                    return;
                }
                else if (flag == -1)
                {
                    MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Origo"));
                    return;
                }
                else if (flag == -2)
                {
                    MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Scale"));
                    return;
                }
                else if (flag == -3)
                {
                    MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Rotation"));
                    return;
                }

                _controller.mAutoScale = chkBox_AutoScale.Checked;

                // When the selected engine differs from the one the current model was read with,
                // that model is removed from _models and currentModel is cleared before the engine
                // is switched.
                if (_controller.currentModel != null)
                {
                    if (_controller.currentModel.enginName != readerEngine)
                    {
                        _controller._models.Remove(_controller.currentModel);
                        _controller.currentModel = null;
                    }
                }

                // Order matters: the engine is set first, then initModel prepares the model and
                // getModel reads it, both with oldGroups.
                _controller.setReaderEngine(readerEngine);
                // initModel gets the path as displayed, which may be relative. getModel below
                // always gets an absolute path.
                _controller.initModel(txtFile.Text, oldGroups);
                bool createdModel = false;
                if (txtFile.Text.Contains(":\\"))
                    createdModel = _controller.getModel(txtFile.Text, oldGroups);
                else
                {
                    string path = initPath;
                    if (!path.EndsWith("/") && !path.EndsWith("\\")) path+= "/";
                    string plusMarker = "Acb2Zxy01Km";     //unlikely character sequence in filename, swapped in for every +
                    Uri wdsURI = new Uri(path.Replace("+", plusMarker));
                    // A relative box value is resolved against the working folder. For example,
                    // C:\\proj\\ plus models/a b.ifc gives a Uri whose LocalPath is
                    // C:\\proj\\models\\a b.ifc.
                    Uri fileURI = new Uri(wdsURI,txtFile.Text.Replace("+",plusMarker));                        
                    string filepath = fileURI.LocalPath;
                    filepath = System.Web.HttpUtility.UrlDecode(filepath);
                    filepath = filepath.Replace(plusMarker, "+");
                    createdModel = _controller.getModel(filepath, oldGroups);
                }

                // A failed read returns with the group list already cleared and the sub-group list
                // unchanged.
                if (!createdModel)
                {
                   MessageBox.Show("Can not read this file!"); 
                   return;
                }
                Cursor.Current = Cursors.Default;

                if (_controller.currentModel == null) return;

                // Unlike NewUI_Load, the main group is always reset to the file name, whatever
                // MainGroup the model holds.
                txtMainGroup.Text = Path.GetFileName(txtFile.Text);

                // Update SubGroup
                List<string> properties = _controller.currentModel.reader.ListProperties();                
                cbxSubgroup.Items.Clear();
                cbxSubgroup.Items.Add(Model.GroupByObjType);
               
                for (int i = 0; i < properties.Count; i++)
                {
                    cbxSubgroup.Items.Add(properties[i]);
                }
                // Selecting index 0 raises cbxSubgroup_SelectedIndexChanged, which groups the new
                // model by object type and fills listViewGroup.
                cbxSubgroup.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// With a current model, restores the transform and file boxes from it, then re-reads its
        /// stored filePath with the engine shown in cbEngine, and on success restores the main
        /// group, sub-group and engine selection. Without a model, it falls back to ReadModel with
        /// whatever txtFile holds.
        /// </summary>
        private void btnReload_Click(object sender, EventArgs e)
        {
            if (_controller.currentModel != null)
            {
                txtOrigo.Text = string.Format("{0:0.000},{1:0.000},{2:0.000}", _controller.currentModel.mPosition[0], _controller.currentModel.mPosition[1], _controller.currentModel.mPosition[2]);
                txtScale.Text = string.Format("{0:0.000},{1:0.000},{2:0.000}", _controller.currentModel.mScale[0], _controller.currentModel.mScale[1], _controller.currentModel.mScale[2]);
                txtRotation.Text = string.Format("{0:0.0000},{1:0.0000},{2:0.0000}", _controller.currentModel.mRotation[0] * 180.0 / Math.PI, _controller.currentModel.mRotation[1] * 180.0 / Math.PI, _controller.currentModel.mRotation[2] * 180.0 / Math.PI);
                txtFile.Text = _controller.currentModel.filePath;
                // The reader's isRead flag is cleared before the file is prepared and read again;
                // cbEngine_SelectedIndexChanged clears the same flag.
                _controller.currentModel.reader.isRead = false;
                _controller.setReaderEngine(cbEngine.Items[cbEngine.SelectedIndex].ToString());
                // The button is disabled while reading and enabled again in the success branch.
                btnReload.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                _controller.initModel(_controller.currentModel.filePath, oldGroups);
                bool createdModel = _controller.getModel(_controller.currentModel.filePath, oldGroups);
                if (!createdModel)
                {
                    MessageBox.Show("Can not read this file!"); 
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
                    // Update SubGroup
                    List<string> properties = _controller.currentModel.reader.ListProperties();
                    this.cbxSubgroup.Items.Clear();
                    this.cbxSubgroup.Items.Add(Model.GroupByObjType);
                    for (int i = 0; i < properties.Count; i++)
                    {
                        this.cbxSubgroup.Items.Add(properties[i]);
                    }
                    // The previous GroupBy is reselected when it is still listed, otherwise index
                    // 0. Because Clear reset the index, either assignment raises
                    // cbxSubgroup_SelectedIndexChanged, which rebuilds the list view.
                    int lastsubgroup = cbxSubgroup.FindStringExact(_controller.currentModel.GroupBy);
                    if (lastsubgroup != -1)                    
                        cbxSubgroup.SelectedIndex = lastsubgroup;
                    else
                        cbxSubgroup.SelectedIndex = 0;

                    // If this changes the index, cbEngine_SelectedIndexChanged runs and clears
                    // isRead again after the read.
                    lastsubgroup = cbEngine.FindStringExact(_controller.currentModel.enginName);
                    if (lastsubgroup != -1)
                        cbEngine.SelectedIndex = lastsubgroup;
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
        /// Reads fileName into the controller, or a file picked in a dialog when fileName is empty,
        /// then rebuilds the sub-group list. Unlike btnBrowse_Click, it does not check the
        /// transform boxes, and it always passes the absolute path s to initModel and getModel
        /// while txtFile may show a relative path.
        /// </summary>
        private void ReadModel(string fileName)
        {
            if (_controller == null) return;
            listViewGroup.Items.Clear();
            string s = fileName;            
            if (fileName.Length == 0)
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = "Ifc files (*.ifc)|*.ifc" + "|All files (*.*)|*.*";
                openFileDialog1.Multiselect = false;
                openFileDialog1.Title = "Select IFC files";

                if (openFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                s = openFileDialog1.FileName;
            }

            // GetCurrentWDGName supplies the base. No separator is appended, so MakeRelativeUri
            // resolves against the folder holding its last segment: for example, base
            // C:\\proj\\site.x and file C:\\proj\\a.ifc give a.ifc.
            string initPath = PluginReader.Reader.GetCurrentWDGName();
            if (initPath.Contains(":\\"))
            {
                //get a relative path from a path given working path
                string plusMarker = "Acb2Zxy01Km";     //unlikely character sequence in filename, swapped in for every +
                Uri fileURI = new Uri(s.Replace("+", plusMarker));
                Uri wdsURI = new Uri(initPath.Replace("+", plusMarker));
                string modelpath = wdsURI.MakeRelativeUri(fileURI).ToString();
                modelpath = System.Web.HttpUtility.UrlDecode(modelpath);
                modelpath = modelpath.Replace(plusMarker, "+");
                txtFile.Text = modelpath;
                int index = initPath.LastIndexOf("\\");
                if (index > 0)
                    initPath = initPath.Substring(0, index + 1);
                else
                    initPath = string.Empty;
            }
            else
                txtFile.Text = s;

            Cursor.Current = Cursors.WaitCursor;


            // Setup new Model for and initialize for readers
            string readerEngine = cbEngine.Items[cbEngine.SelectedIndex].ToString();
            // Same engine-change rule as in btnBrowse_Click: a model read with another engine is
            // dropped from _models before the new engine is set.
            if (_controller.currentModel != null)
            {
                if (_controller.currentModel.enginName != readerEngine)
                {
                    _controller._models.Remove(_controller.currentModel);
                    _controller.currentModel = null;
                }
            }
            
            _controller.setReaderEngine(readerEngine);
            
            _controller.initModel(s, oldGroups);

            bool createdModel = _controller.getModel(s, oldGroups);
            if (!createdModel)
            {
                // On failure the UI thread sleeps two seconds, with the wait cursor still set,
                // before the message is shown.
                Thread.Sleep(2000);
                MessageBox.Show("Can not read this file!"); 
            }
            else
            {
                Cursor.Current = Cursors.Default;


                if (_controller.currentModel == null) return;

                // The main group is reset to the file-name part of the displayed path.
                txtMainGroup.Text = Path.GetFileName(txtFile.Text);

                // Update SubGroup
                List<string> properties = _controller.currentModel.reader.ListProperties();
                cbxSubgroup.Items.Clear();
                cbxSubgroup.Items.Add(Model.GroupByObjType);
                for (int i = 0; i < properties.Count; i++)
                {
                    cbxSubgroup.Items.Add(properties[i]);
                }
                cbxSubgroup.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Checks the transform, stores the main group, transform and auto-scale on the current
        /// model, rebuilds the model's group list from the rows of listViewGroup, and closes with
        /// DialogResult.OK. Any check failure shows a message and returns with the dialog still
        /// open.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            // Check translation, rotation and scale are valid or not
            string sc = txtScale.Text.Trim();
            if (sc.Length == 0)
            {
                // Here an empty scale becomes zeros with four decimals, while btnBrowse_Click uses
                // three; both strings go through the same settransformParams check.
                sc = "0.0000,0.0000,0.0000";
            }
            string newTrans = txtOrigo.Text + "|" + sc + "|" + txtRotation.Text;

            int flg = 0;
            if (chkBox_AutoScale.Checked)
            {
                flg=_controller.settransformParams(newTrans + "|1");
            }
            else
            {
                flg=_controller.settransformParams(newTrans + "|0");
            }

            // The same return codes as in btnBrowse_Click: 0 is a general invalid number, and -1,
            // -2, -3 name origo, scale and rotation.
            if (flg == 0)
            {
                MessageBox.Show(Properties.Resources.InvalidNumber);
                return;
            }
            else if (flg == -1)
            {
                MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Origo"));
                return;
            }
            else if (flg == -2)
            {
                MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Scale"));
                return;
            }
            else if (flg == -3)
            {
                MessageBox.Show(Properties.Resources.InvalidNumber + ": " + _controller.getTranslation("Rotation"));
                return;
            }


            // The controller's MainGroup is set even when there is no current model.
            _controller.MainGroup = txtMainGroup.Text;

            if (_controller.currentModel != null)
            {
                // SetTransform gets the string without the |0 or |1 suffix. Any result other than
                // 1 aborts before the groups are touched.
                int rs = _controller.currentModel.SetTransform(newTrans);
                if (rs != 1)
                {
                    MessageBox.Show(Properties.Resources.InvalidNumber);
                    return;
                }

                _controller.currentModel.MainGroup = txtMainGroup.Text;
                _controller.currentModel.mAutoScale = chkBox_AutoScale.Checked;
            }

            // Any exception in this block is swallowed, including the one raised when there is no
            // current model, and the dialog still closes with OK.
            try
            {
                // Each group keeps the type it had.
                List<MgdPluginGroup> previous = new List<MgdPluginGroup>(_controller.currentModel.groups);
                _controller.currentModel.groups.Clear();
                int r = 1;
                // Only top-level rows become groups, in their list order; child rows are not read.
                for (int j = 0; j < listViewGroup.Items.Count; j++)
                {
                    TreeListViewItem item = listViewGroup.Items[j];

                    string groupName = item.SubItems[iGName].Text;
                    string materialName = item.SubItems[iGMaterial].Text;
                    bool selected = item.Checked;

                    MgdPluginGroup old = previous.Find(p => p.name == groupName);
                    // r is passed and then incremented, and it is incremented once more after a
                    // checked row. So checked, unchecked, checked rows get 1, 3 and 4, and r ends
                    // at 6.
                    MgdPluginGroup g = new MgdPluginGroup(groupName, materialName, CUT_MODE.NO_CUT, old != null ? old.type : GROUP_TYPE.SURFACE, selected, true, r++);
                    _controller.currentModel.groups.Add(g);
                    if (selected)
                        r++;
                }
            }
            catch (Exception)
            {
            }

            // Set before Close so a caller using ShowDialog receives OK.
            this.DialogResult = DialogResult.OK;
            this.Close();


        }

        /// <summary>
        /// Fills the list with sample data: four expanded top-level rows, each with ten children of
        /// random colour (each channel 0 to 254). Their swatches are then drawn by UpdateSubsColor.
        /// </summary>
        private void AddItems()
        {
            Random r = new Random();
            for (int i = 0; i < 4; i++)
            {
                TreeListViewItem Drive = new TreeListViewItem("Group " + Enum.GetName(typeof(Drives), i));
                Drive.Expand();
                Drive.SubItems.Add(Enum.GetName(typeof(DrivesDescr), i) + " group");
                listViewGroup.Items.Add(Drive);
                for (int j = 0; j < 10; j++)
                {
                    TreeListViewItem Folder = new TreeListViewItem("Content " + j.ToString());
                    Folder.mColor = Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));
                    Drive.Items.Add(Folder);
                }
            }
            UpdateSubsColor();
        }

        /// <summary>
        /// Maps each colour to the index of its 10×10 swatch in listViewGroup.SmallImageList, so a
        /// colour is added to the image list only once.
        /// </summary>
        Dictionary<Color, int> dicColor = new Dictionary<Color, int>();

        /// <summary>
        /// Returns the cached image index for the colour, or -1 when no swatch exists yet.
        /// </summary>
        private int FindImage(Color c)
        {
            if (dicColor.ContainsKey(c))
                return dicColor[c];
            else
                return -1;
        }

        /// <summary>
        /// For every child row whose colour is not white, writes the colour name and swatch into
        /// subitem 1 of the native row. The row number is parent Index + j + 1, which assumes the
        /// children sit directly below their parent: a parent at row 4 puts its third child (j = 2)
        /// at row 7.
        /// </summary>
        public void UpdateSubsColor()
        {
            for (int i = 0; i < listViewGroup.Items.Count; i++)
            {
                for (int j = 0; j < listViewGroup.Items[i].Items.Count; j++)
                {
                    if (listViewGroup.Items[i].Items[j].mColor != Color.White)
                    {
                        OAKListView.LV_ITEM item = new OAKListView.LV_ITEM();
                        item.iItem = listViewGroup.Items[i].Index + j + 1;
                        item.iSubItem = 1;
                        item.pszText = listViewGroup.Items[i].Items[j].mColor.Name;
                        item.mask = LVIF_IMAGE | LVIF_TEXT;

                        int iIndex = FindImage(listViewGroup.Items[i].Items[j].mColor);
                        if (iIndex == -1)
                        {
                            // Builds a solid 10×10 bitmap of the colour. Width and height are
                            // equal, so every pixel is set whatever order the SetPixel arguments
                            // are given in.
                            Bitmap bp = new Bitmap(10, 10);
                            for (int y = 0; y < bp.Height; ++y)
                            {
                                for (int x = 0; x < bp.Width; ++x)
                                    bp.SetPixel(y, x, listViewGroup.Items[i].Items[j].mColor);

                            }
                            listViewGroup.SmallImageList.Images.Add(bp);
                            // The new image is last in the list, so its index is Count - 1. It is
                            // cached so later rows of the same colour reuse it.
                            iIndex = listViewGroup.SmallImageList.Images.Count - 1;
                            dicColor.Add(listViewGroup.Items[i].Items[j].mColor, iIndex);
                        }
                        item.iImage = iIndex;
                        // Sent straight to the native control, so the text and image appear
                        // without going through TreeListViewItem.SubItems.
                        OAKListView.SendMessage(listViewGroup.Handle, LVM_SETITEM, 0, ref item);
                    }
                }
            }
        }

        /// <summary>
        /// Writes item's colour name and swatch into subitem iGSelected of the native row given by
        /// the caller, adding a swatch to the image list when the colour is new.
        /// </summary>
        public void UpdateSubsColor(TreeListViewItem item, int row)
        {
            OAKListView.LV_ITEM theItem = new OAKListView.LV_ITEM();

            theItem.iItem = row;
            theItem.iSubItem = iGSelected;
            theItem.pszText = item.mColor.Name;
            theItem.mask = LVIF_IMAGE | LVIF_TEXT;

            int iIndex = FindImage(item.mColor);
            if (iIndex == -1)
            {
                Bitmap bp = new Bitmap(10, 10);

                for (int y = 0; y < bp.Height; ++y)
                {
                    for (int x = 0; x < bp.Width; ++x)
                        bp.SetPixel(y, x, item.mColor);

                }
                listViewGroup.SmallImageList.Images.Add(bp);
                iIndex = listViewGroup.SmallImageList.Images.Count - 1;
                dicColor.Add(item.mColor, iIndex);
            }
            theItem.iImage = iIndex;
            OAKListView.SendMessage(listViewGroup.Handle, LVM_SETITEM, 0, ref theItem);
        }

        /// <summary>
        /// Searches all groups for the item and updates the swatch of each of its children.
        /// </summary>
        public void UpdateSubsColor(TreeListViewItem item)
        {
            // The comparison with item sits inside the child loop, so only the matching parent's
            // children are written. Unlike the parameterless overload, white children are included
            // and the target is subitem iGSelected rather than 1.
            for (int i = 0; i < listViewGroup.Items.Count; i++)
            {
                for (int j = 0; j < listViewGroup.Items[i].Items.Count; j++)
                {
                    if (listViewGroup.Items[i] == item)
                    {
                        OAKListView.LV_ITEM theItem = new OAKListView.LV_ITEM();

                        theItem.iItem = listViewGroup.Items[i].Index + j + 1;
                        theItem.iSubItem = iGSelected;
                        theItem.pszText = listViewGroup.Items[i].Items[j].mColor.Name;
                        theItem.mask = LVIF_IMAGE | LVIF_TEXT;

                        int iIndex = FindImage(listViewGroup.Items[i].Items[j].mColor);
                        if (iIndex == -1)
                        {
                            Bitmap bp = new Bitmap(10, 10);

                            for (int y = 0; y < bp.Height; ++y)
                            {
                                for (int x = 0; x < bp.Width; ++x)
                                    bp.SetPixel(y, x, listViewGroup.Items[i].Items[j].mColor);

                            }
                            listViewGroup.SmallImageList.Images.Add(bp);
                            iIndex = listViewGroup.SmallImageList.Images.Count - 1;
                            dicColor.Add(listViewGroup.Items[i].Items[j].mColor, iIndex);
                        }
                        theItem.iImage = iIndex;
                        OAKListView.SendMessage(listViewGroup.Handle, LVM_SETITEM, 0, ref theItem);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a model by the clicked row's name and, if one is found, shows its main group
        /// and rebuilds the sub-group list. Selecting index 0 raises
        /// cbxSubgroup_SelectedIndexChanged, which acts on controller.currentModel, not on the
        /// model found here.
        /// </summary>
        private void LoadGroup(string gname)
        {
            Model model = _controller.FindModel(gname);
            if (model == null) return;

            List<string> properties = model.reader.ListProperties();
            txtMainGroup.Text = model.MainGroup;

            cbxSubgroup.Items.Clear();
            cbxSubgroup.Items.Add(Model.GroupByObjType);
            for (int i = 0; i < properties.Count; i++)
                cbxSubgroup.Items.Add(properties[i]);

            cbxSubgroup.SelectedIndex = 0;
        }

        /// <summary>
        /// The combo is owner-drawn, so every entry is painted here. Index 0, the object-type
        /// grouping, is drawn bold, and the bold Font made for it is disposed after drawing.
        /// e.Index is -1 when there is no item to draw.
        /// </summary>
        private void cbxSubgroup_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1) return;
            ComboBox cmb = (ComboBox)sender;
            using (SolidBrush sb = new SolidBrush(e.ForeColor))
            {
                Font f = e.Font;
                if (e.Index == 0)
                    f = new Font(f, FontStyle.Bold);
                e.DrawBackground();
                e.Graphics.DrawString(
                    cmb.Items[e.Index].ToString(),
                    f, sb, e.Bounds);
                if (f != e.Font)
                    f.Dispose();
                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// Writes matName into the material subitem of the first selected row, after checking with
        /// FindStringExact (which ignores case) that it is a dropdown entry. Returns false only for
        /// an unknown name; any exception, such as no row being selected, is shown in a message box
        /// and the method still returns true.
        /// </summary>
        public bool UpdateMaterial(string matName)
        {
            try
            {
                int index = cbxMaterials.FindStringExact(matName);
                if (index == -1)
                {
                    MessageBox.Show("Material :" + matName + " is not in the Material list");
                    return false;
                }
                listViewGroup.SelectedItems[0].SubItems[iGMaterial].Text = matName;
                cbxMaterials.Visible = false;
                listViewGroup.Focus();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return true;
        }

        private void cbxMaterials_KeyUp(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Leaving the editor hides it without writing anything back; only a selection change or
        /// UpdateMaterial changes the row.
        /// </summary>
        private void cbxMaterials_Leave(object sender, EventArgs e)
        {
            cbxMaterials.Visible = false;
            listViewGroup.Focus();
        }

        /// <summary>
        /// Any engine change, including the ones NewUI_Load and btnReload_Click make in code,
        /// clears the current model's isRead flag.
        /// </summary>
        private void cbEngine_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_controller.currentModel == null) return;
            _controller.currentModel.reader.isRead = false;            
        }

        /// <summary>
        /// Copies the picked entry into the material subitem of the first selected row, then hides
        /// the editor. listViewGroup_MouseUp shows the editor only when exactly one row is
        /// selected.
        /// </summary>
        private void cbxMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbxMaterials.SelectedIndex != -1)
            {
                listViewGroup.SelectedItems[0].SubItems[iGMaterial].Text = cbxMaterials.Items[cbxMaterials.SelectedIndex].ToString();
            }
            cbxMaterials.Visible = false;
            listViewGroup.Focus();
        }

        /// <summary>
        /// Index 0 always means GroupByObjType, whatever text it shows; any other index uses the
        /// entry's text. The model then sorts its groups and the list view is rebuilt from them, so
        /// a current model is required here.
        /// </summary>
        private void cbxSubgroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbxSubgroup.SelectedIndex == 0)
            {
                _controller.currentModel.GroupBy = Model.GroupByObjType;
            }
            else
            {
                _controller.currentModel.GroupBy = cbxSubgroup.Items[cbxSubgroup.SelectedIndex].ToString();
            }
            _controller.currentModel.SortGroup();
            UpdateItemsByGroup();
        }

        /// <summary>
        /// Refills the material dropdown, then replaces all rows with one top-level row per model
        /// group. Each row gets the group name, a check state from group.selected and the material
        /// as subitem 1; btnImport_Click later reads these rows back in the same order.
        /// </summary>
        private void UpdateItemsByGroup()
        {
            // Fill combobox with existing material Names
            cbxMaterials.Items.Clear();
            foreach (string matpair in _controller.materialList)
            {
                cbxMaterials.Items.Add(matpair);
            }

            listViewGroup.Items.Clear();

            for (int i = 0; i < _controller.currentModel.groups.Count; i++)
            {
                MgdPluginGroup group = _controller.currentModel.groups[i];
                TreeListViewItem groupItem = new TreeListViewItem(group.name);
                groupItem.Checked = group.selected;
                listViewGroup.Items.Add(groupItem);
                groupItem.SubItems.Add(group.materialName);
            }
        }

        private void listViewGroup_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            MessageBox.Show("dgsdg");
        }

        /// <summary>
        /// Maps the release point to a row and column with HitTest. Column 0 on a top-level row
        /// loads that group's settings, column 1 opens the material editor, and column 2 does
        /// nothing. Nothing happens unless exactly one row is selected.
        /// </summary>
        private void listViewGroup_MouseUp(object sender, MouseEventArgs e)
        {
            Point point = new Point(e.X, e.Y);
            int row;
            int column;
            Rectangle r = new Rectangle();
            if (HitTest(point, out row, out column, ref r))
            {
                if (listViewGroup.SelectedItems.Count != 1) return;
                switch (column)
                {
                    case 0: // Show Hide
                        if (listViewGroup.SelectedItems[0].Parent == null)
                        {
                            LoadGroup(listViewGroup.SelectedItems[0].Text);
                        }
                        break;
                    case 2: // material bitmap
                        break;
                    case 1: // material
                        if (listViewGroup.SelectedItems[0].SubItems.Count > 1)
                        {
                            // r is in listViewGroup client coordinates, so it is converted to
                            // screen and then to form coordinates before the combo box, a child of
                            // the form, is laid over the cell at the cell's size.
                            Point p2 = this.listViewGroup.PointToScreen(new Point(r.Left, r.Top));
                            p2 = this.PointToClient(p2);
                            // Pre-fills the editor with the current material, so leaving without
                            // choosing keeps that material.
                            cbxMaterials.Text = listViewGroup.SelectedItems[0].SubItems[iGMaterial].Text;
                            cbxMaterials.Visible = true;
                            cbxMaterials.SetBounds(p2.X, p2.Y, r.Width, r.Height);
                            cbxMaterials.BringToFront();

                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the cursor position in screen coordinates, converted through POINT's implicit
        /// operator.
        /// </summary>
        public static Point GetCursorPosition()
        {
            POINT lpPoint;
            GetCursorPos(out lpPoint);
            return lpPoint;
        }

        private void listViewGroup_BeforeExpand(object sender, TreeListViewCancelEventArgs e)
        {

        }

        private void listViewGroup_AfterExpand(object sender, TreeListViewEventArgs e)
        {
            // Redraws the swatches of the expanded row's children, since their native rows only
            // exist once the row is open.
            UpdateSubsColor(e.Item);
        }

        private void listViewGroup_BeforeCollapse(object sender, TreeListViewCancelEventArgs e)
        {

        }

        private void listViewGroup_BeforeLabelEdit(object sender, TreeListViewBeforeLabelEditEventArgs e)
        {
            // Rows whose ImageIndex is not 1 or 2 can only be edited in column 0. For column 1, a
            // combo box with three fixed values becomes the editor.
            if (e.Item.ImageIndex < 1 || e.Item.ImageIndex > 2)
                e.ColumnIndex = 0;

            if (e.ColumnIndex == 1) // Edit
            {
                ComboBox cbx = new ComboBox();
                cbx.Items.AddRange(new string[] { "New value 1", "New value 2", "New value 3" });
                e.Editor = cbx;
            }
        }


        /// <summary>
        /// Determines what the current location of the cursor is in comparison to the ListView control and modifies the rectangle accordingly
        /// </summary>
        /// <param name="hitPoint">The starting positioning of the cursor</param>
        /// <param name="row">integer with default -1</param>
        /// <param name="column">integer with default -1</param>
        /// <param name="r">a System.Drawing.Rectangle the function will define</param>
        /// <returns>a bool indicating whether the function was successful</returns>
        private bool HitTest(Point hitPoint, out int row, out int column, ref Rectangle r)
        {
            bool success = false;
            row = column = -1;
            RECT area;
            // GetItemAt finds the row under the point. With no row there, or a single column, the
            // method returns false with row and column left at -1.
            ListViewItem item = listViewGroup.GetItemAt(hitPoint.X, hitPoint.Y);
            if (item != null && listViewGroup.Columns.Count > 1)
            {
                // AllowColumnReorder is set true for listViewGroup in InitializeComponent, so this
                // branch is the one normally taken; it maps display positions through the column
                // order array.
                if (listViewGroup.AllowColumnReorder)
                {
                    //Get the column order and the number of columns.
                    int[] colOrder = new int[listViewGroup.Columns.Count];
                    // LVM_GETCOLUMNORDERARRAY fills colOrder so that colOrder[i] is the column
                    // shown at display position i; with no reordering it is {0, 1, 2}. A zero
                    // result skips the lookup, and the method returns false.
                    if (SendMessage(listViewGroup.Handle, LVM_GETCOLUMNORDERARRAY,
                       listViewGroup.Columns.Count, colOrder) != 0)
                    {
                        RECT[] boundsAccessor = new RECT[listViewGroup.Columns.Count]; //Array to hold the Left property of each column.
                        // Display position 0 is skipped. Bounds are fetched for positions 1 and
                        // up, each stored in the slot of the column shown there, with top set to
                        // the position and left to 0 as input to LVM_GETSUBITEMRECT.
                        for (int i = 1; i < listViewGroup.Columns.Count; i++)
                        {
                            //Get the bounds for the each subitem and store its Left and Right properties within 'rect'.
                            //Using 'left' as a 'placeholder', Column order specifies the number of the subitem to be retrieved; but, for '0' to be recognized as a valid number, its set equal to 'left'.
                            boundsAccessor[colOrder[i]].top = i;
                            boundsAccessor[colOrder[i]].left = 0;
                            SendMessage(listViewGroup.Handle, LVM_GETSUBITEMRECT,
                               item.Index, ref boundsAccessor[colOrder[i]]);
                        }
                        // iOrder ends as the display position of column 0, or colOrder.Length if
                        // column 0 is not found.
                        int iOrder = 0;
                        for (; iOrder < colOrder.Length; iOrder++)
                            if (colOrder[iOrder] == 0) break;

                        // When column 0 is not first, slot iOrder is placed right after slot
                        // iOrder - 1 with Columns[0].Width. When it is first, slot 0 ends at slot
                        // 1's left edge with that width: with widths 174, 227 and 73 and no
                        // scrolling, slot 0 covers 0 to 174. Its top and bottom stay 0, so r has
                        // zero height.
                        if (iOrder > 0)
                        {
                            boundsAccessor[iOrder].left = boundsAccessor[iOrder - 1].right;
                            boundsAccessor[iOrder].right = boundsAccessor[iOrder].left + listViewGroup.Columns[0].Width;
                        }
                        else
                        {
                            boundsAccessor[0].left = boundsAccessor[1].left - listViewGroup.Columns[0].Width;
                            boundsAccessor[0].right = boundsAccessor[1].left;
                        }
                        // Slots are scanned in index order and the first whose left-to-right range
                        // contains x wins. Edges count for both neighbours, so x = 174 in the
                        // example gives column colOrder[0] = 0; x = 200 gives column 1 with r
                        // spanning 174 to 401.
                        for (int offset = 0; offset < boundsAccessor.Length; offset++)
                        {
                            if (hitPoint.X >= boundsAccessor[offset].left & hitPoint.X <= boundsAccessor[offset].right)
                            {
                                row = item.Index;
                                column = colOrder[offset];
                                success = true;
                                r = new Rectangle(boundsAccessor[offset].left,
                                    boundsAccessor[offset].top,
                                    boundsAccessor[offset].right - boundsAccessor[offset].left,
                                    boundsAccessor[offset].bottom - boundsAccessor[offset].top);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without reordering, subitems 1 to Count - 1 are queried in turn, and a point
                    // left of subitem 1 counts as column 0. In that case r holds subitem 1's
                    // rectangle, not column 0's.
                    for (int offset = 1; offset <= listViewGroup.Columns.Count - 1; offset++)
                    {
                        area = new RECT();
                        area.top = offset;
                        area.left = 0;
                        if (SendMessage(listViewGroup.Handle, LVM_GETSUBITEMRECT, item.Index, ref area) != 0)
                        {
                            r = new Rectangle(area.left, area.top, area.right - area.left, area.bottom - area.top);
                            // Find the region of the Tree indent
                            if (hitPoint.X < area.left)
                            {
                                //Did not hit any subitems because the point is on the treeview indent.
                                row = item.Index;
                                column = 0;
                                success = true;
                                break;
                            }
                            else if (hitPoint.X >= area.left & hitPoint.X <= area.right)
                            {
                                row = item.Index;
                                column = offset;
                                success = true;
                                break;
                            }
                        }
                    }
                }
            }
            return success;
        }
    }
}
