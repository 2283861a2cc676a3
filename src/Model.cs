/*
 * Holds one IFC file's loaded contents and hands them to a caller one item at a time, keeping the
 * user's group settings between loads. The constructor stores the path and creates a Reader when
 * the file exists. readItems passes the transform parsed by SetTransform to that reader, has it
 * parse the file, registers new colours as controller materials, and then rebuilds the group list
 * through SortGroup and createGroups. initModel rewinds the private cursors, and the getNext
 * methods then advance them through the reader's surfaces, breaklines, structures and attribute
 * lists, filtered by selected groups. getNextInfo records per-surface info numbers that
 * getNextMesh and getNextSurface read back, and getCutMode and _phase decide how surfaces are
 * handed out in each pass.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using PluginReader;
using System.Drawing;
using System.Globalization;

namespace IController
{
    public class Model
    {
        #region public private variables

        /// <summary>
        /// Static, so this one slot is shared by every Model instance; it starts out null.
        /// </summary>
        public static Model currentModel = null;
        /// <summary>
        /// Read only by GetGroupIndex; while it is null, every group reports group index 1.
        /// </summary>
        public IFCConfiguration currentConfig;
        /// <summary>
        /// The static GroupByObjType is initialised before any instance exists, so a new Model
        /// starts grouping by object type. SortGroup treats an empty value the same way and passes
        /// any other value to the reader as a property name.
        /// </summary>
        public string GroupBy = GroupByObjType;
        public static string GroupByObjType = "Object Type";
        /// <summary>
        /// Static and shared by all instances.
        /// </summary>
        public static List<MgdPluginGroup> globalGroups = new List<MgdPluginGroup>();
        /// <summary>
        /// Engine name handed to Reader.ReadIFCFile by readItems.
        /// </summary>
        public string enginName = "IFCENGINE";

        public string MainGroup = string.Empty;
        /// <summary>
        /// Passed to ReadIFCFile together with enginName.
        /// </summary>
        public Boolean mAutoScale = false;
        /// <summary>
        /// Identity transform by default. SetTransform overwrites these arrays and readItems copies
        /// them into the reader as C3dPoint3d values.
        /// </summary>
        public double[] mPosition = { 0, 0, 0 };
        public double[] mScale = { 1, 1, 1 };
        /// <summary>
        /// After SetTransform this holds radians, not the degrees found in the input text.
        /// </summary>
        public double[] mRotation = { 0, 0, 0 };

        /// <summary>
        /// Pass counter: 0 on the first pass of getNextSurface, then raised by it. getCutMode picks
        /// different cut modes for phase 0 and later phases.
        /// </summary>
        private int _phase = 0;
        private int _groupIndex = 0;
        private int _surfaceIndex = 0;
        private int _breaklineIndex = 0;
        private int _alignmentLineIndex = 0;
        private int _pipeIndex = 0;
        private int _structIndex = 0;
        private int _meshIndex = 0;
        /// <summary>
        /// Info numbers start at 1, and initModel resets the counter to 1 rather than 0, so the
        /// first surface handed out by getNextInfo gets info number 1.
        /// </summary>
        private int _infoIndex = 1;
        /// <summary>
        /// Cursor into reader.surfaces for getNextInfo, which also writes it as the key into
        /// _surfaceInfos.
        /// </summary>
        private int _surfaceInfoIndex = 0;
        private int _breaklineInfoIndex = 0;
        private int _alignmentInfoIndex = 0;
        private int _alignmentLineInfoIndex = 0;
        private int _pipeInfoIndex = 0;
        private int _structInfoIndex = 0;

        /// <summary>
        /// Start position for the next FindIndex over _groups in getNextSurface.
        /// </summary>
        private int _surfaceGroupIndex = 0;
        private int _corridorGroupIndex = 0;
        /// <summary>
        /// Despite the name, getNextBreakline uses this as a position in reader.surfaces, paired
        /// with _breaklineIndex for the breakline within that surface.
        /// </summary>
        private int _breaklineGroupIndex = 0;
        private int _alignmentGroupIndex = 0;

        private string _filePath = string.Empty;
        private bool _fileMissing = false;

        private int _attributeTypeIndex = 0;
        private int _attributeValueIndex = 0;

        /// <summary>
        /// Current group list, rebuilt by createGroups from _oldGroups and the reader's contents.
        /// The getNext methods filter items by the selected groups in here.
        /// </summary>
        public List<MgdPluginGroup> _groups = new List<MgdPluginGroup>();
        /// <summary>
        /// Remembers every group seen so far, with its material, cut mode, selection and
        /// allowModify flag, so createGroups can restore these after a re-sort or reload. CleanData
        /// empties it.
        /// </summary>
        private List<MgdPluginGroup> _oldGroups = new List<MgdPluginGroup>();

        /// <summary>
        /// Maps a surface's position in reader.surfaces to the info number getNextInfo gave it.
        /// </summary>
        private Dictionary<int, int> _surfaceInfos = new Dictionary<int, int>();

        /// <summary>
        /// Keyed by a breakline's position within its surface, as read by getNextBreakline.
        /// </summary>
        private Dictionary<int, int> _breaklineInfos = new Dictionary<int, int>();

        private Dictionary<int, Dictionary<int, int>> _alignmentInfos = new Dictionary<int, Dictionary<int, int>>();

        private Dictionary<int, int> _alignmentLineInfos = new Dictionary<int, int>();

        private Dictionary<int, int> _pipeInfos = new Dictionary<int, int>();

        /// <summary>
        /// Keyed by a structure's position in reader.structs, as read by getNextStruct.
        /// </summary>
        private Dictionary<int, int> _structInfos = new Dictionary<int, int>();

        /// <summary>
        /// Stays null when the constructor finds no file; readItems creates the reader on demand.
        /// </summary>
        private Reader _reader = null;

        /// <summary>
        /// Gets or sets the reader.
        /// </summary>
        /// <value>The reader.</value>
        public Reader reader
        {
            get { return _reader; }
            set { _reader = value; }
        }

        /// <summary>
        /// Its OnReaderEventMessage handler is attached to every Reader this class creates, and its
        /// mats, materialList and translations are used for materials and info text.
        /// </summary>
        private IFCController _controller = null;

        /// <summary>
        /// Returns the same stored path as the filePath property.
        /// </summary>
        public string GetCurrentModelName()
        {
            return _filePath;
        }

        /// <summary>
        /// Is Numeric 
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="retNum"></param>
        /// <returns></returns>
        public static bool IsNumeric(object expression, out double retNum)
        {
            bool isNum;
            string number = System.Convert.ToString(expression);

            // convert , to .
            number = number.Replace(",", ".");

            // parse as double using the "invariant" culture
            isNum = Double.TryParse(number,
                          NumberStyles.Any,
                          CultureInfo.InvariantCulture,
                          out retNum);
            return isNum;
        }

        /// <summary>
        /// delim:";"
        /// "0;0;0|0;0;0|0;0,-0.57"
        /// </summary>
        /// <param name="trans"></param>
        /// <returns></returns>
        public int SetTransform(string trans)
        {
            // Accumulates with &= across components, so one failed component makes the whole
            // section fail.
            Boolean _return = true;
            try
            {
                string[] fields = trans.Split('|');
                string[] values;
                // Any other field count leaves all three arrays unchanged and still returns 1.
                if (fields.Length == 3)
                {
                    // Position-matrix
                    if (fields[0].Contains(";"))
                        values = fields[0].Split(';');
                    else values = fields[0].Split(',');
                    // A field with fewer than three components is skipped silently and keeps its
                    // previous values.
                    if (values.Length >= 3)
                    {
                        // The out argument writes straight into the array slot, so a component
                        // that fails to parse is left at 0.
                        _return &= IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."), out mPosition[0]);
                        _return &= IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."), out mPosition[1]);
                        _return &= IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."), out mPosition[2]);
                        // Returning here leaves scale and rotation untouched, while the position
                        // components parsed so far stay overwritten.
                        if (!_return) return -1;
                    }

                    // Scale-matrix
                    if (fields[1].Contains(";"))
                        values = fields[1].Split(';');
                    else values = fields[1].Split(',');
                    if (values.Length >= 3)
                    {
                        _return &= IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."), out mScale[0]);
                        _return &= IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."), out mScale[1]);
                        _return &= IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."), out mScale[2]);
                        // A bad scale is reset to the identity (1,1,1) rather than left
                        // half-parsed.
                        if (!_return)
                        {
                            mScale[0] = 1;
                            mScale[1] = 1;
                            mScale[2] = 1;
                            return -2;
                        }
                    }

                    // Rotation-matrix
                    if (fields[2].Contains(";"))
                        values = fields[2].Split(';');
                    else values = fields[2].Split(',');
                    if (values.Length >= 3)
                    {
                        _return &= IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."), out mRotation[0]);
                        _return &= IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."), out mRotation[1]);
                        _return &= IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."), out mRotation[2]);
                        // Degrees to radians, done before the failure check; for example, 90
                        // becomes π/2 ≈ 1.5708 and 180 becomes π.
                        mRotation[0] = mRotation[0] * Math.PI / 180;
                        mRotation[1] = mRotation[1] * Math.PI / 180;
                        mRotation[2] = mRotation[2] * Math.PI / 180;
                        if (!_return) return -3;
                    }
                }
            }
            catch (Exception)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Keyed by colour name and filled by readItems. Entries build up across reads, and
        /// CleanData does not clear them.
        /// </summary>
        public Dictionary<string, UserMaterial> listUserMaterial = new Dictionary<string, UserMaterial>();
        public bool createGroupByColor = false;

        /// <summary>
        /// Has the reader reorder its data by object type or by the property named in GroupBy, then
        /// rebuilds _groups. This method has no try/catch, so a null reader throws to the caller.
        /// </summary>
        public void SortGroup()
        {
            if (GroupBy.Length < 1)
                GroupBy = GroupByObjType;

            if (GroupBy == GroupByObjType)
            {
                reader.SortGroupByObjectType();
            }
            else
            {
                reader.SortGroupByProperties(GroupBy);
            }
            createGroups();
        }


        public bool bModelIsInitialized = false;


        #region properties

        /// <summary>
        /// Gets or sets the phase.
        /// </summary>
        /// <value>The phase.</value>
        public int phase
        {
            get { return _phase; }
            set { _phase = value; }
        }

        /// <summary>
        /// Gets or sets the index of the group.
        /// </summary>
        /// <value>The index of the group.</value>
        public int groupIndex
        {
            get { return _groupIndex; }
            set { _groupIndex = value; }
        }
        /// <summary>
        /// Gets or sets the index of the surface.
        /// </summary>
        /// <value>The index of the surface.</value>
        public int surfaceIndex
        {
            get { return _surfaceIndex; }
            set { _surfaceIndex = value; }
        }
        /// <summary>
        /// Gets or sets the index of the breakline.
        /// </summary>
        /// <value>The index of the breakline.</value>
        public int breaklineIndex
        {
            get { return _breaklineIndex; }
            set { _breaklineIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the alignment line.
        /// </summary>
        /// <value>The index of the alignment line.</value>
        public int alignmentLineIndex
        {
            get { return _alignmentLineIndex; }
            set { _alignmentLineIndex = value; }
        }

        public int pipeIndex
        {
            get { return _pipeIndex; }
            set { _pipeIndex = value; }
        }

        public int structIndex
        {
            get { return _structIndex; }
            set { _structIndex = value; }
        }

        public int meshIndex
        {
            get { return _meshIndex; }
            set { _meshIndex = value; }
        }

        public int infoIndex
        {
            get { return _infoIndex; }
            set { _infoIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the surface info.
        /// </summary>
        /// <value>The index of the surface info.</value>
        public int surfaceInfoIndex
        {
            get { return _surfaceInfoIndex; }
            set { _surfaceInfoIndex = value; }
        }
        /// <summary>
        /// Gets or sets the index of the breakline info.
        /// </summary>
        /// <value>The index of the breakline info.</value>
        public int breaklineInfoIndex
        {
            get { return _breaklineInfoIndex; }
            set { _breaklineInfoIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the alignment info.
        /// </summary>
        /// <value>The index of the alignment info.</value>
        public int alignmentInfoIndex
        {
            get { return _alignmentInfoIndex; }
            set { _alignmentInfoIndex = value; }
        }

        /// <summary>
        /// Gets or sets the index of the alignment line info.
        /// </summary>
        /// <value>The index of the alignment line info.</value>
        public int alignmentLineInfoIndex
        {
            get { return _alignmentLineInfoIndex; }
            set { _alignmentLineInfoIndex = value; }
        }

        public int pipeInfoIndex
        {
            get { return _pipeInfoIndex; }
            set { _pipeInfoIndex = value; }
        }

        public int structInfoIndex
        {
            get { return _structInfoIndex; }
            set { _structInfoIndex = value; }
        }

        public int surfaceGroupIndex
        {
            get { return _surfaceGroupIndex; }
            set { _surfaceGroupIndex = value; }
        }

        public int corridorGroupIndex
        {
            get { return _corridorGroupIndex; }
            set { _corridorGroupIndex = value; }
        }

        public int breaklineGroupIndex
        {
            get { return _breaklineGroupIndex; }
            set { _breaklineGroupIndex = value; }
        }

        /// <summary>
        /// Backed by _alignmentGroupIndex; the property name and the field name differ.
        /// </summary>
        public int alignmentLineGroupIndex
        {
            get { return _alignmentGroupIndex; }
            set { _alignmentGroupIndex = value; }
        }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string filePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// Gets or sets the file missing.
        /// </summary>
        /// <value>The file missing.</value>
        public bool fileMissing
        {
            get { return _fileMissing; }
            set { _fileMissing = value; }
        }

        public int attributeTypeIndex
        {
            get { return _attributeTypeIndex; }
            set { _attributeTypeIndex = value; }
        }

        public int attributeValueIndex
        {
            get { return _attributeValueIndex; }
            set { _attributeValueIndex = value; }
        }

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public List<MgdPluginGroup> groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        /// <summary>
        /// Gets or sets the previous groups.
        /// </summary>
        /// <value>The previous groups.</value>
        public List<MgdPluginGroup> oldGroups
        {
            get { return _oldGroups; }
            set { _oldGroups = value; }
        }

        #endregion

        #endregion



        /// <summary>
        /// Initializes a new instance of the <see cref="Model"/> class.
        /// </summary>
        /// <param name="FilePath">The file path.</param>
        /// <param name="Controller">The controller.</param>
        public Model(string FilePath, IFCController Controller)
        {
            // Errors are shown in a message box and not rethrown, so a model can come out of here
            // without a reader or controller even though the constructor returned.
            try
            {
                _controller = Controller;
                _filePath = FilePath;

                //check if ifc files exists...
                if (File.Exists(FilePath))
                {
                    // Only an existing file gets a Reader here. Otherwise fileMissing is set, and
                    // readItems will create the reader later and then fail its own existence
                    // check.
                    _reader = new Reader(_filePath);
                    _reader.OnReaderEventMessage += new Reader.readerEventMessage(_controller.OnReaderEventMessage);
                    fileMissing = false;
                }
                else
                    fileMissing = true;
            }
            catch (Exception ex)
            {                
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Empties every info map and both group lists, including the saved _oldGroups settings,
        /// and lets the reader free its data. The cursor counters are not reset here; initModel
        /// does that.
        /// </summary>
        public void CleanData()
        {
            _structInfos.Clear();
            _breaklineInfos.Clear();
            _alignmentInfos.Clear();
            _pipeInfos.Clear();
            _surfaceInfos.Clear();
            _alignmentLineInfos.Clear();
            _groups.Clear();
            _oldGroups.Clear();

            if (_reader != null)
            {
                _reader.CleanData();
            }
        }

        /// <summary>
        /// Runs CleanData when the object is collected, so the reader's data is released even if no
        /// one called CleanData.
        /// </summary>
        ~Model()
        {
            CleanData();
        }

        /// <summary>
        /// Reads the items.
        /// </summary>
        /// <returns></returns>
        public bool readItems()
        {
            // The steps run in order: ensure a reader exists, hand it the transform, Init, check
            // the file, parse, register materials, then build groups. Any false return stops the
            // sequence before the groups are rebuilt.
            try
            {
                if (_reader == null)
                {
                    _reader = new Reader(_filePath);
                    _reader.OnReaderEventMessage += new Reader.readerEventMessage(_controller.OnReaderEventMessage);
                }

                // The transform is copied into the reader before it reads the file, so
                // SetTransform has to be called before readItems for its values to be used.
                _reader.mPosition = new C3dPoint3d(mPosition[0], mPosition[1], mPosition[2]);
                _reader.mRotation = new C3dPoint3d(mRotation[0], mRotation[1], mRotation[2]);
                _reader.mScale = new C3dPoint3d(mScale[0], mScale[1], mScale[2]);

                if (!_reader.Init())
                    return false;

                // Checks the reader's own path field, while the log message names this model's
                // _filePath.
                if (!File.Exists(_reader._filePath))
                {
                    reader.LogError("Missing file: " + _filePath);
                    return false;
                }

                if (!_reader.ReadIFCFile(enginName, mAutoScale))
                    return false;

                #region Create User Material (color)

                // A colour name that is already known keeps the colour it was first registered
                // with; later colours under the same name are ignored.
                foreach (KeyValuePair<string, VMColor> color in _reader.newcolors)
                {
                    if (!listUserMaterial.ContainsKey(color.Key))
                    {
                        UserMaterial userColor = new UserMaterial();
                        userColor.name = color.Key;
                        userColor.color = color.Value;
                        listUserMaterial.Add(color.Key, userColor);
                    }
                }

                foreach (KeyValuePair<string, UserMaterial> color in listUserMaterial)
                {
                    // A material is added only when its name is in neither controller.mats nor
                    // controller.materialList. Its index is the list count before the add, so with
                    // three materials present the new one gets index 3.
                    if (_controller.mats.FindIndex(m => m.name == color.Key) == -1 && _controller.materialList.FindIndex(m => m == color.Key) == -1)
                    {
                        MgdPluginMaterial mgdMat = new MgdPluginMaterial();
                        mgdMat.color = color.Value.color;
                        mgdMat.name = color.Key;
                        mgdMat.index = _controller.mats.Count;
                        _controller.mats.Add(mgdMat);
                    }
                }
                #endregion


                // Builds groups only after parsing, because createGroups looks up surfaces and
                // pipe networks in the freshly read reader.
                SortGroup();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Inits the model.
        /// </summary>
        public void initModel(bool bReadData)
        {
            // Rewinds every surface, mesh, breakline, pipe, structure and group cursor, so each
            // getNext method starts again from the first item. The attribute cursors and
            // _alignmentLineInfoIndex are not touched, so getNextAttribute and
            // getNextAttributeType carry on from where they stopped.
            try
            {
                _groupIndex = 0;
                _pipeIndex = 0;
                _structIndex = 0;
                _meshIndex = 0;
                _surfaceIndex = 0;
                _breaklineIndex = 0;
                _alignmentLineIndex = 0;
                _infoIndex = 1;
                _surfaceInfoIndex = 0;
                _alignmentInfoIndex = 0;
                _breaklineInfoIndex = 0;
                _pipeInfoIndex = 0;
                _structInfoIndex = 0;

                _corridorGroupIndex = 0;
                _surfaceGroupIndex = 0;
                _breaklineGroupIndex = 0;
                _alignmentGroupIndex = 0;

                _surfaceInfos.Clear();
                _breaklineInfos.Clear();
                _alignmentInfos.Clear();
                _alignmentLineInfos.Clear();
                _pipeInfos.Clear();
                _structInfos.Clear();

                _phase = 0;

                // The result of readItems is ignored. When the read succeeds, the groups are built
                // twice, once inside readItems and once by the SortGroup call below.
                if (bReadData)
                {
                    readItems();
                }

                SortGroup();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Gets the next group.
        /// </summary>
        /// <returns></returns>
        public MgdPluginGroup getNextGroup()
        {
            // Returns the next selected group and moves the cursor past it, skipping unselected
            // ones. With groups [A selected, B unselected, C selected], the calls return A, then C
            // (after skipping B), then null.
            try
            {
                MgdPluginGroup group = null;
                if (_groupIndex < _groups.Count)
                { //get the next group
                    group = _groups[_groupIndex];
                    _groupIndex++;
                    while (!group.selected)
                    { //ignore unselected groups
                        if (_groupIndex >= _groups.Count)
                            return null;
                        group = _groups[_groupIndex];
                        _groupIndex++;
                    }
                }
                else
                    return null;

                // The caller receives the Clone result, with an empty name turned into a single
                // space before it is returned.
                MgdPluginGroup res = (MgdPluginGroup)group.Clone();
                if (res.name.Length == 0)
                    res.name = " ";

                return res;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Determines the cut mode.
        /// </summary>
        /// <param name="allowModify">if set to <c>true</c> [allow modify].</param>
        /// <param name="mode">The mode.</param>
        /// <returns></returns>
        private bool getCutMode(bool allowModify, ref CUT_MODE mode)
        {
            // Decides how a group is handled in the current phase, changing mode in place, and
            // returns false when the group should be skipped. With allowModify, NO_CUT becomes
            // INSERT_FOR_CUTTING in phase 0 and is skipped afterwards, while CUT and WELD keep
            // their mode in phase 0 and become INSERT_FOR_CUTTING later. Without allowModify,
            // phase 0 skips NO_CUT and maps CUT and WELD to their DONT_INSERT forms, and later
            // phases use NO_CUT. Other modes pass through unchanged.
            bool _return = true;

            if (allowModify)
            {
                if (mode == CUT_MODE.NO_CUT)
                {
                    if (_phase == 0)
                    {
                        mode = CUT_MODE.INSERT_FOR_CUTTING;
                        _return = true;
                    }
                    else
                        _return = false;
                }
                else if (mode == CUT_MODE.CUT || mode == CUT_MODE.WELD)
                {
                    if (_phase == 0)
                        _return = true;
                    else
                    {
                        mode = CUT_MODE.INSERT_FOR_CUTTING;
                        _return = true;
                    }
                }
            }
            else
            {
                if (_phase == 0)
                {
                    if (mode == CUT_MODE.NO_CUT)
                        _return = false;
                    else if (mode == CUT_MODE.CUT)
                    {
                        mode = CUT_MODE.CUT_DONT_INSERT;
                        _return = true;
                    }
                    else if (mode == CUT_MODE.WELD)
                    {
                        mode = CUT_MODE.WELD_DONT_INSERT;
                        _return = true;
                    }
                }
                else
                {
                    mode = CUT_MODE.NO_CUT;
                    _return = true;
                }
            }
            return _return;
        }

        private int GetGroupIndex(MgdPluginGroup group)
        {
            // Returns 1 unless a configuration asks for sub-groups, in which case the group's own
            // number from createGroups is used.
            if (currentConfig == null)
                return 1;
            if (currentConfig.bCreateSubGroups)
                return group.groupIndex;
            else
                return 1;
        }

        /// <summary>
        /// Gets the next mesh.
        /// </summary>
        /// <param name="InfoIndex">Index of the info.</param>
        /// <param name="GroupIndex">Index of the group.</param>
        /// <param name="materialName">Name of the material.</param>
        /// <param name="CutMode">The cut mode.</param>
        /// <returns></returns>
        public VMSurface getNextMesh(ref int InfoIndex, ref int GroupIndex, ref string materialName, ref CUT_MODE CutMode)
        {
            // Walks reader.surfaces from _meshIndex and returns the first surface whose Group
            // names a selected SURFACE group. _meshIndex moves past every surface it examines,
            // whether returned or skipped. The returned values come from the matched group, and
            // InfoIndex is looked up by the surface's own index field; it stays unchanged when
            // getNextInfo never numbered that surface.
            try
            {
                VMSurface surface = null;
                MgdPluginGroup group = null;
                while (surface == null)
                {
                    if (_meshIndex >= _reader.surfaces.Count)
                        return null;
                    surface = _reader.surfaces[_meshIndex];
                    string groupName = surface.Group;

                    group = _groups.Find(g => g.type == GROUP_TYPE.SURFACE && g.selected && g.name.Equals(groupName));

                    if ((group == null) || (!group.selected))
                    {
                        surface = null;
                        _meshIndex++;
                    }
                    else
                    {
                        if (_surfaceInfos.ContainsKey(surface.index))
                            InfoIndex = _surfaceInfos[surface.index];

                        _meshIndex++;
                    }
                }

                if (group == null)
                    return null;

                GroupIndex = GetGroupIndex(group);
                materialName = group.materialName;
                CutMode = group.cutMode;
                // Groups using "<Object Color>" get a per-object material name made of object type
                // and colour text, for example a surface of type "Wall" gives "Wall-" followed by
                // its colour's string form.
                if (materialName == "<Object Color>")
                {
                    materialName = surface.ObjType + "-" + surface.color.ToString();
                }
                return surface;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Gets the next surface.
        /// </summary>
        /// <param name="InfoIndex">Index of the info.</param>
        /// <param name="GroupIndex">Index of the group.</param>
        /// <param name="MaterialName">Name of the material.</param>
        /// <param name="CutMode">The cut mode.</param>
        /// <returns></returns>
        public VMSurface getNextSurface(ref int InfoIndex, ref int GroupIndex, ref string MaterialName, ref CUT_MODE CutMode)
        {
            // Walks the groups, not the surfaces: for each selected SURFACE group from
            // _surfaceGroupIndex that getCutMode accepts, it returns the first surface belonging
            // to that group. When no such group is left in phase 0, it moves to phase 1 and
            // restarts from the first group, so every group is offered again with the later-phase
            // cut modes; in phase 1 or later it returns null.
            try
            {
                VMSurface surface = null;

                while (surface == null)
                {
                    //----------------------get group index------------------------------
                    int index = _groups.FindIndex(_surfaceGroupIndex, g => (g.type == GROUP_TYPE.SURFACE && g.selected));
                    // Storing the found position lets the ++ below move the next search past this
                    // group.
                    _surfaceGroupIndex = index;
                    if (index == -1)
                    {
                        if (phase == 0)
                        {
                            // Rewinding to 0 before phase++ makes the second pass start again at
                            // the first group.
                            _surfaceGroupIndex = 0;
                            phase++;
                            continue;
                        }
                        else
                        {
                            // Rewinding on the null result means a later call after a new phase
                            // change would search from the start again.
                            _surfaceGroupIndex = 0;
                            return null;
                        }
                    }

                    MgdPluginGroup group = _groups[index];
                    if (group == null)
                        return null;

                    GroupIndex = GetGroupIndex(group);
                    MaterialName = group.materialName;
                    CutMode = group.cutMode;
                    //-------------------------------------------------------------------

                    //---------check current group allow modify and selected mode--------
                    if (!getCutMode(group.allowModify, ref CutMode))
                    {
                        // A rejected group is stepped over and the search continues in the same
                        // call.
                        _surfaceGroupIndex++;
                        continue;
                    }
                    //-------------------------------------------------------------------

                    //-----check if we have any surface object in current group-------
                    string groupName = _groups[index].name;

                    // FindIndex returns only the first surface with this group name, so one
                    // surface is handed out per group.
                    int index2 = _reader.surfaces.FindIndex(s => s.Group == groupName);
                    if (index2 == -1)
                    {
                        //If we can not found any surface in this group
                        phase++;
                        return null;
                    }
                    //-------------------------------------------------------------------

                    surface = _reader.surfaces[index2];
                    // Here _surfaceInfos is keyed by the surface's list position, matching how
                    // getNextInfo stores it.
                    if (_surfaceInfos.ContainsKey(index2))
                        InfoIndex = _surfaceInfos[index2];

                    _surfaceGroupIndex++;
                }
                return surface;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Gets the next breakline.
        /// </summary>
        /// <param name="InfoIndex">Index of the info.</param>
        /// <param name="GroupIndex">Index of the group.</param>
        /// <param name="materialName">Name of the material.</param>
        /// <returns></returns>
        public Breakline getNextBreakline(ref int InfoIndex, ref int GroupIndex, ref string materialName)
        {
            // Uses _breaklineGroupIndex as the current surface and _breaklineIndex as the
            // breakline within it. A surface's breaklines are returned only if a selected
            // BREAKLINE group named after the surface plus "_Breakline" exists. For example, with
            // surface "Terrain" holding two breaklines and group "Terrain_Breakline" selected, the
            // calls return breaklines 0 and 1 and then move on to the next surface.
            try
            {
                Breakline bLine = null;
                MgdPluginGroup group = null;
                while (bLine == null)
                {
                    if (_breaklineGroupIndex >= _reader.surfaces.Count)
                        return null;
                    VMSurface s = _reader.surfaces[_breaklineGroupIndex];

                    if (_breaklineIndex >= s.breakLines.Count)
                    {
                        // Once a surface's breaklines are used up, the pair moves to the next
                        // surface and the inner cursor restarts at 0.
                        _breaklineGroupIndex++;
                        _breaklineIndex = 0;
                    }
                    else
                    {
                        //get the next group
                        string groupName = s.name + "_Breakline";

                        group = _groups.Find(g => (g.type == GROUP_TYPE.BREAKLINE) && g.selected && g.name.Equals(groupName));
                        if (group == null || !group.selected)
                        {
                            //ignore unselected groups
                            _breaklineGroupIndex++;
                            _breaklineIndex = 0;
                        }
                        else
                        {
                            bLine = s.breakLines[_breaklineIndex];
                            // The info lookup uses the breakline's position within its surface,
                            // not a list-wide position.
                            if (_breaklineInfos.ContainsKey(_breaklineIndex)) InfoIndex = _breaklineInfos[_breaklineIndex];
                            _breaklineIndex++;
                        }
                    }

                }

                if (group == null)
                    return null;

                GroupIndex = GetGroupIndex(group);
                materialName = group.materialName;
                return bLine;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Gets the next struct.
        /// </summary>
        /// <param name="InfoIndex">Index of the info.</param>
        /// <param name="GroupIndex">Index of the group.</param>
        /// <param name="materialName">Name of the material.</param>
        public C3dStruct getNextStruct(ref int InfoIndex, ref int GroupIndex, ref string materialName)
        {
            // Walks reader.structs from _structIndex and returns the first structure whose pipe
            // network matches a selected NETWORK group. _structIndex is advanced after every
            // structure examined, whether returned or skipped.
            try
            {
                C3dStruct imStruct = null;
                MgdPluginGroup group = null;
                while (imStruct == null)
                {
                    if (_structIndex >= _reader.structs.Count)
                        return null;
                    imStruct = _reader.structs[_structIndex];

                    //get the next group
                    string groupName = imStruct.pipeNetwork.name;

                    group = _groups.Find(g => (g.type == GROUP_TYPE.NETWORK) && g.selected && g.name.Equals(groupName));

                    // A structure whose network group is unselected or missing is skipped.
                    if ((group != null) && group.selected)
                    {
                        // The info lookup uses the structure's list position, which matches the
                        // key used in _structInfos.
                        if (_structInfos.ContainsKey(_structIndex)) InfoIndex = _structInfos[_structIndex];
                    }
                    else
                        imStruct = null;
                    _structIndex++;
                }

                if (group == null)
                    return null;

                GroupIndex = GetGroupIndex(group);
                materialName = group.materialName;
                return imStruct;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Builds a 32-bit hash from the string's characters by pinning it and reading two
        /// characters at a time as one int. The ints alternate between two accumulators, each mixed
        /// by shift-and-add and then XOR, and the two are combined at the end. For "ABCD", hash1
        /// takes characters 0–1, hash2 takes characters 2–3, and the loop ends. The result depends
        /// only on the characters, so the same ID gives the same number on every call.
        /// </summary>
        public static unsafe int GetHashCode32(string s)
        {
            fixed (char* str = s)
            {
                int hash1 = (5381 << 16) + 5381;
                int hash2 = hash1;

                int* numPtr = (int*)str;
                // i counts characters still unread; each full iteration uses four characters, as
                // two ints.
                for (int i = s.Length; i > 0; i -= 4)
                {
                    hash1 = ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ numPtr[0];
                    // When two or fewer characters remained before this step, they were all taken
                    // in by hash1, so hash2 is not updated again.
                    if (i <= 2)
                        break;
                    hash2 = ((hash2 << 5) + hash2 + (hash2 >> 27)) ^ numPtr[1];
                    numPtr += 2;
                }

                return hash1 + (hash2 * 1566083941);
            }
        }

        /// <summary>
        /// Gets the next info.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        public bool getNextInfo(ref string info, ref string groupName, ref int nGuid, ref GROUP_TYPE groupType, ref List<int> listAttIndex)
        {
            // Each call numbers the next surface in list order: it stores the current info number
            // under the surface's position, then advances both counters. After initModel, three
            // surfaces give {0:1, 1:2, 2:3}. It returns false once every surface has been
            // numbered.
            try
            {
                if (_surfaceInfoIndex < _reader.surfaces.Count)
                {
                    VMSurface surface = _reader.surfaces[_surfaceInfoIndex];
                    info = "";

                    groupName = surface.Group;
                    groupType = GROUP_TYPE.SURFACE;
                    _surfaceInfos[_surfaceInfoIndex] = _infoIndex;
                    _surfaceInfoIndex++;
                    // The breakline info counter restarts for every surface.
                    _breaklineInfoIndex = 0;
                    _infoIndex++;
                    // A null ID throws at s.Length inside GetHashCode32; the catch below then
                    // reports false.
                    nGuid = GetHashCode32(surface.ID);
                    // The caller's list is reused: it is emptied and refilled with the surface's
                    // attribute indices, so it must not be null.
                    listAttIndex.Clear();
                    listAttIndex.AddRange(surface.listAttributeIndex);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return false;
            }
        }

        public bool getNextAttribute(ref string sValue, ref int nTypeIndex)
        {
            try
            {
                // Hands out one entry of the reader's attribute value list per call and returns
                // false at the end. initModel does not rewind this cursor.
                if (_attributeValueIndex < _reader.ListIFCAttributeValue.Count)
                {
                    IFCAttributeValue attValue = _reader.ListIFCAttributeValue[_attributeValueIndex];
                    sValue = attValue.AttributeValue;
                    nTypeIndex = attValue.AttributeTypeIndex;
                    _attributeValueIndex++;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return false;
            }
        }

        public bool getNextAttributeType(ref string sName, ref int attType, ref string sUnit)
        {
            try
            {
                // Hands out one attribute type per call, with its enum value passed as an int, and
                // returns false once the list is used up.
                if (_attributeTypeIndex < _reader.ListIFCAttributeType.Count)
                {
                    IFCPluginAttributeType attType2 = _reader.ListIFCAttributeType[_attributeTypeIndex];
                    sName = attType2.name;
                    attType = (int)attType2.attributeType;
                    sUnit = attType2.unit;
                    _attributeTypeIndex++;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Gets the surface info.
        /// </summary>
        /// <param name="surface">The surface.</param>
        /// <returns></returns>
        public string getSurfaceInfo(VMSurface surface)
        {
            try
            {
                // Builds one line per item: the translated "Surface" label with the name, then ID
                // and object type, then every key/value pair from the surface's feature data in
                // collection order.
                StringBuilder builder = new StringBuilder();
                builder.Append(_controller.translations["Surface"] + ": " + surface.name);

                builder.Append(System.Environment.NewLine);
                builder.Append("ID: " + surface.ID);

                builder.Append(System.Environment.NewLine);
                builder.Append("ObjectType: " + surface.ObjType);

                System.Collections.Specialized.NameValueCollection specialCollection = surface.featureData.featureData;
                for (int i = 0; i < specialCollection.Count; i++)
                {
                    if (builder.Length > 0)
                        builder.Append(System.Environment.NewLine);
                    builder.Append(specialCollection.Keys[i] + ": " + specialCollection[i]);
                }
                // An exception returns null rather than partial text.
                return builder.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }

        }

        /// <summary>
        /// Gets the struct info.
        /// </summary>
        /// <param name="imStruct">The im struct.</param>
        /// <returns></returns>
        public string getStructInfo(C3dStruct imStruct)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(_controller.translations["Manhole"] + ": " + imStruct.name);
                builder.Append(System.Environment.NewLine + " " + _controller.translations["Network"] + ": " + imStruct.pipeNetwork.name);
                // The circle or rectangle layout is chosen by the runtime class name. Only
                // "CircleStruct" is treated as a circle, and any other structure class is shown as
                // a rectangle.
                if (imStruct.GetType().Name == "CircleStruct")
                {
                    builder.Append(System.Environment.NewLine + " " + _controller.translations["Type"] + ": Circle");
                    // For circles the getHeight value is shown under the Diameter label. The
                    // "0.000" format gives three decimals, e.g. 1.5 → "1.500", using the current
                    // culture's decimal separator.
                    builder.Append(System.Environment.NewLine + " " + _controller.translations["Diameter"] + ": " + string.Format("{0:0.000}", imStruct.getHeight()));
                }
                else
                {
                    builder.Append(System.Environment.NewLine + " " + _controller.translations["Type"] + ": Rectangle");
                    builder.Append(System.Environment.NewLine + " " + _controller.translations["Height"] + ": " + string.Format("{0:0.000}", imStruct.getHeight()));
                    builder.Append(System.Environment.NewLine + " " + _controller.translations["Width"] + ": " + string.Format("{0:0.000}", imStruct.getWidth()));
                }
                builder.Append(System.Environment.NewLine + " " + _controller.translations["Insertion Point"] + ": " + imStruct.centerPoint.ToString());
                builder.Append(System.Environment.NewLine + " " + _controller.translations["Bottom"] + ": " + string.Format("{0:0.000}", imStruct.elevSump));
                builder.Append(System.Environment.NewLine + " " + _controller.translations["Top"] + ": " + string.Format("{0:0.000}", imStruct.elevRim));
                return builder.ToString();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Gets the triangles.
        /// </summary>
        /// <param name="surface">The surface.</param>
        /// <returns></returns>
        public List<Triangle> getTriangles(VMSurface surface)
        {
            // Returns the surface's own list reference, so changes made by the caller affect the
            // surface.
            return surface.triangles;
        }

        /// <summary>
        /// Creates the groups.
        /// </summary>
        public void createGroups()
        {
            // Rebuilds _groups from _oldGroups and the reader's contents. Saved groups whose
            // surface group or network still exists keep their material, cut mode, selection and
            // allowModify. Unseen surfaces and networks get new selected NO_CUT groups with
            // "<Object Color>", the list is sorted by name, and any new group is remembered in
            // _oldGroups. For example, saved [B selected, A unselected] with surfaces A, B and C
            // gives A numbered 2, B numbered 1 and C numbered 2.
            try
            {
                int index = 1;
                int i;
                // Without a reader, _groups is left exactly as it was.
                if (_reader == null)
                    return;

                // With no surfaces loaded, every saved group is copied back unchanged, networks
                // included, and nothing is added to _oldGroups.
                if (_reader.surfaces.Count < 1)
                {
                    _groups.Clear();

                    for (i = 0; i < _oldGroups.Count; i++)
                        _groups.Add((MgdPluginGroup)_oldGroups[i].Clone());
                }
                else
                {
                    _groups.Clear();

                    for (i = 0; i < _oldGroups.Count; i++)
                    {
                        switch (_oldGroups[i].type)
                        {
                            case GROUP_TYPE.SURFACE:
                                // Saved groups of any type other than SURFACE or NETWORK match
                                // neither case and are dropped from _groups.
                                VMSurface s = _reader.surfaces.Find(delegate(VMSurface obj) { return obj.Group == _oldGroups[i].name; });
                                if (s != null)
                                {
                                    MgdPluginGroup m = new MgdPluginGroup(s.Group, _oldGroups[i].materialName, _oldGroups[i].cutMode, GROUP_TYPE.SURFACE, _oldGroups[i].selected, _oldGroups[i].allowModify, index);
                                    _groups.Add(m);
                                    // Numbering advances only past selected groups, so an
                                    // unselected group shares the next selected group's number.
                                    if (_oldGroups[i].selected)
                                        index++;
                                }
                                break;
                            case GROUP_TYPE.NETWORK:
                                PipeNetwork n = _reader.pipeNetworks.Find(delegate(PipeNetwork obj) { return obj.name == _oldGroups[i].name; });
                                if (n != null)
                                {
                                    MgdPluginGroup p = new MgdPluginGroup(n.name, _oldGroups[i].materialName, _oldGroups[i].cutMode, GROUP_TYPE.NETWORK, _oldGroups[i].selected, _oldGroups[i].allowModify, index);
                                    _groups.Add(p);
                                    if (_oldGroups[i].selected)
                                        index++;
                                }
                                break;
                        }
                    }

                    string materialName = "<Object Color>";
                    foreach (VMSurface s in _reader.surfaces)
                    {
                        // The lookup is by name only, so a surface group and a network with the
                        // same name end up as a single group.
                        if (_groups.Find(g => g.name == s.Group) == null)
                        {
                            materialName = "<Object Color>";
                            MgdPluginGroup group = new MgdPluginGroup(s.Group, materialName, CUT_MODE.NO_CUT, GROUP_TYPE.SURFACE, true, false, index);
                            _groups.Add(group);
                            index++;
                        }
                    }

                    foreach (PipeNetwork p in _reader.pipeNetworks)
                    {
                        materialName = "<Object Color>";
                        if (_groups.Find(g => g.name == p.name) == null)
                        {
                            // New network groups are always numbered 1, although index still
                            // advances.
                            MgdPluginGroup g2 = new MgdPluginGroup(p.name, materialName, CUT_MODE.NO_CUT, GROUP_TYPE.NETWORK, true, false, 1);
                            _groups.Add(g2);
                            index++;
                        }
                    }

                    //Sorting group
                    for (i = 0; i < _groups.Count - 1; i++)
                    {
                        for (int j = i + 1; j < _groups.Count; j++)
                        {
                            if (string.Compare(_groups[i].name, _groups[j].name) > 0)
                            {
                                MgdPluginGroup a = _groups[i];
                                _groups[i] = _groups[j];
                                _groups[j] = a;
                            }
                        }
                    }

                    // New groups are saved here so that their later changes, and the groups
                    // themselves, survive the next rebuild.
                    foreach (MgdPluginGroup g in _groups)
                    {
                        if (_oldGroups.Find(a => g.name == a.name) == null)
                            _oldGroups.Add((MgdPluginGroup)g.Clone());
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
    }
}
