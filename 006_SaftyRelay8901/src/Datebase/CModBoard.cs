/*
 * Holds the modules placed on a logic diagram, counts and orders them, wires their pins together,
 * and converts the diagram to and from a flat list of JSON records. CModCreator scans the loaded
 * assemblies once and maps each concrete module type by type name, type code and class name. It
 * also loads the SVG icons for those types. CModCollection owns one creator and asks it for every
 * new module, which it appends to m_listModule and subscribes to OnModuleContentChanged. Saving
 * renumbers modules by list position and stores each pin link as a module ID plus a pin index;
 * loading rebuilds the modules in the same order, so those IDs resolve back to the same positions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LocalTool;
using LocalTool.BaseINotify;
using System.Linq;

using LocalTool.Tools;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SaftyRelay8901.Database
{
    public class CModCollection : BaseModel
    {
        #region publicMember
        /// <summary>
        /// The live diagram. Created, recovered and loaded modules are appended here, and list
        /// position is what TranslateToJsonRecord turns into module IDs.
        /// </summary>
        public ObservableCollection<CModuleBase> m_listModule { get; set; } 
        /// <summary>
        /// Upper limit used by CheckNumOfFBs. It is assigned from the product in the constructor
        /// only after the count text has first been built.
        /// </summary>
        public int m_NumMaxFBs = 0;
        private int _numFBs;
        /// <summary>
        /// Assigning the count also rebuilds m_StrNumFBs, which raises the change notification; the
        /// maximum shown is whatever m_NumMaxFBs holds at that moment.
        /// </summary>
        public int m_NumFBs { 
            get { return _numFBs; } 
            set 
            { 
                _numFBs = value;
                // With a "LogicBlocks" resource prefix, a count of 3 and a maximum of 20, the text
                // ends in "3/20"; if the resource is missing, the null prefix concatenates as
                // empty and only "3/20" remains.
                m_StrNumFBs = string.Format((Application.Current.TryFindResource("LogicBlocks") as string) + "{0:D}/{1:D}", m_NumFBs, m_NumMaxFBs);
            } 
        }
        /// <summary>
        /// Set to true by RefreshIndexCalculate; nothing in this class resets it.
        /// </summary>
        public bool m_bFlagContentChanged = false;

        private string _strNumFBs;
        public string m_StrNumFBs
        {
            get { return _strNumFBs; }
            set
            {
                _strNumFBs = value;
                // Raises the notification so a bound count label refreshes.
                OnPropertyChanged("m_StrNumFBs");
            }
        }
        /// <summary>
        /// The handlers present on this event when a module is created are copied into that
        /// module's OnContentDataChanged. Handlers added later do not reach modules that already
        /// exist, and if the event is empty at that moment nothing is attached.
        /// </summary>
        public event EventHandler<EventArgs> OnModuleContentChanged;

        #endregion publicMember

        #region privateMember

        /// <summary>
        /// The field initializer runs before the constructor body, so the assembly scan and icon
        /// loading are finished before the constructor calls CreateModuleList.
        /// </summary>
        private CModCreator cModuleCreator = new CModCreator();
        #endregion privateMember

        #region ModelContent
        /// <summary>
        /// Palette descriptions for each group, filled once in the constructor from the product's
        /// lists of class names.
        /// </summary>
        public ObservableCollection<ModuleModel> m_SensorsModel = new ObservableCollection<ModuleModel>();
        public ObservableCollection<ModuleModel> m_FBsModel = new ObservableCollection<ModuleModel>();
        public ObservableCollection<ModuleModel> m_OtherModel = new ObservableCollection<ModuleModel>();
        #endregion

        public CModCollection(Product.CProductBase cProduct)
        {
            m_listModule = new ObservableCollection<CModuleBase>();
            m_NumFBs = 0;
            // m_NumMaxFBs is still 0 here, because it is read from the product two lines later.
            // The label therefore shows the maximum as 0 until m_NumFBs is next assigned, for
            // example by CheckNumOfFBs.
            m_StrNumFBs = string.Format((Application.Current.TryFindResource("LogicBlocks") as string) + "{0:D}/{1:D}", m_NumFBs, m_NumMaxFBs);
            // Only class names the creator has registered are listed; unknown names in the product
            // lists are skipped.
            cModuleCreator.CreateModuleList(cProduct.m_ListStrSensors, cProduct.m_ListStrFBs, cProduct.m_ListStrOthers, ref m_SensorsModel, ref m_FBsModel, ref m_OtherModel);
            m_NumMaxFBs = cProduct.NumOfMaxFBs;
        }
        /// <summary>
        /// Get all the sensorfbs classname and displayname
        /// </summary>
        /// <param name="listSensorClassName"></param>
        /// <param name="listSensorDisplayName"></param>
        /// <param name="listFBsClassName"></param>
        /// <param name="listFBsDisplayName"></param>
        public void GetAllSensorFBsClassName(out List<string> listSensorClassName,out List<string>listSensorDisplayName
            ,out List<string>listFBsClassName,out List<string>listFBsDisplayName, out List<string> listPortClassName, out List<string> listPortDisplayName)
        {
            listSensorClassName = new List<string>();
            listSensorDisplayName = new List<string>();
            listFBsClassName = new List<string>();
            listFBsDisplayName = new List<string>();
            listPortClassName = new List<string>();
            listPortDisplayName = new List<string>();
            // Each registered type is instantiated once just to read its display name, so the
            // class and display lists of each group stay index-aligned. Checks run in order, so a
            // type matching several base classes lands in the first matching group; types matching
            // none are left out.
            foreach (var kv in cModuleCreator.DictModuleByClassName)
            {
                if (kv.Value.IsSubclassOf(typeof(CModuleBase_Sensor)))
                {
                    listSensorClassName.Add(kv.Key);
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    listSensorDisplayName.Add(cMod.m_DisplayName);

                }
                else if (kv.Value.IsSubclassOf(typeof(CModuleFunctionBlockControl)))
                {
                    listFBsClassName.Add(kv.Key);
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    listFBsDisplayName.Add(cMod.m_DisplayName);

                }
                else if(kv.Value.IsSubclassOf(typeof(CModuleInputPort)) || kv.Value.IsSubclassOf(typeof(CModuleOutputPort)))
                {
                    listPortClassName.Add(kv.Key);
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    listPortDisplayName.Add(cMod.m_DisplayName);
                }
            }
        }
        /// <summary>
        /// 检查功能块数量是否超过允许的上限，超过上限则返回错误信息。若未超过则更新到界面
        /// </summary>
        /// <returns></returns>
        public string CheckNumOfFBs()
        {
            string strRet = null;
            int numFbs = 0;
            //查找界面上所有的功能块数量
            foreach (var item in m_listModule)
            {
                // Counts by runtime type, so every subclass of CModuleFunctionBlockControl counts,
                // wherever it sits in the list.
                if (item is CModuleFunctionBlockControl)
                    numFbs++;
            }
            // The limit is inclusive: with a maximum of 20, 20 blocks pass and 21 blocks return
            // the "MaxBlocksCount" resource text.
            if (numFbs > m_NumMaxFBs)
            {
                // On overflow, m_NumFBs and its label keep their previous values, and the caller
                // gets a non-null message.
                strRet = Application.Current.TryFindResource("MaxBlocksCount") as string;
                return strRet;
                
            }
            // Only a count within the limit reaches the label; returning null means success.
            m_NumFBs = numFbs;

            return strRet;

        }
        /// <summary>
        /// 通过模块类型码创建控件模块
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public CModuleBase CreateNewModuleByTypeCode(int typeCode)
        {

            // For an unknown code the creator returns null, and the subscription below then throws
            // a NullReferenceException, so callers see an exception rather than a null result.
            var module = cModuleCreator.CreateModuleByTypeCode(typeCode);
            module.OnContentDataChanged += OnModuleContentChanged;
            // Appending puts the module on the diagram at the next position, which becomes its ID
            // when the diagram is saved.
            m_listModule.Add(module);

            return module;
        }
        /// <summary>
        /// 通过模块类名称创建控件模块
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public CModuleBase CreateNewModuleByTypeName(string typeName)
        {

            // Same path as CreateNewModuleByTypeCode, but the lookup uses the instance-reported
            // m_TypeName. TranslateFromJsonRecord calls this method, and its catch turns a failed
            // lookup into -1.
            var module = cModuleCreator.CreateModuleByTypeName(typeName);
            module.OnContentDataChanged += OnModuleContentChanged;
            m_listModule.Add(module);

            return module;
        }
        /// <summary>
        /// 通过类名创建创建控件模块
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public CModuleBase CreateNewModuleByClassName(string className)
        {

            // The lookup uses the CLR class name, which is the key the palette ModuleModel entries
            // carry.
            var module = cModuleCreator.CreateModuleByClassName(className);
            module.OnContentDataChanged += OnModuleContentChanged;
            m_listModule.Add(module);

            return module;
        }
        /// <summary>
        /// 获取当前选中的模块管脚
        /// </summary>
        /// <returns></returns>
        public CModuleBase.CSubPin GetModulePinSelected()
        {

            // Scans modules in list order, and within each module its inputs before its outputs,
            // returning the first pin marked IsNetSelected; returns null when no pin is marked.
            foreach (var item in m_listModule)
            {
                foreach (var pin in item.m_ListInput)
                {
                    if(pin.IsNetSelected)
                    {
                        return pin;
                    }
                   
                }
                foreach (var pin in item.m_ListOutput)
                {
                    if (pin.IsNetSelected)
                    {
                        return pin;
                    }

                }

            }
            return null;

        }
        /// <summary>
        /// 创建新的关系
        /// </summary>
        /// <param name="cLine">关系模块</param>
        /// <param name="cPinOut">模块的输出管脚</param>
        /// <param name="cPinIn">输入管脚</param>
        /// <returns></returns>
        public int CreateNewRelationship(CModuleBase cLine, CModuleBase.CSubOutPin cPinOut, CModuleBase.CSubInPin cPinIn)
        {
            int retcode = 0;
            // The line module must have at least one input pin and one output pin; its output 0
            // feeds cPinIn and its input 0 is fed by cPinOut. If the target input refuses the link
            // with -1, nothing has been connected yet and -1 is returned.
            retcode = cPinIn.AddInput(cLine.m_ListOutput[0]);
            if (retcode == -1)
                return -1;
            // Each link is recorded on both pins, so the reverse reference is added right after
            // the forward one.
            cLine.m_ListOutput[0].AddOutput(cPinIn);

            // The source side is connected only after the target side has accepted, so a refused
            // target leaves the source pin untouched.
            cPinOut.AddOutput(cLine.m_ListInput[0]);
            cLine.m_ListInput[0].AddInput(cPinOut);

            if (retcode == -1)
                return -3;
            else if (retcode == -2)
            {
                // A -2 from AddInput still leaves all four links in place; only the return code
                // differs from the success value 1.
                return -4;
            }


            return 1;
            
        }
        /// <summary>
        /// 删除控件模块
        /// </summary>
        /// <param name="cModDel">要删除的模块</param>
        /// <returns></returns>
        public int DeleteModule(CModuleBase cModDel)
        {
            if (cModDel == null)
                return -1;
            // DeleteRelationship decides which modules leave the diagram, and each module it
            // returns is removed from the list. The method returns 1 even when that set is empty.
            var needDestroyed = cModDel.DeleteRelationship();
            foreach(var item in needDestroyed)
            {
                DeleteModuleFromCollection(item);
            }

            return 1;
        }
        /// <summary>
        /// 撤销功能模块
        /// </summary>
        /// <param name="cModDel">要恢复的模块</param>
        /// <returns></returns>
        public int RecoverModule(CModuleBase cModDel)
        {
            if (cModDel == null)
                return -1;
            // Mirrors DeleteModule. The modules that RecoverRelationship returns are appended at
            // the end of the list, so their positions, and therefore their IDs on the next save,
            // can differ from before the deletion.
            var needRestore = cModDel.RecoverRelationship();
            foreach (var item in needRestore)
            {
                AddModuleToCollection(item);
            }
            
            return 1;
        }

        private bool DeleteModuleFromCollection(CModuleBase cModDel)
        {
            // Returns false when the module is not in the list; DeleteModule ignores this result.
            return m_listModule.Remove(cModDel);
        }
        private void AddModuleToCollection(CModuleBase cModAdd)
        {

             m_listModule.Add(cModAdd);

        }

        /// <summary>
        /// 清除所有的功能模块
        /// </summary>
        public void ClearModuleCollection()
        {
            // Any exception raised during Clear, including one thrown by a collection-changed
            // handler, is swallowed, so callers cannot tell whether the list was emptied.
            try
            {
                m_listModule.Clear();
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// 清除功能模块选中状态
        /// </summary>
        public void ClearModuleAllSelected()
        {
            
            // Only module selection is cleared; pin IsNetSelected flags are left as they are.
            foreach (var item in m_listModule)
            {

                item.IsSelected = false;
            }
        }
        /// <summary>
        /// 获取选中的功能模块集合
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleAllSelected()
        {
            // Returns a snapshot list, so later selection changes do not alter it.
            return m_listModule.Where(x => x.IsSelected == true).ToList();
         
        }
        /// <summary>
        /// 清除控件描述集合选中状态
        /// </summary>
        public void ClearIcoAllSelected()
        {
            // Clears the entries of all three palette groups so that no palette icon stays
            // highlighted.
            foreach (var item in m_SensorsModel)
            {
                item.IsSelected = false;
            }
            foreach (var item in m_FBsModel)
            {
                item.IsSelected = false;
            }
            foreach (var item in m_OtherModel)
            {
                item.IsSelected = false;
            }
        }

       /// <summary>
       /// 获取所有的功能模块列表并排序
       /// </summary>
       /// <returns></returns>
        public  List<CModuleBase> GetModuleList_FBs()
        {
            List<CModuleBase> listLess = new List<CModuleBase>();
            List<CModuleBase> listGreater = new List<CModuleBase>();
            List<CModuleBase> retMod = new List<CModuleBase>();

            //先对功能模块筛选出来
            foreach (var item in m_listModule.ToList())
            {
                // The loop walks a copy of the list, so the live collection is only read here.
                if (item is CModuleFunctionBlockControl)
                {
                    // Frequency monitor blocks form their own group, which is placed before all
                    // other blocks regardless of their coordinates.
                    if (item is CMod_Frequency_Monitor)
                    {
                        listGreater.Add(item);
                    }
                    else
                    listLess.Add(item);
                }
            }
            //列表元素先按X值从小到大排序，再按Y大小排序
            listGreater = listGreater.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();
            // Example: a monitor at (300,10) and blocks at (50,20) and (50,5) come out as the
            // monitor, then (50,5), then (50,20); equal Left values fall back to Top.
            listLess = listLess.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();
            
            //把结果拼接起来
            foreach (var item in listGreater.Concat(listLess).ToArray())
            {
                // The result holds the same module objects, so writes through it reach the
                // diagram, as RefreshIndexCalculate relies on when it assigns indexes.
                retMod.Add(item);
            }
            //返回结果
            return retMod;
        }

        public List<CModuleBase> GetModuleList_Sensor()
        {
            List<CModuleBase> listLess = new List<CModuleBase>();

            //先对传感器模块筛选出来
            foreach (var item in m_listModule)
            {
                // Both sensor kinds are gathered together and share one sort by Left, then Top.
                if (item is CModuleSensor|| item is CModuleSensorFloat)
                    listLess.Add(item);
            }
            //列表元素先按X值从小到大排序，再按Y大小排序
            listLess = listLess.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();
           
            return listLess;
        }

        public List<CModuleBase> GetModuleList_OutputPort()
        {
            List<CModuleBase> listLess = new List<CModuleBase>();

            //先对输出端口模块筛选出来
            foreach (var item in m_listModule)
            {
                // Output ports are sorted the same way as sensors; GetAllOutputPort returns the
                // same set unsorted.
                if (item is CModuleOutputPort)
                    listLess.Add(item);
            }
            //列表元素先按X值从小到大排序，再按Y大小排序
            listLess = listLess.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();

            return listLess;
        }

        public List<CModuleBase> GetModuleList_InputPort()
        {
            List<CModuleBase> listLess = new List<CModuleBase>();

            //先对输入端口模块筛选出来
            foreach (var item in m_listModule)
            {
                // Input ports are sorted the same way; GetAllInputPort returns the same set
                // unsorted.
                if (item is CModuleInputPort)
                    listLess.Add(item);
            }
            //列表元素先按X值从小到大排序，再按Y大小排序
            listLess = listLess.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();

            return listLess;
        }
        /// <summary>
        /// 获取所有有效的联系列表
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_Line()
        {
            List<CModuleBase> listLess = new List<CModuleBase>();

            //先对连线模块筛选出来
            foreach (var item in m_listModule)
            {
                // Lines with an unconnected end are left out; the remaining lines keep list order
                // and are not sorted.
                if (item is CModuleLine && item.m_bIfAllConnected)
                    listLess.Add(item);

            }


            return listLess;
        }

        public void RefreshIndexCalculate()
        {
            //在按拓扑排序前先排个序
            var listFBs = GetModuleList_FBs();
            // Blocks are numbered from 1 in GetModuleList_FBs order: monitors first, then the rest
            // by position. The counter is a byte, so beyond 255 blocks it wraps to 0 in the
            // default unchecked context.
            byte i = 1;
            foreach (var item in listFBs)
            {
                item.m_IndexCalculate = i;
                i++;
            }
            var listSensors = GetModuleList_Sensor();
            foreach (var item in listSensors)
            {
                // A sensor takes the index of the module two steps upstream, following input pin 0
                // at each step. If either step has no connection, the sensor keeps its previous
                // index. The sensor and its upstream module each need at least one input pin. The
                // block pass above must run first, because this pass copies the numbers it has
                // just assigned.
                CModuleBase cSensorParent = item.m_ListInput[0].GetModuleConnected();
                if (cSensorParent== null)
                    continue;
                CModuleBase cSensorPorentParent = cSensorParent.m_ListInput[0].GetModuleConnected();
                if(cSensorPorentParent == null)
                    continue;
                // Example: blocks at Left 10 and 40 get 1 and 2, and a sensor whose two-step chain
                // reaches the block at 40 gets 2.
                item.m_IndexCalculate = cSensorPorentParent.m_IndexCalculate;
            }

            m_bFlagContentChanged = true;
        }


        /// <summary>
        /// Returns input ports in list order, unsorted.
        /// </summary>
        public List<CModuleBase> GetAllInputPort()
        {
            List<CModuleBase> listRet = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleInputPort)
                {
                    listRet.Add(item);
                }

            }
            return listRet;
        }

        /// <summary>
        /// Returns output ports in list order, unsorted.
        /// </summary>
        public List<CModuleBase> GetAllOutputPort()
        {
            List<CModuleBase> listRet = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleOutputPort)
                {
                    listRet.Add(item);
                }

            }
            return listRet;
        }

        public int TranslateFromJsonRecord(List<CJsonModuleObject> listJsonMod)
        {
            try
            {
                // Starts from an empty list, so the module created for record i sits at index i
                // with ID i+1; the second pass indexes m_listModule with the same i.
                m_listModule.Clear();
                Dictionary<int, CModuleBase> dicSearchModule = new Dictionary<int, CModuleBase>();
                //先创建模块及初始化参数及位置
                for (int i = 0; i < listJsonMod.Count(); i++)
                {
                    // Creating through CreateNewModuleByTypeName gives each module its images, its
                    // Init call and the current OnModuleContentChanged handlers.
                    var module = CreateNewModuleByTypeName(listJsonMod[i].m_TypeName);
                    if (module == null)
                    {
                        return -1;
                    }
                    // IDs are positional, matching how TranslateToJsonRecord numbers modules; the
                    // record's own m_ID is not read.
                    module.m_ID = i + 1;
                    module.SetPosition(listJsonMod[i].m_Left, listJsonMod[i].m_Top);
                    module.SaveModuleLastPt();
                    module.ParamTransFromStringArray(listJsonMod[i].m_listParam);
                    dicSearchModule.Add(i + 1, module);
                }
                //连接各个模块
                for (int i = 0; i < listJsonMod.Count(); i++)
                {
                    CModuleBase cMod = m_listModule[i];
                    CJsonModuleObject cJsonMod = listJsonMod[i];

                    // The module's own pin count drives this loop, so each record needs at least
                    // as many m_ListSubInPort entries. A shorter list throws, and the load returns
                    // -1.
                    for(int j = 0;j<cMod.m_ListInput.Count();j++)
                    {
                        CModuleBase cModulePort = null;
                        int idPort = cJsonMod.m_ListSubInPort[j].m_ID;
                        int indexOutPort = cJsonMod.m_ListSubInPort[j].m_indexTgtOutPin;
                        // ID 0, which is written for unconnected inputs, never matches because IDs
                        // start at 1, so that input stays free.
                        if (dicSearchModule.TryGetValue(idPort, out cModulePort))
                        {
                            // Only the input side is set here. The source's output side is
                            // restored from the source's own record in the loop below, so both
                            // records take part in one two-way link.
                            cMod.m_ListInput[j].AddInput(cModulePort.m_ListOutput[indexOutPort]);
                        }
                    }
                    // Each output pin record lists every input it feeds, so one output can restore
                    // several links.
                    for (int j = 0; j < cJsonMod.m_ListSubOutPort.Count; j++)
                    {
                        for (int k = 0; k < cJsonMod.m_ListSubOutPort[j].m_ListId.Count(); k++)
                        {
                            CModuleBase cModulePort = null;
                            int idPort = cJsonMod.m_ListSubOutPort[j].m_ListId[k].m_ID;
                            int indexInPort = cJsonMod.m_ListSubOutPort[j].m_ListId[k].m_indexTgtInPin;
                            if (dicSearchModule.TryGetValue(idPort, out cModulePort))
                            {
                                cMod.m_ListOutput[j].AddOutput(cModulePort.m_ListInput[indexInPort]);
                            }
                        }

                    }
                }
                // Indexes are recomputed from the restored wiring before success is reported.
                RefreshIndexCalculate();
            }
            catch (Exception e)
            {
                // Any failure, including an unknown type name or an out-of-range pin index,
                // returns -1 and leaves the modules created so far in the list.
                return -1;
            }
            return 1;
        }

        public int TranslateToJsonRecord(ref List<CJsonModuleObject> listJsonMod)
        {
            try
            {
                // Refreshes indexes so the saved modules carry current values; this also sets
                // m_bFlagContentChanged.
                RefreshIndexCalculate();
                //先对模块重新编号
                for (int i = 0; i < m_listModule.Count(); i++)
                {
                    // Renumbering must finish before the loop below, because links are written
                    // using the target's m_ID. After this step, IDs run 1..n in list order, which
                    // is the order TranslateFromJsonRecord recreates.
                    m_listModule[i].m_ID = i + 1;
                }
                // The caller's list is emptied and refilled; if an exception occurs, it is left
                // partly filled and -1 is returned.
                listJsonMod.Clear();

                for (int i = 0; i < m_listModule.Count(); i++)
                {
                    CJsonModuleObject jsonMod = new CJsonModuleObject();
                    jsonMod.m_ID = m_listModule[i].m_ID;
                    jsonMod.m_TypeName = m_listModule[i].m_TypeName;
                    jsonMod.m_DisplayName = m_listModule[i].m_DisplayName;
                    m_listModule[i].GetPosition(ref jsonMod.m_Left, ref jsonMod.m_Top);
                    jsonMod.m_listParam = m_listModule[i].ParamTransToStringArray();
                    jsonMod.m_ListSubInPort.Clear();
                    for (int j = 0; j < m_listModule[i].m_ListInput.Count();j++ )
                    {
                        CJsonModuleObject.CSubInPort subInPort = new CJsonModuleObject.CSubInPort();
                        if (m_listModule[i].m_ListInput[j].m_cPinConnected != null)
                        {
                            subInPort.m_ID = m_listModule[i].m_ListInput[j].m_cPinConnected.m_Parent.m_ID;
                            subInPort.m_indexTgtOutPin = m_listModule[i].m_ListInput[j].m_cPinConnected.m_index;
                        }
                        else
                        {
                            // 0 marks an unconnected input, since no module receives ID 0.
                            subInPort.m_ID = 0;
                            subInPort.m_indexTgtOutPin = 0;
                        }
                        jsonMod.m_ListSubInPort.Add(subInPort);
                    }

                    jsonMod.m_ListSubOutPort.Clear();
                    for (int j = 0; j < m_listModule[i].m_ListOutput.Count; j++)
                    {
                        CJsonModuleObject.CSubOutPort subOutPort = new CJsonModuleObject.CSubOutPort();
                        subOutPort.m_ListId.Clear();
                        // Example: an output wired to input 1 of module 3 and to input 0 of module
                        // 5 writes two entries, (3,1) and (5,0).
                        for (int k = 0; k < m_listModule[i].m_ListOutput[j].m_ListPinConnected.Count(); k++)
                        {
                            CJsonModuleObject.CSubOutPort.CModWithIndex modWithIndex = new CJsonModuleObject.CSubOutPort.CModWithIndex();
                            modWithIndex.m_indexTgtInPin = m_listModule[i].m_ListOutput[j].m_ListPinConnected[k].m_index;
                            modWithIndex.m_ID = m_listModule[i].m_ListOutput[j].m_ListPinConnected[k].m_Parent.m_ID;
                            subOutPort.m_ListId.Add(modWithIndex);
                        }
                        jsonMod.m_ListSubOutPort.Add(subOutPort);
                    }
             
                    listJsonMod.Add(jsonMod);
                }
            } 
            catch (Exception e)
            {
                return -1;
            }
            return 1;
        }

    }


    /// <summary>
    /// Registry of the concrete module types found by reflection, plus the icon images those types
    /// use; it also builds new module instances from any of the three keys.
    /// </summary>
    public class CModCreator
    {
        /// <summary>
        /// Keyed by the m_TypeName each type's instance reports. The next two maps use m_TypeCode
        /// and the CLR Type.Name as keys.
        /// </summary>
        public Dictionary<string, Type> DictModuleByTypeName = new Dictionary<string, Type>();
        public Dictionary<int, Type> DictModuleByTypeCode = new Dictionary<int, Type>();
        public Dictionary<string, Type> DictModuleByClassName = new Dictionary<string, Type>();
        public List<Dictionary<string, Type>> m_listDicSubClass= new List<Dictionary<string, Type>>();

        #region SvgDictionary
        /// <summary>
        /// Images keyed by class name, optionally with an "_On", "_Off" or "Title" suffix, plus
        /// four net images; this dictionary is handed to each module built by the CreateModuleBy
        /// methods.
        /// </summary>
        private Dictionary<string, DrawingImage> DicSvgImageByName = new Dictionary<string, DrawingImage>();
        /// <summary>
        /// Relative folder passed with each image name to CImageTool.ReadSvgImage.
        /// </summary>
        private string svgPath = @"Icons\svgsources\";
        #endregion SvgDictionary

        public CModCreator()
        {
            DictModuleByTypeName.Clear();
            DictModuleByTypeCode.Clear();
            DictModuleByClassName.Clear();
            // Only assemblies loaded at this point are scanned; types in assemblies loaded later
            // are not registered.
            Assembly[] assemblyArr = AppDomain.CurrentDomain.GetAssemblies();
            try
            {
                List<Type> ConcreteTypeCollection = new List<Type>();
                #region DictModuleByTypeName
                for (int j = 0; j < assemblyArr.Length; j++)
                {
                    foreach (Type type in assemblyArr[j].GetTypes())
                    {

                        //获取所有已加载程序集中的具体模块类型  
                        if (type.IsSubclassOf(typeof(CModuleBase))&& type.BaseType.BaseType.BaseType == typeof(CModuleBase))
                        {
                            ConcreteTypeCollection.Add(type);
                        }
                    }
                }
                for (int k = 0; k < ConcreteTypeCollection.Count(); k++)
                {
                    // Each type is instantiated once, so it needs a public parameterless
                    // constructor; its m_TypeName and m_TypeCode come from that instance.
                    var module = Activator.CreateInstance(ConcreteTypeCollection[k]) as CModuleBase;
                    string typeName = module.m_TypeName;
                    int typeCode = module.m_TypeCode;
                    string className = ConcreteTypeCollection[k].Name;
                    // Dictionary.Add throws on a duplicate key, and the catch below then ends the
                    // whole scan. Any other exception, such as a failed image read, has the same
                    // effect, leaving later types and the net images unregistered.
                    DictModuleByTypeName.Add(typeName, ConcreteTypeCollection[k]);
                    DictModuleByTypeCode.Add(typeCode, ConcreteTypeCollection[k]);
                    DictModuleByClassName.Add(className, ConcreteTypeCollection[k]);

                    #region SvgDictionary
                    // Branches are tried in order and only the first match loads images; module
                    // kinds matching no branch get no images.
                    if (module is CModuleBase_Sensor)
                    {
                        DicSvgImageByName.Add(className + "_On", CImageTool.ReadSvgImage(svgPath, className + "_On"));
                        DicSvgImageByName.Add(className + "_Off", CImageTool.ReadSvgImage(svgPath, className + "_Off"));
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));
                    }
                    else if (module is CModuleSensorFloat)
                    {
                        DicSvgImageByName.Add(className + "_On", CImageTool.ReadSvgImage(svgPath, className + "_On"));
                        DicSvgImageByName.Add(className + "_Off", CImageTool.ReadSvgImage(svgPath, className + "_Off"));
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));
                    }
                    else if (module is CModuleInputPort)
                    {
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));

                    }
                    else if (module is CModuleFunctionBlockControl)
                    {
                        DicSvgImageByName.Add(className + "Title", CImageTool.ReadSvgImage(svgPath, className + "Title"));
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));
                    }
                    else if (module is CModuleOutputPort)
                    {
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));
                    }
                    else if (module is CModuleBase_Comment)
                    {
                        DicSvgImageByName.Add(className, CImageTool.ReadSvgImage(svgPath, className));
                    }
                    else
                    {

                    }
                    #endregion SvgDictionary
                }
                #endregion
                // The net images are loaded only after every module type has been processed.
                DicSvgImageByName.Add("NetGray", CImageTool.ReadSvgImage(svgPath, "NetGray"));
                DicSvgImageByName.Add("NetGrayRight", CImageTool.ReadSvgImage(svgPath, "NetGrayRight"));
                DicSvgImageByName.Add("NetSelected", CImageTool.ReadSvgImage(svgPath, "NetSelected"));
                DicSvgImageByName.Add("NetSelectedRight", CImageTool.ReadSvgImage(svgPath, "NetSelectedRight"));
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// 初始化模块的描述
        /// </summary>
        /// <param name="SensorsModel"></param>
        /// <param name="FBsModel"></param>
        /// <param name="OtherModel"></param>
        public void CreateModuleList(ref ObservableCollection<ModuleModel> SensorsModel, ref ObservableCollection<ModuleModel> FBsModel, ref ObservableCollection<ModuleModel> OtherModel)
        {
            // Walks the registry in dictionary enumeration order and sorts types into three groups
            // by base class; types under none of the three are not listed.
            DrawingImage drawingImage;
            foreach (var kv in DictModuleByClassName)
            {
                if (kv.Value.IsSubclassOf(typeof(CModuleBase_Sensor)))
                {
                    string moduleClassName = kv.Key;
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    // A missing image leaves drawingImage null for that entry.
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    SensorsModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));

                }
                else if (kv.Value.IsSubclassOf(typeof(CModuleFunctionBlockControl)))
                {
                    string moduleClassName = kv.Key;
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    FBsModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));

                }
                else if (kv.Value.IsSubclassOf(typeof(CModuleBase_Comment)))
                {
                    string moduleClassName = kv.Key;
                    var cMod = Activator.CreateInstance(kv.Value) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    OtherModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));

                }
            }
        }
        /// <summary>
        /// 通过给定模块的字符串列表初始化功能控件的描述
        /// </summary>
        /// <param name="listModuleList_Sensors"></param>
        /// <param name="listModuleList_FBsModel"></param>
        /// <param name="listModuleList_OtherModel"></param>
        /// <param name="SensorsModel"></param>
        /// <param name="FBsModel"></param>
        /// <param name="OtherModel"></param>
        public void CreateModuleList(List<string> listModuleList_Sensors, List<string> listModuleList_FBsModel
            , List<string> listModuleList_OtherModel, ref ObservableCollection<ModuleModel> SensorsModel
            , ref ObservableCollection<ModuleModel> FBsModel, ref ObservableCollection<ModuleModel> OtherModel)
        {
            // Unlike the overload above, order and membership follow the caller's lists. Names not
            // registered as class names are skipped silently, and a name listed twice appears
            // twice.
            DrawingImage drawingImage;
            Type tmpType;
            foreach (var item in listModuleList_Sensors)
            {
                tmpType = null;

                drawingImage = null;
                if (DictModuleByClassName.TryGetValue(item, out tmpType))
                {
                    string moduleClassName = item;
                    var cMod = Activator.CreateInstance(tmpType) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    SensorsModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));
                }
            }
            foreach (var item in listModuleList_FBsModel)
            {
                tmpType = null;
                drawingImage = null;
                if (DictModuleByClassName.TryGetValue(item, out tmpType))
                {

                    string moduleClassName = item;
                    var cMod = Activator.CreateInstance(tmpType) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    FBsModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));
                }
            }
            foreach (var item in listModuleList_OtherModel)
            {
                tmpType = null;

                drawingImage = null;
                if (DictModuleByClassName.TryGetValue(item, out tmpType))
                {
                    string moduleClassName = item;
                    var cMod = Activator.CreateInstance(tmpType) as CModuleBase;
                    string moduleDisplayName = cMod.m_DisplayName;
                    DicSvgImageByName.TryGetValue(moduleClassName, out drawingImage);

                    OtherModel.Add(new ModuleModel(moduleClassName, moduleDisplayName, drawingImage));
                }
            }
        }
        /// <summary>
        /// 通过模块类型码创建模块实例
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public CModuleBase CreateModuleByTypeCode(int typeCode)
        {
            // Returns null for an unknown code and for any exception thrown by construction,
            // SetImageDictionary or Init.
            Type tmpType = null;
            try
            {
                if (DictModuleByTypeCode.TryGetValue(typeCode, out tmpType))
                {
                    var module = Activator.CreateInstance(tmpType) as CModuleBase;
                    // The images are handed over before Init runs.
                    module.SetImageDictionary(DicSvgImageByName);
                    module.Init();
                    return module;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                return null;
            }

        }
        /// <summary>
        /// 通过模块类名称创建模块
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public CModuleBase CreateModuleByTypeName(string typeName)
        {
            Type tmpType = null;
            try
            {
                // The key is the instance-reported m_TypeName, the value stored in JSON records;
                // unknown names and exceptions both yield null.
                if (DictModuleByTypeName.TryGetValue(typeName, out tmpType))
                {
                    var module = Activator.CreateInstance(tmpType) as CModuleBase;
                    module.SetImageDictionary(DicSvgImageByName);
                    module.Init();
                    return module;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                return null;
            }
           



        }
        /// <summary>
        /// 通过类名创建模块
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public CModuleBase CreateModuleByClassName(string className)
        {
            Type tmpType = null;
            try
            {
                // The key is the CLR class name; unknown names and exceptions both yield null.
                if (DictModuleByClassName.TryGetValue(className, out tmpType))
                {
                    var module = Activator.CreateInstance(tmpType) as CModuleBase;
                    module.SetImageDictionary(DicSvgImageByName);
                    module.Init();
                    return module;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                return null;
            }


          


        }
    }
}
