/*
 * Loads IFC models for a host plugin and feeds their content back one item at a time. File names
 * are resolved against a working folder, models are looked up by file path and main group, and one
 * of them is made current through a static slot on Model. Transform text is parsed into position,
 * scale and rotation arrays that are copied onto models as they are set up. The getNext methods
 * forward to the current model and return null or false when none is set. Missing files are
 * recorded with clones of their old groups, so the user is asked to browse for each only once
 * until initModels clears the record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PluginReader;
using System.Reflection;
using System.Web;
using System.IO;

namespace IController
{
    /// <summary>
    /// Plain holder for a material name, a VMColor and a texture string, all starting empty or
    /// default-constructed.
    /// </summary>
    public class UserMaterial
    {
        public string name = string.Empty;
        public VMColor color = new VMColor();
        public string texture = string.Empty;
    }

    /// <summary>
    /// Controller of IFC models
    /// </summary>
    public class IFCController
    {
        /// <summary>
        /// getTranslation falls back to the key itself when it is absent from this dictionary.
        /// </summary>
        public Dictionary<string, string> translations { get { return _translations; } set { _translations = value; } }
        private Dictionary<string, string> _translations = new Dictionary<string, string>();

        /// <summary>
        /// Every lookup in FindModel, initModel, setModel and getModel matches on both file path
        /// and main group, so the same file can be loaded once per main group.
        /// </summary>
        public List<Model> _models = new List<Model>();

        /// <summary>
        /// Default grouping given to models built by getModel; setGroupByProperty changes it.
        /// </summary>
        public string GroupBy = Model.GroupByObjType;

        public string ReaderEngine = string.Empty;

        /// <summary>
        /// Last missing path written to the temp log; being static, it is shared by all controllers
        /// and stops the same path from being logged twice in a row.
        /// </summary>
        private static string LostFile = string.Empty;

        public bool ShowObjectInfo { get { return m_bObjectInfo ; } set { m_bObjectInfo = value; } }
        /// <summary>
        /// Stores the main group that scopes model lookups and pushes it onto the current model, if
        /// any.
        /// </summary>
        public void setModelMainGroup(string mainG)
        {
            MainGroup = mainG;
            if (currentModel != null)
                currentModel.MainGroup = MainGroup;
        }
        public void setReaderEngine(string engine)
        {
            ReaderEngine = "IFCENGINE";
            if (currentModel != null)
                currentModel.enginName = ReaderEngine;
        }
        private List<MgdPluginMaterial> listM = new List<MgdPluginMaterial>();
        /// <summary>
        /// Cursor into mats for getNextMaterial; StartBuild puts it back to 0.
        /// </summary>
        private int materialIndex = 0;
        /// <summary>
        /// Hands out mats in order, one per call, and returns null once the list is used up.
        /// </summary>
        public MgdPluginMaterial getNextMaterial()
        {
            try
            {
                MgdPluginMaterial mat = null;
                if (materialIndex < mats.Count)
                {
                    mat = mats[materialIndex];
                    materialIndex++;
                }
                if (mat != null)
                {
                    // Names stay unique in _materialList, so a material handed out twice keeps its
                    // first position, which getMaterialIndex turns into its code.
                    int idx = _materialList.FindIndex(delegate(string m) { return m == mat.name; });
                    if (idx < 0) _materialList.Add(mat.name);
                }
                return mat;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// Rewinds material enumeration and empties mats; call it before refilling mats for a new
        /// build.
        /// </summary>
        public void StartBuild()
        {
            materialIndex = 0;
            mats.Clear();
        }
        /// <summary>
        /// Keeps workingpath ending with a separator so later joins and Uri building treat it as a
        /// folder; an empty input becomes "/", for which getCurrentModelName returns full paths.
        /// </summary>
        public void InitWorkingPath(string workingpath_)
        {
            workingpath = workingpath_;

            if (!workingpath.EndsWith("/") && !workingpath.EndsWith("\\"))
                workingpath += "/";

            if (currentModel != null)
            {
                // Only the current model's reader is updated here.
                currentModel.reader.InitWorkingPath(this.workingpath);
            }
        }
        /// <summary>
        /// Finds a loaded model with the given file path in the current main group
        /// </summary>
        /// <param name="filemodel"></param>
        /// <returns></returns>
        public Model FindModel(string filemodel)
        {
            Model found = _models.Find(delegate(Model m) { return m.filePath == filemodel && m.MainGroup == this.MainGroup; });
            return found;
        }
        /// <summary>
        /// Check the filemodel is existed or not. filemodel: relative or absolute
        /// </summary>
        /// <param name="filemodel"></param>
        /// <returns></returns>
        public bool CheckModelExisting(string filemodel)
        {
            // Paths without a drive marker are joined to the folder of Reader.GetCurrentWDGName(),
            // e.g. "m.ifc" with "C:\a\b.x" gives "C:\a\m.ifc"; other paths are checked as given.
            string sFile = filemodel;
            if (!filemodel.Contains(":\\"))
            {
                string path = Reader.GetCurrentWDGName();
                if (path.Contains(":\\"))
                {
                    int pos = path.LastIndexOf("\\");
                    if (pos > 0)
                    {
                        path = path.Substring(0, pos + 1);
                        sFile = path + filemodel;
                    }
                }
            }
            return System.IO.File.Exists(sFile);
        }

        /// <summary>
        /// GroupBy is kept for models built later and also pushed onto the current model.
        /// </summary>
        public void setGroupByProperty(string str)
        {
            GroupBy = str;
            if (currentModel != null)
                currentModel.GroupBy = str;
        }
        /// <summary>
        /// Parses "translate|scale|rotate[|autoscale[|subgroups]]", each triple split on ';' when
        /// present and otherwise on ','. An empty argument reparses the stored transformParams.
        /// Returns 1 on success, -1, -2 or -3 for a non-numeric translate, scale or rotate value, 0
        /// on any exception, and 1 without parsing when there are fewer than three fields.
        /// </summary>
        public int settransformParams(string str)
        {
            bool flag = true;

            try
            {
                if (str.Length > 0)
                    transformParams = str;
                // Translate|scale|rotate|autoscale|subgroups
                string[] fields = transformParams.Split('|');
                if (fields.Length < 3) return 1;
                string[] values = null;
                // A fresh configuration is made on every parse, so bCreateSubGroups starts from
                // IFCConfiguration's initial value unless a fifth field is given.
                currentConfig = new IFCConfiguration();
                //translate
                if (fields[0].Contains(";"))
                    values = fields[0].Split(';');
                else
                    values = fields[0].Split(',');
                // A triple with fewer than three values is skipped and leaves the earlier numbers
                // in place.
                if (values.Length >= 3)
                {
                    // The decimal separator held by Dialog is swapped for '.' before
                    // Model.IsNumeric parses each value.
                    flag &= Model.IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."),out mPosition[0]);
                    flag &= Model.IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."),out mPosition[1]);
                    flag &= Model.IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."),out mPosition[2]);
                    if (!flag) return -1;
                }
                //scale
                if (fields[1].Contains(";"))
                    values = fields[1].Split(';');
                else
                    values = fields[1].Split(',');
                if (values.Length >= 3)
                {
                    flag &= Model.IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."),out mScale[0]);
                    flag &= Model.IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."),out mScale[1]);
                    flag &= Model.IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."),out mScale[2]);
                    if (!flag) return -2;
                }
                //rotation
                if (fields[2].Contains(";"))
                    values = fields[2].Split(';');
                else
                    values = fields[2].Split(',');
                if (values.Length >= 3)
                {
                    flag &= Model.IsNumeric(values[0].Replace(Dialog.NumberDecimalSeparator, "."),out mRotation[0]);
                    flag &= Model.IsNumeric(values[1].Replace(Dialog.NumberDecimalSeparator, "."),out mRotation[1]);
                    flag &= Model.IsNumeric(values[2].Replace(Dialog.NumberDecimalSeparator, "."),out mRotation[2]);
                    // Degrees become radians, e.g. "0,0,90" gives a z rotation of 90·π/180 ≈
                    // 1.5708.
                    mRotation[0] = mRotation[0] * Math.PI / 180;
                    mRotation[1] = mRotation[1] * Math.PI / 180;
                    mRotation[2] = mRotation[2] * Math.PI / 180;
                    if (!flag) return -3;
                }
                //auto scale
                if (fields.Length > 3)
                {
                    // Only the integer 1 turns auto scale on; text that is not an integer makes
                    // Convert.ToInt32 throw, so the call returns 0.
                    mAutoScale = 1==Convert.ToInt32(fields[3]);
                }
                if (fields.Length > 4)
                    currentConfig.bCreateSubGroups = fields[4] == "1";
                    
                // Without a current model the parsed values stay on the controller and reach
                // models later through setModel, initModel or getModel.
                if (currentModel != null)
                {
                    currentModel.mPosition = mPosition;
                    currentModel.mScale = mScale;
                    currentModel.mRotation = mRotation;
                    currentModel.mAutoScale = mAutoScale;
                    currentModel.currentConfig = currentConfig;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            
            return 1;
        }

        public double[] mPosition;
        public double[] mScale;
        public double[] mRotation;

        /// <summary>
        /// Backed by a static on Model, so every IFCController instance reads and replaces the same
        /// current model.
        /// </summary>
        public Model currentModel { set { Model.currentModel = value; } get { return Model.currentModel; } }
        public string vm_int_file_path = string.Empty;
        public bool mAutoScale = false;
        public string workingpath = string.Empty;
        public IFCConfiguration currentConfig = new IFCConfiguration();
        public string transformParams = string.Empty;
        
        //material list: to add only material not added before
        private List<string> _materialList = new List<string>();
        public List<string> materialList { get { return _materialList; } set { _materialList = value; } }
        Dialog dlg = null;
        /// <summary>
        /// Maps a missing file path to clones of the groups it had; checkFileExist uses the key to
        /// tell a first miss from a repeat.
        /// </summary>
        private Dictionary<string, List<MgdPluginGroup>> _missingModels = new Dictionary<string, List<MgdPluginGroup>>();
        //helpcontext filepath
        private string _helpFilePath;
        /// <summary>
        /// Passed to the dialog each time showDialog runs.
        /// </summary>
        public bool CanChangeFilename = true;
        public bool SupportsCutMode = true;
        public string MainGroup = string.Empty;

        /// <summary>
        /// Materials handed out by getNextMaterial; getMaterialIndex numbers names found here after
        /// all entries of _materialList.
        /// </summary>
        public List<MgdPluginMaterial> mats = new List<MgdPluginMaterial>();

        /// <summary>
        /// Starts with an identity transform (position 0, scale 1, rotation 0) and one Dialog bound
        /// to this controller, reused by showDialog and OnReaderEventMessage.
        /// </summary>
        public IFCController()
            : base()
        {
            Reader.translations = translations;
            mPosition = new double[] { 0, 0, 0 };
            mScale = new double[] { 1, 1, 1 };
            mRotation = new double[] { 0, 0, 0 };
            dlg = new Dialog(this);
        }

        private bool m_bObjectInfo = true;

        /// <summary>
        /// Shows the shared dialog modally with the old groups and the current transform text; only
        /// OK copies the edited text back to transformParams, which settransformParams parses when
        /// called with an empty string. Returns the DialogResult as an int, e.g. 1 for OK.
        /// </summary>
        public int showDialog(List<MgdPluginGroup> oldGroups)
        {
            dlg.oldGroups = oldGroups;
            dlg.translationParams = this.transformParams;
            dlg.CanChangeFilename = CanChangeFilename;
            DialogResult dlgResult = dlg.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                transformParams = dlg.translationParams;
            }

            return (int)dlgResult;
        }

        /// <summary>
        /// True only for types deriving from IFCController; Type.IsSubclassOf is false for
        /// IFCController itself.
        /// </summary>
        public static bool IsSubclassOfIFCController(Type type)
        {
            return type.IsSubclassOf(typeof(IFCController));
        }
        /// <returns>Empty string or path relative to workingpath.</returns>
        public string getCurrentModelName()
        {
            string filename = string.Empty;
            if (currentModel != null)
            {
                // "/" is what InitWorkingPath makes of an empty path, so there is no folder to be
                // relative to.
                if (this.workingpath == "/")
                    return currentModel.filePath;
                string workingpathDOS = this.workingpath.Replace("/", "\\");
                // Only files under the working folder are made relative; any other file comes back
                // as stored.
                if (currentModel.filePath.StartsWith(workingpathDOS))
                {
                    try
                    {
                        string tmp = workingpath;
                        if (!tmp.EndsWith("/") && !tmp.EndsWith("\\"))
                            tmp += "/";
                        // UrlDecode turns '+' into a space, so each '+' is swapped for this marker
                        // before the Uri round trip and restored afterwards; e.g. workingpath
                        // "C:/proj/" and file "C:\proj\sub\a+b.ifc" give "sub/a+b.ifc". Escaped
                        // spaces are decoded back by the same UrlDecode call.
                        string plusMarker = "Acb2Zxy01Km";
                        Uri fileUri = new Uri(currentModel.filePath.Replace("+", plusMarker));
                        Uri baseUri = new Uri(tmp.Replace("+", plusMarker));
                        filename = baseUri.MakeRelativeUri(fileUri).ToString();
                        filename = HttpUtility.UrlDecode(filename).Replace(plusMarker, "+");
                    }
                    catch
                    {
                        // Any Uri failure falls back to the stored path.
                        return currentModel.filePath;
                    }
                }
                else
                    return currentModel.filePath;
            }
            return filename;
        }
        public string helpFilePath { get { return _helpFilePath; } set { _helpFilePath = value; } }//helpcontext path
        public Dictionary<string, List<MgdPluginGroup>> missingModels { get { return _missingModels; } set { _missingModels = value; } }
        /// <summary>
        /// Process.Start opens the help file with the program the shell associates with it.
        /// </summary>
        public void showHelp()
        {
            System.Diagnostics.Process.Start(this._helpFilePath);
        }
        /// <summary>
        /// Returns the stored translation or, when the key is absent, the key itself; the empty
        /// string comes back only after an exception, such as a null key.
        /// </summary>
        public string getTranslation(string genericString)
        {
            try
            {
                string translation = genericString;

                if (translations.ContainsKey(genericString))
                {
                    translation = translations[genericString];
                }

                return translation;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Lets every model release its data, then drops the list, runs GC.Collect and starts a new
        /// empty list.
        /// </summary>
        public void clearModels()
        {
            for (int i = 0; i < _models.Count; i++)
            {
                _models[i].CleanData();
            }
            _models.Clear();
            _models = null;
            GC.Collect();
            GC.WaitForFullGCComplete();
            _models = new List<Model>();
        }
        /// <summary>
        /// Forgets all missing files, so their next check counts as a first miss again, then
        /// re-reads every loaded model and stamps it with the current main group.
        /// </summary>
        public void initModels()
        {
            _missingModels.Clear();
            foreach (Model model in _models)
            {
                model.initModel(true);
                model.MainGroup = this.MainGroup;
            }
        }
        /// <summary>
        /// Reloads the model with this path in the current main group and does nothing when there
        /// is none. Old groups are replaced by clones only when a list is given, and the
        /// controller's transform values are copied on.
        /// </summary>
        public void initModel(string filePath, List<MgdPluginGroup> oldGroups)
        {
            Model model = _models.Find(delegate(Model m) { return m.filePath == filePath && m.MainGroup == this.MainGroup; });
            if (model != null)
            {
                if (oldGroups != null)
                {
                    model.oldGroups.Clear();
                    foreach (MgdPluginGroup g in oldGroups)
                    {
                        model.oldGroups.Add(g.Clone() as MgdPluginGroup);
                    }
                }

                model.mPosition = mPosition;
                model.mRotation = mRotation;
                model.mScale = mScale;
                model.mAutoScale = mAutoScale;
                model.MainGroup = MainGroup;

                // A missing file is chosen again by the user; the new path is stored relative to
                // the current WDG folder when that path has a drive, and cancelling returns
                // without reloading.
                if (!System.IO.File.Exists(filePath))
                {
                    global::System.Windows.Forms.OpenFileDialog dlg = new global::System.Windows.Forms.OpenFileDialog();
                    dlg.Filter = "Ifc files (*.ifc)|*.ifc|All files (*.*)|*.*";
                    dlg.Multiselect = false;
                    dlg.Title = "Select IFC files";
                    if (global::System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
                    {
                        string path = Reader.GetCurrentWDGName();
                        if (path.Contains(":\\"))
                        {
                            string newFileNameRelative = PathUtil.RelativePathTo(path, dlg.FileName);
                            model.filePath = newFileNameRelative;
                        }
                        else
                            model.filePath = dlg.FileName;
                    }
                    else
                        return;
                }

                model.initModel(true);
            }
        }
        /// <summary>
        /// Forwards reader event messages to the shared dialog created in the constructor.
        /// </summary>
        public void OnReaderEventMessage(int mode, int value, string message)
        {
            dlg.OnReaderEventMessage(mode, value, message);
        }

        /// <summary>
        /// Result of checkFileExist: present, missing and not yet in _missingModels, or missing and
        /// already recorded there.
        /// </summary>
        enum MISSING_FILE_STATUS
        {
            NOT_MISSING,
            MISSING_FIRST,
            MISSING_SECOND
        }
        /// <summary>
        /// An empty path counts as present; an exception is shown and also counts as present.
        /// </summary>
        private MISSING_FILE_STATUS checkFileExist(string filePathName)
        {
            try
            {
                MISSING_FILE_STATUS status = MISSING_FILE_STATUS.NOT_MISSING;
                if (filePathName.Length == 0)
                    return status;
                if (!System.IO.File.Exists(filePathName))
                {
                    if (!_missingModels.ContainsKey(filePathName))
                        status = MISSING_FILE_STATUS.MISSING_FIRST;
                    else
                        status = MISSING_FILE_STATUS.MISSING_SECOND;
                }

                return status;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return MISSING_FILE_STATUS.NOT_MISSING;
            }
        }

        public void setNoModel()
        {
            currentModel = null;
        }
        /// <summary>
        /// Makes the model for fileName and mainGroup current, building and initialising it if it
        /// is not loaded yet. Returns false when the file stays missing, or after showing any
        /// exception. oldGroups must be non-null, since every path through the method walks it.
        /// </summary>
        public bool setModel(string fileName, List<MgdPluginGroup> oldGroups, string mainGroup, string sGroupBy, bool bReadData)
        {
            try
            {
                string filePath = fileName;
                // Relative names are resolved against workingpath when it holds a drive or UNC
                // prefix, with the same '+' marker round trip as getCurrentModelName; e.g.
                // workingpath "C:/proj/" and "sub/a+b.ifc" give "C:\proj\sub\a+b.ifc".
                if (!filePath.Contains(":\\"))
                {
                    //work around to open files with "+" sign
                    string path = workingpath;
                    if (path.Contains(":\\") || path.Contains("\\\\"))
                    {
                        string tmp = workingpath;
                        if (!workingpath.EndsWith("\\") && !workingpath.EndsWith("/"))
                            tmp += "/";
                        string plusMarker = "Acb2Zxy01Km";
                        Uri uriBase = new Uri(tmp.Replace("+", plusMarker));
                        Uri uriFull = new Uri(uriBase, filePath.Replace("+", plusMarker));
                        filePath = uriFull.LocalPath;
                        filePath = HttpUtility.UrlDecode(filePath).Replace(plusMarker, "+");
                    }
                }

                MISSING_FILE_STATUS exist = checkFileExist(filePath);
                // The search and the browse dialog happen only on a first miss and only when
                // bReadData is false.
                if (exist == MISSING_FILE_STATUS.MISSING_FIRST && !bReadData)
                {
                    {
                        //let the user browse for the lost file
                        OpenFileDialog dlg = new OpenFileDialog();
                        dlg.Filter = "Ifc files (*.ifc)|*.ifc|All files (*.*)|*.*";
                        dlg.Multiselect = false;
                        dlg.Title = "Old IFC file is missing, Please select file with the given name";
                        string oldName = filePath;//old name
                        // Only the file name part is kept for the folder search and as the
                        // dialog's suggested name.
                        int iSlash = filePath.LastIndexOf("\\");
                        if (iSlash > 0)
                        {
                            filePath = filePath.Substring(iSlash + 1);
                        }

                        try
                        {
                            // A file with the same name anywhere under the working folder is taken
                            // first, and the first match wins. The dialog opens when the search
                            // finds nothing or fails.
                            DirectoryInfo di = new DirectoryInfo(workingpath);
                            FileInfo[] fi = di.GetFiles(filePath, SearchOption.AllDirectories);
                            if (fi.Length >= 1)
                            {
                                filePath = fi[0].FullName;
                            }
                            else
                            {
                                dlg.FileName = filePath;
                                if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
                                {
                                    filePath = dlg.FileName;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            dlg.FileName = filePath;
                            if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
                                filePath = dlg.FileName;
                        }

                    }
                }

                // Checked again after any search or browse, since the user may have cancelled or
                // picked nothing.
                exist = checkFileExist(filePath);
                if (exist != MISSING_FILE_STATUS.NOT_MISSING)
                {
                    if (exist == MISSING_FILE_STATUS.MISSING_FIRST)
                    {
                        string s = "IFC file: " + filePath + " " + _translations["is not found."];
                        s += System.Environment.NewLine + _translations["Select another file."];
                    }
                    List<MgdPluginGroup> newGroups = new List<MgdPluginGroup>();
                    foreach (MgdPluginGroup g in oldGroups)
                    {
                        newGroups.Add(g.Clone() as MgdPluginGroup);
                    }
                    // Recording the path makes the next check for it MISSING_SECOND, so the user
                    // is not asked to browse for it again until initModels clears the map.
                    _missingModels[filePath] = newGroups;
                    currentModel = null;

                    try
                    {
                        // LostFile suppresses repeat lines for the same path; lines are appended
                        // to IFCLog.txt in the temp folder, write failures are ignored, and either
                        // way the call returns false.
                        if (LostFile != filePath)
                        {
                            string temp = System.IO.Path.GetTempPath();
                            System.IO.TextWriter logFile = new System.IO.StreamWriter(temp + "IFCLog.txt", true);
                            logFile.WriteLine("Missing file: " + filePath);
                            logFile.Close();
                            LostFile = filePath;
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return false;
                }

                // Matches on the mainGroup argument, not on the MainGroup field used by FindModel
                // and getModel.
                Model model = _models.Find(delegate(Model m){return m.filePath == filePath&& m.MainGroup == mainGroup;});

                if (model == null)
                {
                    // A new model takes the controller's transform values, the grouping passed in
                    // and clones of oldGroups before initModel(bReadData) loads it.
                    model = new Model(filePath, this);
                    model.GroupBy = GroupBy;

                    model.mPosition = mPosition;
                    model.mRotation = mRotation;
                    model.mScale = mScale;
                    model.mAutoScale = mAutoScale;
                    model.MainGroup = mainGroup;
                    model.GroupBy = sGroupBy;

                    if (model != null)
                    {
                        model.oldGroups.Clear();
                        foreach (MgdPluginGroup g in oldGroups)
                        {
                            model.oldGroups.Add(g.Clone() as MgdPluginGroup);
                        }
                        model.enginName = ReaderEngine;
                        model.initModel(bReadData);
                        _models.Add(model);
                    }
                }
                else
                {
                    // An existing model only gets fresh old-group clones and grouping; its
                    // transform values and configuration are left as they are.
                    model.oldGroups.Clear();
                    model.GroupBy = sGroupBy;
                    foreach (MgdPluginGroup g in oldGroups)
                    {
                        model.oldGroups.Add(g.Clone() as MgdPluginGroup);
                    }
                }
                currentModel = model;
                // A model without a configuration receives the controller's, which is created with
                // sub groups on if it is null.
                if (currentModel.currentConfig == null)
                {
                    if (currentConfig == null)
                    {
                        currentConfig = new IFCConfiguration();
                        currentConfig.bCreateSubGroups = true;
                    }
                    currentModel.currentConfig = currentConfig;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Makes the model for fileName in the current main group current, reading it right away if
        /// it is not loaded. Returns false when readItems fails or after showing an exception.
        /// </summary>
        public bool getModel(string fileName, List<MgdPluginGroup> oldGroups)
        {
            try
            {
                // Slashes become backslashes; a relative name that is not UNC is joined to
                // workingpath cut after its last backslash, e.g. "C:\proj\" and "sub/a.ifc" give
                // "C:\proj\sub\a.ifc". A working path without ":\" leaves the name as given.
                string fileNameDOS = fileName.Replace('/', '\\');
                string filePath = fileNameDOS;
                if (!filePath.Contains(":\\"))
                {
                    //work around to open files with "+" sign
                    if (filePath.StartsWith("\\\\"))
                    {
                        //Remote
                    }
                    else
                    {
                        string path = workingpath;
                        if (path.Contains(":\\"))
                        {
                            int pos = path.LastIndexOf("\\");
                            if (pos > 0)
                            {
                                path = path.Substring(0, pos + 1);
                                filePath = path + fileNameDOS;
                            }
                        }
                    }
                }
                
                Model model = _models.Find(delegate(Model m) { return m.filePath == filePath && m.MainGroup == this.MainGroup; });
                if (model == null)
                {
                    model = new Model(filePath, this);
                    model.GroupBy = GroupBy;

                    model.mPosition = mPosition;
                    model.mRotation = mRotation;
                    model.mScale = mScale;
                    model.mAutoScale = mAutoScale;
                    model.enginName = ReaderEngine;

                    // A failed read returns before the model is added, so the next call for the
                    // same file tries reading it again.
                    if (!model.readItems()) return false;

                    // Groups are created only when the reader produced surfaces; the model is kept
                    // and made current either way.
                    if (model.reader.surfaces.Count > 0)
                    {
                        if (oldGroups != null)
                        {
                            model.oldGroups.Clear();
                            foreach (MgdPluginGroup g in oldGroups)
                            {
                                model.oldGroups.Add(g.Clone() as MgdPluginGroup);
                            }
                        }
                        model.createGroups();
                    }
                    _models.Add(model);
                }
                currentModel = model;
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Each getNext method returns null or false when no model is current and otherwise passes
        /// its ref arguments on to the matching method of the current model.
        /// </summary>
        public MgdPluginGroup getNextGroup()
        {
            if (currentModel == null)
                return null;

            return currentModel.getNextGroup();
        }

        public VMSurface getNextSurface(ref int infoIndex, ref int groupIndex, 
                                     ref string materialName, ref CUT_MODE cutMode)
        {
            if (currentModel == null)
                return null;

            return currentModel.getNextMesh(ref infoIndex, ref groupIndex, ref materialName, ref cutMode);
        }

        public Breakline getNextBreakline(ref int infoIndex, ref int groupIndex, ref string materialName)
        {
            if (currentModel == null)
                return null;

            return currentModel.getNextBreakline(ref infoIndex, ref groupIndex, ref materialName);
        }

        public C3dStruct getNextStruct(ref int infoIndex, ref int groupIndex, ref string materialName)
        {
            if (currentModel == null)
                return null;

            return currentModel.getNextStruct(ref infoIndex, ref groupIndex, ref materialName);
        }

        public bool getNextInfo(ref string info, ref string groupName, ref int nGuid, ref GROUP_TYPE groupType,
                                ref List<int> listAttIndex)
        {
            if (currentModel == null)
                return false;

            return currentModel.getNextInfo(ref info, ref groupName, ref nGuid, ref groupType, ref listAttIndex);
        }

        public bool getNextAttribute(ref string sValue, ref int nTypeIndex)
        {
            if (currentModel == null)
                return false;

            return currentModel.getNextAttribute(ref sValue, ref nTypeIndex);
        }

        public bool getNextAttributeType(ref string sName, ref int attType, ref string sUnit)
        {
            if (currentModel == null)
                return false;

            return currentModel.getNextAttributeType(ref sName, ref attType, ref sUnit);
        }

        public List<Triangle> getTriangles(VMSurface surface)
        {
            if (currentModel == null)
                return null;

            return currentModel.getTriangles(surface);
        }

        /// <summary>
        /// Null when no model is current.
        /// </summary>
        public List<MgdPluginGroup> getGroups()
        {
            if (currentModel != null)
                return currentModel.groups;

            return null;
        }

        /// <summary>
        /// Adds the group object itself, unlike the cloning done in setModel, initModel and
        /// getModel; without a current model the group is dropped.
        /// </summary>
        public void addOldGroup(MgdPluginGroup group)
        {
            if (currentModel != null)
                currentModel.oldGroups.Add(group);
        }

        /// <summary>
        /// Encodes a material as a negative 1-based number: -(i+1) for position i in _materialList,
        /// -(i+_materialList.Count+1) for position i in mats, and for an unknown name the code of
        /// "B_Col_LGrey" in _materialList, or -1 when that is absent too. E.g. with _materialList
        /// ["A","B"] and mats ["C"], "B" gives -2 and "C" gives -3.
        /// </summary>
        public int getMaterialIndex(string materialName)
        {
            try
            {
                int ret;

                int i = _materialList.FindIndex(delegate(string m) { return m == materialName; });

                if (i == -1)
                {
                    ret = -1;
                    i = mats.FindIndex(delegate(MgdPluginMaterial m) { return m.name == materialName; });
                    if (i == -1)
                    {
                        i = _materialList.FindIndex(delegate(string m) { return m == "B_Col_LGrey"; });

                        //1 basiert index
                        if (i != -1)
                            ret = -(i + 1);
                    }
                    else
                    {
                        //1 basiert index
                        ret = -(i + _materialList.Count + 1);
                    }
                }
                else
                {
                    //1 basiert index
                    ret = -(i + 1);
                }

                return ret;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + e.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// 0: no cut, 1: cut, 2: weld
        /// </summary>
        public CUT_MODE convertCutMode(int mode)
        {
            // Any value other than 0, 1 or 2 yields NO_CUT.
            CUT_MODE readerCutMode = CUT_MODE.NO_CUT;
            switch (mode)
            {
                case 0:
                    readerCutMode = CUT_MODE.NO_CUT;
                    break;
                case 1:
                    readerCutMode = CUT_MODE.CUT;
                    break;
                case 2:
                    readerCutMode = CUT_MODE.WELD;
                    break;
                default:
                    break;
            }
            return readerCutMode;
        }

        /// <summary>
        /// Maps 0 to 5 onto other, surface, breakline, network, alignment and corridors; any other
        /// value yields OTHER_GROUP.
        /// </summary>
        public GROUP_TYPE convertGroupType(int mode)
        {
            GROUP_TYPE readerType = GROUP_TYPE.OTHER_GROUP;
            switch (mode)
            {
                case 0:
                    readerType = GROUP_TYPE.OTHER_GROUP;
                    break;
                case 1:
                    readerType = GROUP_TYPE.SURFACE;
                    break;
                case 2:
                    readerType = GROUP_TYPE.BREAKLINE;
                    break;
                case 3:
                    readerType = GROUP_TYPE.NETWORK;
                    break;
                case 4:
                    readerType = GROUP_TYPE.ALIGNMENT;
                    break;
                case 5:
                    readerType = GROUP_TYPE.CORRIDORS;
                    break;
                default:
                    break;
            }
            return readerType;
        }
    }
}
