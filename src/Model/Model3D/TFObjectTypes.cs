/*
 * Keeps two trees of type definitions, object types and track types, which are read from and
 * written to XML with XmlSerializer, and answers compatibility questions between them by Guid.
 * Each tree is a list of root types whose Children nest further. Replacing a list rebuilds a flat
 * Guid-to-type dictionary over every node and relinks each node's ParentType, so lookups and
 * parent walks match the lists. The dialog manager classes load a plugin assembly once, find a
 * method by class and method name, call it through reflection with no target object, and show the
 * innermost exception in an error box on failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Text;

namespace SelroLia.Model.Model3D
{
    [XmlRoot("Types")]
    public class ObjectTypeManager
    {
        /// <summary>
        /// Flat index from Type Guid to every object type node at any depth of m_types. It is only
        /// rebuilt by UpdateMapObjects, so editing the tree in place without that call leaves
        /// lookups stale.
        /// </summary>
        private Dictionary< Guid, ObjectType  > m_object_types;
        /// <summary>
        /// Flat index over every node of m_tracks, built the same way as m_object_types but by
        /// UpdateMapTracks.
        /// </summary>
        private Dictionary< Guid, ObjectType  > m_track_types;
        /// <summary>
        /// Root track types only; nested tracks are reached through Children and the flat index.
        /// </summary>
        private List< ObjectType  > m_tracks;
        private List< ObjectType  > m_types;
        private QuantityManager m_quantitymanager;

        /// <summary>
        /// LoadFromFile rebuilds the maps and parent links itself after deserializing, so a loaded
        /// manager is consistent whether or not this setter ran.
        /// </summary>
        [XmlArray("ObjectTypes")]
        public List<ObjectType> ObjectTypes
        {
            get
            {
                return m_types;
            }
            // The index is rebuilt before parents are relinked. A null list throws in
            // BuildCacheTypes's foreach after m_types is already replaced, and a duplicate Guid
            // anywhere in the tree throws from Dictionary.Add, leaving the map partly filled.
            set
            {
                m_types = value;

                UpdateMapObjects();
                SetParents(m_types, null);
            }
        }

        [XmlArray("TrackTypes")]
        public List<ObjectType> TrackTypes
        {
            get
            {
                return m_tracks;
            }
            set
            {
                m_tracks = value;

                UpdateMapTracks();
                SetParents(m_tracks, null);
            }
        }

        /// <summary>
        /// Kept out of the XML. It is true only when neither root list has an entry, whatever the
        /// maps hold.
        /// </summary>
        [XmlIgnore]
        public bool Empty
        {
          get
          {
            return m_tracks.Count == 0 && m_types.Count == 0;
          }
        }

        /// <summary>
        /// Passed into every ObjectType.TestCompatible call. It stays null from the constructor
        /// until something assigns it.
        /// </summary>
        public QuantityManager QManager
        {
            get { return m_quantitymanager; }
            set { m_quantitymanager = value; }
        }

        /// <summary>
        /// Returns false when either Guid is empty or unknown. B is looked up only after A is
        /// found, and the final answer comes from A's TestCompatible with the current quantity
        /// manager.
        /// </summary>
        public bool TestObjectCompatible(Guid objA, Guid objB)
        {
            ObjectType objectType1 = this.FindObject(objA);
            if (objectType1 != null)
            {
                ObjectType objectType2 = this.FindObject(objB);
                if (objectType2 != null)
                {
                    return objectType1.TestCompatible(this.m_quantitymanager, objectType2);
                }
            }
            return false;
        }

        /// <summary>
        /// pobjB is cleared first, so when A is not found the caller gets null for both rather than
        /// a leftover value. When only B is missing, pobjA is still returned.
        /// </summary>
        internal bool TestObjectCompatible(Guid objA, Guid objB, ref ObjectType pobjA, ref ObjectType pobjB)
        {
            pobjB = null;
            pobjA = this.FindObject(objA);
            if (pobjA != null)
            {
                pobjB = this.FindObject(objB);
                if (pobjB != null)
                {
                    return pobjA.TestCompatible(this.m_quantitymanager, pobjB);
                }
            }
            return false;
        }

        internal bool TestObjectCompatible(ObjectType objA, List<string> parametersNameA, List<string> parametersValueA, ObjectType objB, List<string> parametersNameB, List<string> parametersValueB)
        {
            return true;
        }

        /// <summary>
        /// Tries the track itself, then each ancestor through ParentType, and stops at the first
        /// match. For example, if track T has parent P and the object accepts P's Type but not T's,
        /// the second pass returns true. This relies on parent links having been set.
        /// </summary>
        public bool TestObjectTrackCompatible(Guid objA, Guid trackA)
        {
            bool flag = false;
            ObjectType objectType = this.FindObject(objA);
            if (objectType != null)
            {
                for (ObjectType track = this.FindTrack(trackA); track != null && !flag; track = track.ParentType)
                  flag = objectType.TestTrackCompatible(track.Type);
            }
            return flag;
        }

        /// <summary>
        /// ptrackA receives the track that was looked up, not the ancestor that matched. It stays
        /// null when the object Guid is not found.
        /// </summary>
        internal bool TestObjectTrackCompatible(Guid objA, Guid trackA, ref ObjectType pobjA, ref ObjectType ptrackA)
        {
            bool flag = false;
            ptrackA = null;
            pobjA = this.FindObject(objA);
            if (pobjA != null)
            {
                ptrackA = this.FindTrack(trackA);
                for (ObjectType track = ptrackA; track != null && !flag; track = track.ParentType)
                  flag = pobjA.TestTrackCompatible(track.Type);
            }
            return flag;
        }

        internal bool TestObjectTrackCompatible(ObjectType objA, List<string> parametersNameA, List<string> parametersValueA, ObjectType objB, List<string> parametersNameB, List<string> parametersValueB)
        {
            return true;
        }

        /// <summary>
        /// Because the index is keyed by Type, a found track's Type equals the Guid used to find
        /// it. So this is true only when trackA equals trackB and that track is registered.
        /// </summary>
        public bool TestTrackCompatible(Guid trackA, Guid trackB)
        {
            bool flag = false;
            ObjectType objectType1 = this.FindTrack(trackA);
            if (objectType1 != null)
            {
                ObjectType objectType2 = this.FindTrack(trackB);
                if (objectType2 != null)
                {
                    flag = objectType2.Type.Equals(objectType1.Type);
                }
            }
            return flag;
        }

        internal bool TestTrackCompatible(ObjectType trackA, List<string> parametersNameA, List<string> parametersValueA, ObjectType trackB, List<string> parametersNameB, List<string> parametersValueB)
        {
            return true;
        }

        /// <summary>
        /// Same test as the two-Guid overload. ptrackB is cleared up front so it reads null
        /// whenever trackA is not found.
        /// </summary>
        internal bool TestTrackCompatible(Guid trackA, Guid trackB, ref ObjectType ptrackA, ref ObjectType ptrackB)
        {
            bool flag = false;
            ptrackB = null;
            ptrackA = this.FindTrack(trackA);
            if (ptrackA != null)
            {
                ptrackB = this.FindTrack(trackB);
                if (ptrackB != null)
                {
                    flag = ptrackA.Type.Equals(ptrackB.Type);
                }
            }
            return flag;
        }

        /// <summary>
        /// Starts with empty lists and maps so Empty, lookups and Save work before any load. No
        /// quantity manager is attached.
        /// </summary>
        public ObjectTypeManager()
        {
            m_object_types = new Dictionary<Guid, ObjectType>();
            m_track_types = new Dictionary<Guid, ObjectType>();
            m_tracks = new List<ObjectType>();
            m_types = new List<ObjectType>();
            m_quantitymanager = null;
        }

        /// <summary>
        /// Guid.Empty short-circuits to null without touching the map. Otherwise one dictionary
        /// lookup finds types at any nesting depth, and unknown ids give null.
        /// </summary>
        public ObjectType FindObject(Guid id)
        {
          ObjectType objectType = null;
          if (!id.Equals(Guid.Empty))
          {
            if (this.m_object_types.TryGetValue(id, out objectType))
            {
              return objectType;
            }
          }
          return null;
        }

        public ObjectType FindTrack(Guid id)
        {
          ObjectType objectType = null;
          if (!id.Equals(Guid.Empty))
          {
            if (this.m_track_types.TryGetValue(id, out objectType))
            {
              return objectType;
            }
          }
          return null;
        }

        /// <summary>
        /// Clearing first lets a rebuild after edits avoid duplicate-key failures from the old
        /// entries.
        /// </summary>
        public void UpdateMapObjects()
        {
            m_object_types.Clear();
            BuildCacheTypes(m_types, m_object_types);
        }

        public void UpdateMapTracks()
        {
            m_track_types.Clear();
            BuildCacheTypes(m_tracks, m_track_types);
        }

        /// <summary>
        /// Root types get a null ParentType and every child points at the node whose Children list
        /// holds it; tracks and objects are done independently.
        /// </summary>
        public void UpdateParents()
        {
            SetParents(m_tracks, null);
            SetParents(m_types, null);
        }

        /// <summary>
        /// Creates a track type with a fresh Guid and four default parameters whose values are
        /// plain strings, some comma-separated. It is not added to any list, so a caller must add
        /// it and call UpdateMapTracks and UpdateParents. The counter is read twice before the
        /// increment, so with counter 3 the names are Track_3 and TrackName_3 and the counter
        /// becomes 4.
        /// </summary>
        public static ObjectType NewTrackType()
        {
            ObjectType ret_track = new ObjectType();
            ret_track.Type = Guid.NewGuid();

            // Производим первоначальную инициализацию
            ret_track.Title = "Track_" + Globals.track_counter.ToString();
            ret_track.ObjectName = "TrackName_" + Globals.track_counter.ToString();
            ret_track.ParametersAsList.Add(new TypeParameter("MinSegmentLength", "0"));
            ret_track.ParametersAsList.Add(new TypeParameter("MinCurvatureRadius", "0"));
            ret_track.ParametersAsList.Add(new TypeParameter("SegmentTypes", "Polyline, SplineToPoint, SplineToPolyline, OnPath, OnSurface"));
            ret_track.ParametersAsList.Add(new TypeParameter("FractureAngles", "90, 60"));
            Globals.track_counter++;

            return ret_track;
        }

        /// <summary>
        /// Same naming scheme as NewTrackType but with its own counter and no default parameters.
        /// The result is likewise not registered anywhere.
        /// </summary>
        public static ObjectType NewObjectType()
        {
            ObjectType ret = new ObjectType();
            ret.Type = Guid.NewGuid();

            // Производим первоначальную инициализацию
            ret.Title = "Object_" + Globals.type_counter.ToString();
            ret.ObjectName = "ObjectName_" + Globals.type_counter.ToString();
            Globals.type_counter++;
            return ret;
        }

        /// <summary>
        /// Builds the serializer for this class; any failure there propagates unchanged.
        /// </summary>
        public static ObjectTypeManager LoadFromFile(string filePath)
        {
            ObjectTypeManager ret = null;
            XmlReader reader = null;
            XmlSerializer ser = null;
            try
            {
                Type[] types = { typeof(ObjectTypeManager) };
                ser = XmlSerializer.FromTypes(types)[0];
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                // The reader is closed on success and on failure, and exceptions are rethrown to
                // the caller.
                reader = XmlReader.Create(filePath);
                ret = (ObjectTypeManager)ser.Deserialize(reader);
                reader.Close();
                if(ret != null)
                {
                    // Deserialized nodes arrive without index entries or parent links, so both
                    // maps are rebuilt before parents are set.
                    ret.UpdateMapObjects();
                    ret.UpdateMapTracks();
                    ret.UpdateParents();	
                }
            }
            catch (Exception)
            {
                if (reader != null) reader.Close();
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Never returns false: success gives true and any failure throws after closing the writer.
        /// </summary>
        public bool SaveToFile(string filePath)
        {
            XmlWriter writer = null;
            XmlSerializer ser = null;
            try
            {
                Type[] types = { typeof(ObjectTypeManager) };
                ser = XmlSerializer.FromTypes(types)[0];
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = Encoding.UTF8;
                // Character checking is off, so the writer does not reject characters that are
                // invalid in XML text.
                settings.CheckCharacters = false;

                FileInfo fi = new FileInfo(filePath);
                // An existing file has its read-only flag cleared and is deleted first, so a
                // read-only target is replaced rather than failing at create time.
                if (fi.Exists)
                {
                    fi.IsReadOnly = false;
                    fi.Delete();
                }

                writer = XmlWriter.Create(filePath, settings);
                ser.Serialize(writer, this);
                writer.Close();
            }
            catch (Exception)
            {
                if (writer != null) writer.Close();
                throw;
            }

            return true;
        }

        /// <summary>
        /// Adds nodes depth-first with parent before children. A Guid repeated anywhere in the same
        /// tree, even between a parent and its child, makes Dictionary.Add throw, and a null
        /// Children list throws in foreach.
        /// </summary>
        private void BuildCacheTypes(List<ObjectType> types, Dictionary< Guid, ObjectType  > map_types)
        {
            foreach (ObjectType t in types)
            {
                map_types.Add(t.Type, t);
                BuildCacheTypes(t.Children, map_types);
            }
        }
        
        /// <summary>
        /// Recursion passes each node as the parent of its own Children, so only the top-level call
        /// uses null.
        /// </summary>
        private void SetParents(List<ObjectType> types, ObjectType Parent)
        {
            foreach (ObjectType t in types)
            {
                t.ParentType = Parent;
                SetParents(t.Children, t);
            }
        }
    };

    public class Utility
    {
        public enum PathMode { ReadOnly, CurrentUser, SearchPathToFile }
    }

    /// <summary>
    /// The constructor calls the abstract InitPaths, so a derived override runs before the derived
    /// constructor body. It must only assign names, not depend on state that body sets.
    /// </summary>
    public abstract class DialogManagerBase
    {
        private const uint MB_ICONERROR = 16;

        protected Assembly m_assemblyDialog;
        protected string m_dllName;
        protected string m_className;
        protected string m_editorMethodName;
        protected string m_editorWithParentMethodName;

        protected abstract void InitPaths();

        public DialogManagerBase()
        {
            m_assemblyDialog = null;
            InitPaths();
        }

        /// <summary>
        /// Returns null when any argument is blank, the plugin is not loaded, or no exported type
        /// has exactly this case-sensitive simple name. The first matching type wins, and
        /// Type.GetMethod finds a public method by name, throwing if it is overloaded; callers
        /// catch that.
        /// </summary>
        protected MethodInfo GetMethod(string className, string methodName, string exePath)
        {
            if (string.IsNullOrWhiteSpace(className) == false &&
                string.IsNullOrWhiteSpace(methodName) == false &&
                string.IsNullOrWhiteSpace(exePath) == false)
            {
                Assembly assembly = GetAssembly(exePath);
                if (assembly != null)
                {
                    Type[] types = assembly.GetExportedTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        Type type = types[i];
                        if (string.Equals(type.Name, className))
                        {
                            return type.GetMethod(methodName);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Once an assembly has loaded it is returned for every later call whatever exePath says.
        /// The path is plain concatenation, so m_dllName carries the leading separator. If the file
        /// is missing nothing is cached and the next call tries again.
        /// </summary>
        protected Assembly GetAssembly(string exePath)
        {
            if (m_assemblyDialog != null)
                return m_assemblyDialog;

            string pluginPath = exePath + m_dllName;
            if (File.Exists(pluginPath))
            {
                AssemblyName assemblyName = new AssemblyName();
                assemblyName.CodeBase = "file:///" + pluginPath;
                m_assemblyDialog = Assembly.Load(assemblyName);
            }

            return m_assemblyDialog;
        }

        /// <summary>
        /// Reflection wraps plugin failures in an outer exception, so the loop walks to the
        /// innermost one. Its text is copied into an unmanaged UTF-16 buffer for the native message
        /// call and freed afterwards. A null exception shows nothing.
        /// </summary>
        unsafe protected void ShowErrMessage(Exception ex)
        {
            if (ex != null )
            {
                if ( ex.InnerException != null )
                {
                    do {
                        ex = ex.InnerException;
                    }while( ex.InnerException != null );
                }

                IntPtr text = Marshal.StringToHGlobalUni(ex.ToString());
                Globals.ErrorMessageBox( (char*)text.ToPointer(), MB_ICONERROR );
                Marshal.FreeHGlobal(text);
            }
        }
    }

    /// <summary>
    /// Each public method resolves its plugin method by name on every call and invokes it with no
    /// target object. Failures are turned into an error box and a fallback return value.
    /// </summary>
    public class LibraryConfigurationManager : DialogManagerBase
    {
        protected string m_EditConfigurationMethod;
        protected string m_SelectFragmentMethod;
        protected string m_GetStandartsMethod;
        protected string m_GetDefaultFragmentsMethod;
        protected string m_GetAllFragmentsMethod;

        /// <summary>
        /// On .NET Framework this attribute lets the catch below also receive corrupted-state
        /// exceptions raised inside the plugin.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public void EditConfiguration(string filename, List<string> config, string exePath)
        {
            try
            {
                MethodInfo editor = GetMethod(m_className, m_EditConfigurationMethod, exePath);
                if (editor != null)
                {
                    object[] parameters = new object[2];
                    parameters[0] = filename;
                    parameters[1] = config;
                    // The same list object is handed over, so changes the plugin makes to config
                    // are visible to the caller. The return value is ignored.
                    editor.Invoke(null, parameters);
                }
            }
            catch (Exception err)
            {
                ShowErrMessage(err);
            }
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public KeyValuePair<string, string> SelectFragment(string filename, string configuration, string standart, string exePath)
        {
            try
            {
                MethodInfo editor = GetMethod(m_className, m_SelectFragmentMethod, exePath);
                if (editor != null)
                {
                    object[] parameters = new object[3];
                    parameters[0] = filename;
                    parameters[1] = configuration;
                    parameters[2] = standart;
                    // Unboxing a null result or casting another type throws inside the try, so the
                    // caller gets the error box and the null pair below.
                    return (KeyValuePair<string, string>)editor.Invoke(null, parameters);
                }
            }
            catch (Exception err)
            {
                ShowErrMessage(err);
            }
            // A pair of two nulls covers a missing method, missing assembly or failed call, so
            // callers cannot tell these apart.
            return new KeyValuePair<string, string>(null, null);
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public KeyValuePair<KeyValuePair<string, string>, SortedSet<string>> GetStandarts(string filename, string configuration, string exePath)
        {
            try
            {
                MethodInfo editor = GetMethod(m_className, m_GetStandartsMethod, exePath);
                if (editor != null)
                {
                    object[] parameters = new object[2];
                    parameters[0] = filename;
                    parameters[1] = configuration;
                    return (KeyValuePair<KeyValuePair<string, string>, SortedSet<string>>)editor.Invoke(null, parameters);
                }
            }
            catch (Exception err)
            {
                ShowErrMessage(err);
            }
            // Fallback is a null-keyed pair with a null set, so callers must check the set before
            // use.
            KeyValuePair<string, string> key = new KeyValuePair<string, string>(null, null);
            return new KeyValuePair<KeyValuePair<string, string>, SortedSet<string>>(key, null);
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public List<string> GetDefaultFragments(string filename, string configuration, string standart, string exePath)
        {
            try
            {
                MethodInfo editor = GetMethod(m_className, m_GetDefaultFragmentsMethod, exePath);
                if (editor != null)
                {
                    object[] parameters = new object[3];
                    parameters[0] = filename;
                    parameters[1] = configuration;
                    parameters[2] = standart;
                    return (List<string>)editor.Invoke(null, parameters);
                }
            }
            catch (Exception err)
            {
                ShowErrMessage(err);
            }
            // Null here means the method was missing or the call failed. An empty list only comes
            // from the plugin itself.
            return null;
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public List<string> GetAllFragments(string filename, string configuration, string standart, string exePath)
        {
            try
            {
                MethodInfo editor = GetMethod(m_className, m_GetAllFragmentsMethod, exePath);
                if (editor != null)
                {
                    object[] parameters = new object[3];
                    parameters[0] = filename;
                    parameters[1] = configuration;
                    parameters[2] = standart;
                    return (List<string>)editor.Invoke(null, parameters);
                }
            }
            catch (Exception err)
            {
                ShowErrMessage(err);
            }
            return null;
        }

        /// <summary>
        /// Only names are set here; they are resolved against the loaded assembly each time a
        /// method is called.
        /// </summary>
        protected override void InitPaths()
        {
            m_dllName = @"\TFLibraryManager.dll";
            m_className = "SelroLiaLibraryConfiguration";
            m_EditConfigurationMethod = "EditConfiguration";
            m_SelectFragmentMethod = "SelectFragment";
            m_GetStandartsMethod = "GetStandarts";
            m_GetDefaultFragmentsMethod = "GetDefaultFragments";
            m_GetAllFragmentsMethod = "GetAllFragments";
        }
    }

    /// <summary>
    /// Only assigns names. None of the members shown in this class call them.
    /// </summary>
    public class PipeStandardDialogManager : DialogManagerBase
    {
        protected string m_viewerMethod;

        protected override void InitPaths()
        {
            m_dllName = @"\PipeStandardsEditor.dll";
            m_className = "SelroLiaPipeStandardDialog";
            m_editorMethodName = "RunEditor";
            m_editorWithParentMethodName = "RunEditorWithParent";
            m_viewerMethod = "RunViewerWithParents";
        }
    }

    /// <summary>
    /// Sets the plugin file, class and method names. This class adds no methods that invoke them.
    /// </summary>
    public class ProdStructSchemeDialogManager : DialogManagerBase
    {
        protected string m_EditPSSchemeMethod;
        protected string m_EditSchemeObjectMethod;
        protected string m_RunGenerMethod;
        protected string m_NewRepOrSpecDlgMethod;
        protected string m_RegenerateReportsMethod;
        protected string m_AskUserAboutChangedSchemesMethod;
        protected string m_ExportObjectToExcelMethod;
        protected string m_EditReportProperties;

        protected override void InitPaths()
        {
            m_dllName = @"\TFPSSchemeEditor.dll";
            m_className = "SelroLiaSchemeDialogStarter";
            m_editorMethodName = "RunEditor";
            m_editorWithParentMethodName = "RunEditorWithParent";
            m_EditPSSchemeMethod = "EditProdStructScheme";
            m_EditSchemeObjectMethod = "EditSchemeObject";
            m_RunGenerMethod = "RunReportGeneration";
            m_NewRepOrSpecDlgMethod = "NewRepOrSpecDlg";
            m_RegenerateReportsMethod = "RegenerateReports";
            m_AskUserAboutChangedSchemesMethod = "AskUserAboutChangedSchemes";
            m_ExportObjectToExcelMethod = "ExportObjectToThirdParty";
            m_EditReportProperties = "EditReportProperties";
        }
    }
}
