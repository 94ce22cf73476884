/*
 * Finds module classes whose great-grandparent class is CModuleBase in every assembly loaded in
 * the current AppDomain. It creates one instance of each to read its type name, type code and
 * display name, and records the type in three lookup dictionaries. During the same scan it loads
 * SVG icons from a fixed folder under names built from the class name, then hands the image
 * dictionary to CModuleBase. The CreateModuleList overloads fill palette collections of
 * ModuleModel from those dictionaries. The CreateModuleBy methods build a fresh module, attach its
 * icon and call Init, so all of them depend on the constructor having filled the dictionaries
 * first.
 */
using LocalTool;
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace SaftyRelay8903.Database
{
    public class CModCreator
    {
        /// <summary>
        /// 模块类类型字典
        /// </summary>
        public Dictionary<string, Type> DictModuleByTypeName = new Dictionary<string, Type>();
        /// <summary>
        /// 模块类类型字典
        /// </summary>
        public Dictionary<int, Type> DictModuleByTypeCode = new Dictionary<int, Type>();
        /// <summary>
        /// 模块类类型字典
        /// </summary>
        public Dictionary<string, Type> DictModuleByClassName = new Dictionary<string, Type>();
        public List<Dictionary<string, Type>> m_listDicSubClass = new List<Dictionary<string, Type>>();
        /// <summary>
        /// SVG图像字典
        /// </summary>
        private Dictionary<string, DrawingImage> DicSvgImageByName = new Dictionary<string, DrawingImage>();
        /// <summary>
        /// SVG文件路径
        /// </summary>
        private string svgPath = @"Icons\svgsources\Svgs8903\";
        public CModCreator()
        {
            DictModuleByTypeName.Clear();
            DictModuleByTypeCode.Clear();
            DictModuleByClassName.Clear();
            // Assemblies loaded after this point are not scanned, so module classes must already
            // be loaded when the creator is built.
            Assembly[] asLoaded = AppDomain.CurrentDomain.GetAssemblies();
            try
            {
                List<Type> types = new List<Type>();
                for (int i = 0; i < asLoaded.Length; ++i)
                {
                    Type[] aTypes = asLoaded[i].GetTypes();
                    for (int j = 0; j < aTypes.Length; ++j)
                    {
                        // IsSubclassOf alone would also accept the direct children and
                        // grandchildren of CModuleBase; the BaseType chain keeps only classes
                        // three levels down, e.g. Leaf : Mid : Group : CModuleBase.
                        if (aTypes[j].IsSubclassOf(typeof(CModuleBase)) && aTypes[j].BaseType.BaseType.BaseType == typeof(CModuleBase))
                        {
                            types.Add(aTypes[j]);
                        }
                    }
                }

                for (int i = 0; i < types.Count(); ++i)
                {
                    // Each candidate needs a public parameterless constructor, because the
                    // instance is built only to read the values its constructor sets.
                    CModuleBase m = Activator.CreateInstance(types[i]) as CModuleBase;
                    string tName = m.m_TypeName;
                    int tCode = m.m_TypeCode;
                    string cName = types[i].Name;
                    // Adding only when the key is absent means duplicates are ignored silently
                    // rather than thrown, so scan order decides which type wins.
                    if (tName != null)
                    {
                        if (DictModuleByTypeName.ContainsKey(tName) == false)
                        {
                            DictModuleByTypeName.Add(tName, types[i]);
                        }
                    }

                    if (DictModuleByTypeCode.ContainsKey(tCode) == false)
                    {
                        DictModuleByTypeCode.Add(tCode, types[i]);
                    }

                    if (cName != null)
                    {
                        if (DictModuleByClassName.ContainsKey(cName) == false)
                        {
                            DictModuleByClassName.Add(cName, types[i]);
                        }
                    }

                    // Only the first matching branch runs, so a class matching several base types
                    // gets the icons of the earliest one; modules matching none get no icon.
                    if (m is CModuleBase_Sensor)
                    {
                        //名称添加_On、_Off后缀
                        DicSvgImageByName.Add(cName + "_On", CImageTool.ReadSvgImage(svgPath, cName + "_On"));
                        DicSvgImageByName.Add(cName + "_Off", CImageTool.ReadSvgImage(svgPath, cName + "_Off"));
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleSensorFloat)
                    {
                        DicSvgImageByName.Add(cName + "_On", CImageTool.ReadSvgImage(svgPath, cName + "_On"));
                        DicSvgImageByName.Add(cName + "_Off", CImageTool.ReadSvgImage(svgPath, cName + "_Off"));
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleInputPort)
                    {
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleFunctionBlockControl)
                    {
                        // The title icon key has no underscore, e.g. "FooTitle" beside "Foo".
                        DicSvgImageByName.Add(cName + "Title", CImageTool.ReadSvgImage(svgPath, cName + "Title"));
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleOutputPort)
                    {
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleBase_Comment)
                    {
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                    else if (m is CModuleExecutor)
                    {
                        // Executors get an extra "_Wiring" variant next to the plain icon.
                        DicSvgImageByName.Add(cName + "_Wiring", CImageTool.ReadSvgImage(svgPath, cName + "_Wiring"));
                        DicSvgImageByName.Add(cName, CImageTool.ReadSvgImage(svgPath, cName));
                    }
                }
                // Shared network icons that belong to no module class, added once after all
                // classes are processed.
                DicSvgImageByName.Add("NetGray", CImageTool.ReadSvgImage(svgPath, "NetGray"));
                DicSvgImageByName.Add("NetGrayRight", CImageTool.ReadSvgImage(svgPath, "NetGrayRight"));
                DicSvgImageByName.Add("NetSelected", CImageTool.ReadSvgImage(svgPath, "NetSelected"));
                DicSvgImageByName.Add("NetSelectedRight", CImageTool.ReadSvgImage(svgPath, "NetSelectedRight"));
            }
            catch (Exception)
            {

            }


            // Any exception in the try block, such as Dictionary.Add meeting a key already
            // present, ends the scan at that point. The dictionaries and icons keep only what was
            // added before it, and this call still runs with that partial set.
            CModuleBase.SetImageDictionary(DicSvgImageByName);
        }
        /// <summary>
        /// 复制类库创建模块
        /// </summary>
        /// <param name="SensorsModel"></param>
        /// <param name="FBsModel"></param>
        /// <param name="OtherModel"></param>
        public void CreateModuleList(ref ObservableCollection<ModuleModel> SensorsModel, ref ObservableCollection<ModuleModel> FBsModel, ref ObservableCollection<ModuleModel> OtherModel)
        {
            // Walks every registered class and sorts sensors, function blocks and comments into
            // three collections; classes of other kinds are not listed here. An icon that was
            // never loaded leaves image null for that entry.
            DrawingImage image;

            foreach (var item in DictModuleByClassName)
            {
                if (item.Value.IsSubclassOf(typeof(CModuleBase_Sensor)))
                {
                    string name = item.Key;
                    // A throwaway instance is created only to read the display name set by its
                    // constructor; Init is not called on it.
                    string Cname = (Activator.CreateInstance(item.Value) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(name, out image);
                    SensorsModel.Add(new ModuleModel(name, Cname, image));
                }
                else if (item.Value.IsSubclassOf(typeof(CModuleFunctionBlockControl)))
                {
                    string name = item.Key;
                    string Cname = (Activator.CreateInstance(item.Value) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(name, out image);
                    FBsModel.Add(new ModuleModel(name, Cname, image));
                }
                else if (item.Value.IsSubclassOf(typeof(CModuleBase_Comment)))
                {
                    string name = item.Key;
                    string Cname = (Activator.CreateInstance(item.Value) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(name, out image);
                    OtherModel.Add(new ModuleModel(name, Cname, image));
                }
            }
        }
        /// <summary>
        /// 数据库已有模块创建
        /// </summary>
        public void CreateModuleList(List<string> listModuleList_Sensors
            , List<string> listModuleList_FBsModel
            , List<string> listModuleList_ExecutorsModel
            , List<string> listModuleList_OtherModel
            , ref ObservableCollection<ModuleModel> SensorsModel
            , ref ObservableCollection<ModuleModel> FBsModel
            , ref ObservableCollection<ModuleModel> ExecutorsModel
            , ref ObservableCollection<ModuleModel> OtherModel)
        {
            // Builds the palettes from class-name lists, keeping their order. Names that are not
            // in DictModuleByClassName are skipped without error, and a missing icon gives a
            // ModuleModel with a null image.
            DrawingImage image;
            Type tmp;
            foreach (var item in listModuleList_Sensors)
            {

                tmp = null;
                image = null;
                if (DictModuleByClassName.TryGetValue(item, out tmp))
                {

                    // The instance exists only to read m_DisplayName; it is not stored or
                    // returned.
                    CModuleBase m = Activator.CreateInstance(tmp) as CModuleBase;
                    string displayName = m.m_DisplayName;
                    DicSvgImageByName.TryGetValue(item, out image);
                    m.m_ModuleImage = image;
                    SensorsModel.Add(new ModuleModel(item, displayName, image));
                }
            }

            foreach (var item in listModuleList_FBsModel)
            {

                tmp = null;
                image = null;
                if (DictModuleByClassName.TryGetValue(item, out tmp))
                {
                    // Same lookup as the sensor loop: the class name selects both the type and its
                    // plain icon.
                    string displayName = (Activator.CreateInstance(tmp) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(item, out image);
                    FBsModel.Add(new ModuleModel(item, displayName, image));
                }
            }
            foreach (var item in listModuleList_ExecutorsModel)
            {

                tmp = null;
                image = null;
                if (DictModuleByClassName.TryGetValue(item, out tmp))
                {
                    string displayName = (Activator.CreateInstance(tmp) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(item, out image);
                    ExecutorsModel.Add(new ModuleModel(item, displayName, image));
                }
            }
            foreach (var item in listModuleList_OtherModel)
            {

                tmp = null;
                image = null;
                if (DictModuleByClassName.TryGetValue(item, out tmp))
                {
                    string displayName = (Activator.CreateInstance(tmp) as CModuleBase).m_DisplayName;
                    DicSvgImageByName.TryGetValue(item, out image);
                    OtherModel.Add(new ModuleModel(item, displayName, image));
                }
            }
        }

        /// <summary>
        /// 动态创建模块
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public CModuleBase CreateModuleByTypeCode(int typeCode)
        {
            // Looks up the type by code, creates a new instance, assigns the icon under its
            // runtime class name, then calls Init. Init runs after m_ModuleImage is set, so it can
            // use the image. An unknown code returns null, and so does any exception from
            // construction or Init.
            DrawingImage image = null;
            Type type = null;
            try
            {
                if (DictModuleByTypeCode.TryGetValue(typeCode, out type))
                {
                    CModuleBase m = Activator.CreateInstance(type) as CModuleBase;
                    // The runtime class name is used because the icon keys are class names, not
                    // type codes.
                    DicSvgImageByName.TryGetValue(m.GetType().Name, out image);
                    m.m_ModuleImage = image;
                    m.Init();
                    return m;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 动态创建模块
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public CModuleBase CreateModuleByTypeName(string typeName)
        {
            DrawingImage image = null;
            Type type = null;
            try
            {
                // A null typeName makes TryGetValue throw ArgumentNullException, which the catch
                // below turns into a null result.
                if (DictModuleByTypeName.TryGetValue(typeName, out type))
                {
                    CModuleBase m = Activator.CreateInstance(type) as CModuleBase;
                    DicSvgImageByName.TryGetValue(m.GetType().Name, out image);
                    m.m_ModuleImage = image;
                    m.Init();
                    return m;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Creates a module from its short class name in the same way as the other two creators.
        /// Because DictModuleByClassName is keyed by the same name as the icons, className is used
        /// directly as the image key. An unknown or null name, or any exception, gives null.
        /// </summary>
        public CModuleBase CreateModuleByClassName(string className)
        {
            DrawingImage image = null;
            Type type = null;
            try
            {
                if (DictModuleByClassName.TryGetValue(className, out type))
                {
                    CModuleBase m = Activator.CreateInstance(type) as CModuleBase;
                    DicSvgImageByName.TryGetValue(className, out image);
                    m.m_ModuleImage = image;
                    m.Init();
                    return m;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
