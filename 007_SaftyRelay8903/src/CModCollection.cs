/*
 * Keeps the editing-canvas state for a safety-relay logic diagram: `m_listModule` holds every
 * placed module (ports, sensors, function blocks, executors, lines), and four icon collections
 * hold the palettes. The constructor fills the palettes through the shared creator and seeds the
 * product's port modules. Every new module then comes from the creator, is subscribed to
 * `OnModuleContentChanged` and is appended to `m_listModule`. Query methods filter that list by
 * type, some sorted by Left then Top. `RefreshIndexCalculate` numbers function blocks and copies
 * port data into wired sensors and executors. The JSON methods save and rebuild the canvas, using
 * list position plus one as the module ID that links pins.
 */
namespace SaftyRelay8903.Database {
    using LocalTool.BaseINotify;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class CModCollection : BaseModel
    {
        #region Class and Attributes

        /// <summary>
        /// Single creator shared by palette building, module creation by code, type name or class
        /// name, and the class-name enumeration in `GetAllSensorFBsClassName`.
        /// </summary>
        private CModCreator cModuleCreator = new CModCreator();
        /// <summary>
        /// 最大功能快數量
        /// </summary>
        public int m_NumMaxFBs = 0;
        /// <summary>
        /// 最大類比功能快數量 
        /// </summary>
        public int m_NumMaxAnalogFBs = 0;
        /// <summary>
        /// 功能總數
        /// </summary>
        private int _numFBs = 0;

        /// <summary>
        /// 標記資料是否有改變
        /// </summary>
        public bool m_bFlagContentChanged = false;
        /// <summary>
        /// Each assignment rebuilds `m_StrNumFBs` as the `LogicBlocks` resource text followed by
        /// count/limit, where the limit is both maxima added together. For example, 5 blocks with
        /// maxima 20 and 4 give the suffix "5/24". The limits are read when the setter runs, so the
        /// text reflects the maxima current at that moment.
        /// </summary>
        public int m_NumFBs
        {
            get { return _numFBs; }
            set
            {
                _numFBs = value;

                m_StrNumFBs = string.Format
                (
                    (System.Windows.Application.Current.TryFindResource("LogicBlocks") as string) + "{0:D}/{1:D}",
                    m_NumFBs,
                    m_NumMaxFBs + m_NumMaxAnalogFBs
                );
            }
        }

        private string _strNumFBs = null;
        /// <summary>
        /// Raises `OnPropertyChanged` so bound UI text updates. The constructor also writes it
        /// directly, bypassing the `m_NumFBs` setter.
        /// </summary>
        public string m_StrNumFBs
        {
            get { return _strNumFBs; }
            set
            {
                _strNumFBs = value;
                OnPropertyChanged("m_StrNumFBs");
            }
        }

        /// <summary>
        /// 模組List 
        /// </summary>
        public ObservableCollection<CModuleBase> m_listModule = new ObservableCollection<CModuleBase>();
        /// <summary>
        /// 感器的ICO
        /// </summary>
        public ObservableCollection<ModuleModel> m_SensorsModel = new ObservableCollection<ModuleModel>();
        /// <summary>
        /// 功能塊的ICO
        /// </summary>
        public ObservableCollection<ModuleModel> m_FBsModel = new ObservableCollection<ModuleModel>();
        /// <summary>
        /// 輸出的ICO
        /// </summary>
        public ObservableCollection<ModuleModel> m_ExecutorsModel = new ObservableCollection<ModuleModel>();
        /// <summary>
        /// 連接埠的ICO
        /// </summary>
        public ObservableCollection<ModuleModel> m_OtherModel = new ObservableCollection<ModuleModel>();
        #endregion


        //----------------------------------------编辑画布--------------------------------
        public event EventHandler<EventArgs> OnModuleContentChanged;

        #region Constructor
        /// <summary>
        /// Both maxima are still 0 when `m_NumFBs` is first set here, so the counter text starts at
        /// 0/0. The limits are copied from the product only at the end, so later `m_NumFBs`
        /// assignments show the real total.
        /// </summary>
        public CModCollection(Product.CProductBase cProduct)
        {
            m_NumFBs = 0;
            m_StrNumFBs = string.Format(
                (System.Windows.Application.Current.TryFindResource("LogicBlocks") as string) + "{0:D}/{1:D}",
                m_NumFBs,
                m_NumMaxFBs);

            // Palette collections are passed by ref, so the creator may fill them or replace them
            // with new instances.
            cModuleCreator.CreateModuleList(
                cProduct.m_ListStrSensors,
                cProduct.m_ListStrFBs,
                cProduct.m_ListStrExecutors,
                cProduct.m_ListStrOthers,
                ref m_SensorsModel,
                ref m_FBsModel,
                ref m_ExecutorsModel,
                ref m_OtherModel);
            // Port modules are placed into `m_listModule` before anything else. `GetPort` and
            // `TranslateFromJsonRecord` later look them up by display name instead of creating new
            // ones.
            InitPort(cProduct);
            m_NumMaxFBs = cProduct.NumOfMaxFBs;
            m_NumMaxAnalogFBs = cProduct.NumOfMaxAnalogFBs;
        }

        #endregion

        #region Port Data

        /// <summary>
        /// 根据不同的产品型號添加port
        /// </summary>
        /// <param name="cProduct"></param>
        public void InitPort(Product.CProductBase cProduct)
        {
            // Clearing first lets `InitPort` be called again without duplicating ports. A product
            // matching none of the three branches leaves the canvas with no ports.
            m_listModule.Clear();
            if (cProduct is Product.CProduct_8501)
            {
                (cProduct as Product.CProduct_8501).PortInit(ref m_listModule);
            }
            else if (cProduct is Product.CProduct_8502)
            {
                (cProduct as Product.CProduct_8502).PortInit(ref m_listModule);
            }
            else if (cProduct is Product.CProduct_8903)
            {
                (cProduct as Product.CProduct_8903).PortInit(ref m_listModule);
            }
        }
        #endregion

        /// <summary>
        /// 獲取所有的功能塊
        /// </summary>
        public void GetAllSensorFBsClassName(
            out List<string> listSensorClassName,
            out List<string> listSensorDisplayName,
            out List<string> listFBsClassName,
            out List<string> listFBsDisplayName,
            out List<string> listPortClassName,
            out List<string> listPortDisplayName
            )
        {
            // Each output list is created fresh, so all six are non-null even when the creator's
            // dictionary is empty.
            listSensorClassName = new List<string>();
            listSensorDisplayName = new List<string>();
            listFBsClassName = new List<string>();
            listFBsDisplayName = new List<string>();
            listPortClassName = new List<string>();
            listPortDisplayName = new List<string>();

            // Classifies each registered class by base type; the first matching branch wins, and
            // types matching none are skipped. Each class-name list stays index-aligned with its
            // display-name list, in the dictionary's enumeration order.
            foreach (var item in cModuleCreator.DictModuleByClassName)
            {
                if (item.Value.IsSubclassOf(typeof(CModuleBase_Sensor)))
                {
                    listSensorClassName.Add(item.Key);
                    // A throwaway instance is built with `Activator.CreateInstance` only to read
                    // its `m_DisplayName`. This needs a public parameterless constructor on the
                    // type.
                    CModuleBase temp = Activator.CreateInstance(item.Value) as CModuleBase;
                    listSensorDisplayName.Add(temp.m_DisplayName);
                }
                else if (item.Value.IsSubclassOf(typeof(CModuleFunctionBlockControl)))
                {
                    listFBsClassName.Add(item.Key);
                    CModuleBase temp = Activator.CreateInstance(item.Value) as CModuleBase;
                    listFBsDisplayName.Add(temp.m_DisplayName);
                }
                else if (item.Value.IsSubclassOf(typeof(CModuleInputPort)) || item.Value.IsSubclassOf(typeof(CModuleOutputPort)))
                {
                    listPortClassName.Add(item.Key);
                    CModuleBase temp = Activator.CreateInstance(item.Value) as CModuleBase;
                    listPortDisplayName.Add(temp.m_DisplayName);
                }
            }
        }


       


        /// <summary>
        /// 檢測模組中邏輯功能塊數量是否允許
        /// </summary>
        /// <returns>空字符表示合符，其他則回報錯誤訊息</returns>
        public string CheckNumOfFBs()
        {
            // Returns null when both limits hold, otherwise the localized error text. `m_NumFBs`
            // is updated only on success, so the counter keeps its previous value when a limit is
            // exceeded.
            string Msg = null;
            int iNumFB = 0;
            int iNumAnalogFB = 0;
            foreach (var item in m_listModule)
            {
                //檢查普通的數字功能塊 
                if (item is CModuleFunctionBlockControl)
                {
                    // Linearization modules also land here when they are function blocks, as
                    // `GetModuleList_FBs` treats them. The subtraction below therefore yields the
                    // digital-only count.
                    iNumFB++;
                }

                //檢查類比性質的功能塊
                if (item is CMod_Linearization_Current || item is CMod_Linearization_Voltage)
                {
                    iNumAnalogFB++;
                }
            }

            //檢測類比性質的輸入訊號有沒有超過產品允許最大值
            if (iNumAnalogFB > m_NumMaxAnalogFBs)
            {
                Msg = System.Windows.Application.Current.TryFindResource("MaxBlocksAnalogCount") as string;
                return Msg;
            }
            else
            {
                // Example: 10 function blocks, 2 of them linearization, with maxima 8 and 4. The
                // analog check gives 2 ≤ 4 and the digital check gives 10 − 2 = 8 ≤ 8, so the
                // method passes and sets `m_NumFBs` to 10.
                if (iNumFB - iNumAnalogFB > m_NumMaxFBs)
                {
                    Msg = System.Windows.Application.Current.TryFindResource("MaxBlocksCount") as string;
                    return Msg;
                }
            }
            m_NumFBs = iNumFB;
            return Msg;
        }

        /// <summary>
        /// 由模組類型代碼創建新的模組
        /// </summary>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public CModuleBase CreateNewModuleByTypeCode(int typeCode)
        {
            // An unknown code yields null and leaves the canvas unchanged. `+=` copies the event's
            // current delegate list, so handlers added to `OnModuleContentChanged` afterwards do
            // not reach modules created before them.
            CModuleBase temp = cModuleCreator.CreateModuleByTypeCode(typeCode);
            if (temp == null)
            {
                return null;
            }
            temp.OnContentDataChanged += OnModuleContentChanged;
            m_listModule.Add(temp);
            return temp;
        }

        /// <summary>
        /// Same steps as `CreateNewModuleByTypeCode`, keyed by the type name that
        /// `TranslateToJsonRecord` stores in each record.
        /// </summary>
        public CModuleBase CreateNewModuleByTypeName(string typeName)
        {
            CModuleBase temp = cModuleCreator.CreateModuleByTypeName(typeName);
            if (temp == null)
            {
                return null;
            }
            temp.OnContentDataChanged += OnModuleContentChanged;
            m_listModule.Add(temp);
            return temp;
        }

        /// <summary>
        /// Same steps again, keyed by the class names listed by `GetAllSensorFBsClassName`.
        /// </summary>
        public CModuleBase CreateNewModuleByClassName(string className)
        {
            CModuleBase temp = cModuleCreator.CreateModuleByClassName(className);
            if (temp == null)
            {
                return null;
            }
            temp.OnContentDataChanged += OnModuleContentChanged;
            m_listModule.Add(temp);
            return temp;
        }


        /// <summary>
        /// 获取有哪些pin被选中
        /// </summary>
        /// <returns></returns>
        public CModuleBase.CSubPin GetModulePinSelected()
        {
            // Scans modules in list order, checking input pins before output pins. Returns the
            // first pin with `IsNetSelected` set, or null when none is selected.
            foreach (var item in m_listModule)
            {
                foreach (var item_sub in item.m_ListInput)
                {
                    if (item_sub.IsNetSelected)
                    {
                        return item_sub;
                    }
                }

                foreach (var item_sub in item.m_ListOutput)
                {
                    if (item_sub.IsNetSelected)
                    {
                        return item_sub;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// 重要函數!!!
        /// Solidworks模式的繪圖邏輯。 
        /// 建立新的連結關係
        /// <para> 由OutPin直接拉線到InPin</para>
        /// </summary>
        /// <param name="cLine"></param>
        /// <param name="cPinOut">線來源端的OutPin</param>
        /// <param name="cPinIn">線牽引端的InPin</param>
        /// <returns>1正確。-1已有線連接。-2不允許斷開連接</returns>
        public int CreateNewRelationship(CModuleBase cLine, CModuleBase.CSubOutPin cPinOut, CModuleBase.CSubInPin cPinIn)
        {
            // The line module's first input and output pins are linked to the two endpoints before
            // the target pin is asked. When the target refuses, those line-side links have already
            // been made.
            int res = 1;
            //先加入指向
            cLine.m_ListOutput[0].AddOutput(cPinIn);
            cLine.m_ListInput[0].AddInput(cPinOut);

            //由線牽引端的InPin來控制
            res = cPinIn.AddInput(cLine.m_ListOutput[0]);
            if (res == -1) return -1;

            //由線來源端的OutPin來控制
            cPinOut.AddOutput(cLine.m_ListInput[0]);
            if (res == -1) return -3;

            if (res == -2)
                return -4;

            return 1;
        }

        /// <summary>
        /// 刪除繪圖模組
        /// </summary>
        /// <param name="cModDel"></param>
        public int DeleteModule(CModuleBase cModDel)
        {
            // The modules returned by `DeleteRelationship` decide what leaves the canvas; whether
            // `cModDel` itself is removed depends on that list. A null argument returns -1 with no
            // change.
            if (cModDel == null)
                return -1;
            List<CModuleBase> listOut = cModDel.DeleteRelationship();
            foreach (var item in listOut)
            {
                DeleteModuleFromCollection(item);
            }
            return 1;
        }
        public int RecoverModule(CModuleBase cModDel)
        {
            if (cModDel == null)
                return -1;
            // Mirror of `DeleteModule`. Restored modules are appended at the end of the list, so
            // their position, and the ID later saved for them, can differ from before deletion.
            List<CModuleBase> listOut = cModDel.RecoverRelationship();
            foreach (var item in listOut)
            {
                AddModuleToCollection(item);
            }
            return 1;
        }


        /// <summary>
        /// 刪除繪圖模組
        /// </summary>
        /// <param name="cModDel"></param>
        bool DeleteModuleFromCollection(CModuleBase cModDel)
        {
            // Returns false when the module is not in the list; `DeleteModule` ignores this
            // result.
            return m_listModule.Remove(cModDel);
        }

        /// <summary>
        /// 加入繪圖模組
        /// </summary>
        /// <param name="cModAdd"></param>
        void AddModuleToCollection(CModuleBase cModAdd)
        {
            m_listModule.Add(cModAdd);
        }

        /// <summary>
        /// 清除繪圖畫布上的所有感測器、執行器、邏輯塊，其他不動，若不成功則丟出異常
        /// </summary>
        public void ClearModuleCollectionForUpload()
        {
            // Targets are collected first and deleted in a second loop, because removing from an
            // `ObservableCollection` while enumerating it throws. Port and line modules are not
            // collected, though `DeleteModule` may still remove lines tied to a deleted module.
            // Any exception is caught and dropped, so callers get no signal and the canvas may be
            // only partly cleared.
            try
            {
                //[bug] 不能for刪除 
                List<CModuleBase> toBeDeleted = new List<CModuleBase>();
                foreach (var item in m_listModule)
                {
                    //只允許感測器刪除，不允許出輸出埠刪除 
                    if (item is CModuleBase_Sensor)
                    {
                        toBeDeleted.Add(item);
                    }
                    else if (item is CModuleExecutor)
                    {
                        toBeDeleted.Add(item);
                    }
                    else if (item is CModuleFunctionBlockControl)
                    {
                        toBeDeleted.Add(item);
                    }
                }

                foreach (var item in toBeDeleted)
                {
                    DeleteModule(item);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 清除模組畫布上的所有資料
        /// </summary>
        public void ClearModuleCollection()
        {
            // Removes ports as well. `InitPort` must run again before `GetPort` or
            // `TranslateFromJsonRecord` can find any port. The exception is rethrown unchanged.
            try
            {
                //[bug] 不能for刪除
                m_listModule.Clear();
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 清除模組畫布上的選取狀態 
        /// </summary>
        public void ClearModuleAllSelected()
        {
            // Resets only the canvas selection; palette icons are handled by
            // `ClearIcoAllSelected`.
            foreach (var item in m_listModule)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// 獲取模組畫布上被選取的模組List
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleAllSelected()
        {
            // `ToList` takes a snapshot, so a caller may delete the returned modules from
            // `m_listModule` while iterating them.
            var query = from item in m_listModule
                        where (item.IsSelected == true)
                        select item;

            return query.ToList();
        }

        /// <summary>
        /// 清除icon (感测器、执行器、邏輯塊、其他) 畫布上的選取狀態 
        /// </summary>
        public void ClearIcoAllSelected()
        {
            // Resets the selection flag in all four palette collections; the canvas modules are
            // untouched.
            foreach (var item in m_SensorsModel)
            {
                item.IsSelected = false;
            }
            foreach (var item in m_ExecutorsModel)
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
        /// 獲取模組畫布上的除開感测、執行器以外的所有模組List
        /// 並且排序
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_FBs()
        {
            // Only function blocks are kept. Linearization ones go to the analog list and the rest
            // to the normal list.
            List<CModuleBase> listFBs = new List<CModuleBase>();
            List<CModuleBase> listAnalog = new List<CModuleBase>();
            List<CModuleBase> listOut = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleFunctionBlockControl)
                {
                    if (item is CMod_Linearization_Current || item is CMod_Linearization_Voltage)
                        listAnalog.Add(item);
                    else
                        listFBs.Add(item);
                }
            }
            //ListAnalog 依順序排列
            listAnalog = listAnalog
                .OrderBy(o => o.Left)
                .ThenBy(o => o.Top)
                .ToList();
            //ListFBs 依順序排列
            listFBs = listFBs
                .OrderBy(o => o.Left)
                .ThenBy(o => o.Top)
                .ToList();
            //先處理Normal fb再處理Analog fb
            CModuleBase[] arrayCModBase = listFBs.Concat(listAnalog).ToArray();
            foreach (var item in arrayCModBase)
            {
                listOut.Add(item);
            }
            return listOut;
        }
        /// <summary>
        /// 獲取模組畫布上所有感测器模組List
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_Sensor()
        {
            // Unsorted; modules appear in `m_listModule` order.
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in this.m_listModule)
            {
                if (item is CModuleBase_Sensor)
                {
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// 獲取模組畫布上所有輸出模組List
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_Executor()
        {
            // Unsorted. Matches `CModuleBase_Executor`, whereas `ClearModuleCollectionForUpload`
            // selects by `CModuleExecutor`.
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in this.m_listModule)
            {
                if (item is CModuleBase_Executor)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 獲取模組畫布上所有連接埠模組List
        /// <para>排序：左到右、上到下</para>
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_OutputPort()
        {
            //由 左到右 排列
            List<CModuleBase> list = new List<CModuleBase>();
            // Matches `CModuleOutputPort`, unlike `GetAllOutputPort`, which tests
            // `CModuleBase_OutputPort` and does not sort.
            foreach (var item in m_listModule)
            {
                if (item is CModuleOutputPort)
                {
                    list.Add(item);
                }
            }
            list = list.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();


            return list;
        }

        /// <summary>
        /// 獲取模組畫布上所有輸入模組List
        /// <para>排序：左到右、上到下</para>
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_InputPort()
        {
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleInputPort)
                {
                    list.Add(item);
                }
            }
            // Same Left-then-Top order as the other sorted queries. `GetAllInputPort` returns its
            // ports in list order instead.
            list = list.OrderBy(o => o.Left).ThenBy(o => o.Top).ToList();
            //由 左到右&由上到下 排列
            return list;
        }



        /// <summary>
        /// 獲取模組畫布上所有已經連接的線段
        /// <para>1.要輸出給安全性產品的資料</para>
        /// <para>2.畫上</para>
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetModuleList_Line()
        {
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in this.m_listModule)
            {
                // Lines whose `m_bIfAllConnected` is false, such as ones with a dangling end, are
                // left out.
                if (item is CModuleLine && item.m_bIfAllConnected == true)
                {
                    //1.要輸出給安全性產品的資料  2.畫上 
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 更新模組本身的IndexCalculate (0.Sensor 1.F_1 2.F_2 3.Analog1 4.Analog2 ... F_ 代表FBs，一般功能塊)
        /// <para>Sensor 恆為0 </para>
        /// <para>Analog 與 FBs 順序在Sensor後遞增，並且排序FBs(由左到右&&由上到下) 最後 Analog(由左到右&&由上到下)</para>
        /// </summary>
        public void RefreshIndexCalculate()
        {
            //FBs 1 2 3  直接編號
            List<CModuleBase> arrayCModBase = GetModuleList_FBs();
            // Numbering starts at 1 in the order from `GetModuleList_FBs`. `cnt` is a byte, so in
            // the default unchecked context it wraps from 255 back to 0.
            byte cnt = 1;
            foreach (var item in arrayCModBase)
            {
                item.m_IndexCalculate = cnt;
                cnt++;
            }
            // Runs after numbering, so sensors and executors receive the port data current at this
            // point. The flag is then set for whoever watches for content changes.
            UpdateSensorORExecutorInfo();
            m_bFlagContentChanged = true;
        }

        public void UpdateSensorORExecutorInfo()
        {
            //依序檢查輸出，若得到輸入埠則修改輸出的Sensor或executor IndexCalculate 
            foreach (var item in this.m_listModule)
            {
                // Sensor data flows from an input port, through a line, into the sensor's first
                // input pin. When that chain resolves, the sensor copies the port's
                // `m_IndexCalculate` and port information. Each sensor must have at least one
                // input pin, or indexing `m_ListInput[0]` throws.
                if (item is CModuleBase_Sensor)
                {
                    CModuleBase_Sensor cSensor = item as CModuleBase_Sensor;
                    CModuleBase_Line cLine = cSensor.m_ListInput[0].GetModuleConnected() as CModuleBase_Line;
                    if (cLine != null)
                    {
                        CModuleBase_InputPort cInput = cLine.m_ListInput[0].GetModuleConnected() as CModuleBase_InputPort;
                        if (cInput != null && cSensor != null)
                        {
                            cSensor.m_IndexCalculate = cInput.m_IndexCalculate;
                            cSensor.m_cPortInformation.SetInformation(cInput.m_cPortInformation);
                        }
                    }
                }
                //依序檢查輸入，若得到輸出埠則修改輸入的Out 或 fb IndexCalculate 
                if (item is CModuleBase_OutputPort)
                {
                    // The opposite direction: an executor feeds a line, which feeds this output
                    // port's first input pin. When the chain resolves, the executor takes the
                    // port's `m_OutputPortNo` and port information.
                    CModuleBase_OutputPort cOutput = item as CModuleBase_OutputPort;
                    CModuleBase_Line cLine = cOutput.m_ListInput[0].GetModuleConnected() as CModuleBase_Line;
                    if (cLine != null)
                    {
                        CModuleBase_Executor cExecutor = cLine.m_ListInput[0].GetModuleConnected() as CModuleBase_Executor;
                        if (cExecutor != null && cExecutor != null)
                        {
                            cExecutor.m_OutputPortNo = cOutput.m_OutputPortNo;
                            cExecutor.m_cPortInformation.SetInformation(cOutput.m_cPortInformation);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 獲取模組畫布上的所有輸入埠
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetAllInputPort()
        {
            // Tests `CModuleBase_InputPort` and returns ports in list order.
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleBase_InputPort)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 獲取模組畫布上的所有輸出埠
        /// </summary>
        /// <returns></returns>
        public List<CModuleBase> GetAllOutputPort()
        {
            // Tests `CModuleBase_OutputPort` and returns ports in list order.
            List<CModuleBase> list = new List<CModuleBase>();
            foreach (var item in m_listModule)
            {
                if (item is CModuleBase_OutputPort)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// 依名稱獲取模組畫布上的输入或输出埠
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public CModuleBase GetPort(string channelName)
        {
            // Input ports are searched before output ports, and the first exact, case-sensitive
            // `m_DisplayName` match is returned. This is what `TranslateFromJsonRecord` uses to
            // reuse existing ports.
            foreach (var item in GetAllInputPort())
            {
                if (item.m_DisplayName == channelName)
                {
                    return item;
                }
            }
            foreach (var item in GetAllOutputPort())
            {
                if (item.m_DisplayName == channelName)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// 依索引獲取模組畫布上的输入埠
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CModuleBase GetInputPort(byte index)
        {
            // Returns the first input port whose `m_IndexCalculate` equals `index`, or null when
            // none does.
            foreach (var item in GetAllInputPort())
            {
                if (item.m_IndexCalculate == index)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 依埠號獲取模組畫布上的输出埠
        /// </summary>
        /// <param name="PortNo"></param>
        /// <returns></returns>
        public CModuleBase GetPort(byte PortNo)
        {
            // Overload on byte that searches output ports only, matching `m_OutputPortNo` rather
            // than the name.
            foreach (var item in GetAllOutputPort())
            {
                if (item.m_OutputPortNo == PortNo)
                {
                    return item;
                }
            }
            return null;
        }

        #region Json & UI

        /// <summary>
        /// 由Json檔翻譯到CModCollection模組集合中
        /// </summary>
        /// <param name="listJsonMod"></param>
        /// <returns></returns>
        public int TranslateFromJsonRecord(List<CJsonModuleObject> listJsonMod)
        {
            try
            {
                // `dict` maps the saved ID, record position plus one, to the live module, matching
                // how `TranslateToJsonRecord` numbers modules. IDs are unique, so `Add` cannot
                // collide.
                Dictionary<int, CModuleBase> dict = new Dictionary<int, CModuleBase>();
                //先產生各個module且紀錄其ID
                for (int i = 0; i < listJsonMod.Count; i++)
                {
                    // An unknown type name returns -1 at once, leaving modules created for earlier
                    // records on the canvas.
                    CModuleBase temp = CreateNewModuleByTypeName(listJsonMod[i].m_TypeName);
                    if (temp == null)
                        return -1;

                    //如果模組是端口則需要額外處理(20200116)
                    if (temp is CModuleBase_InputPort || temp is CModuleBase_OutputPort)
                    {
                        // The fresh port copy is discarded and the canvas port with the saved
                        // display name is reused. If no such port exists, `temp` becomes null, the
                        // next line throws, and the catch returns -1.
                        this.m_listModule.Remove(temp);
                        temp = GetPort(listJsonMod[i].m_DisplayName);
                    }

                    temp.m_ID = i + 1;
                    temp.SetPosition(listJsonMod[i].m_Left, listJsonMod[i].m_Top);
                    // The position is applied and stored as the last point, so the placement
                    // counts as the saved one. Parameters are then restored from the record's
                    // string array.
                    temp.SaveModuleLastPt();
                    temp.ParamTransFromStringArray(listJsonMod[i].m_listParam);
                    dict.Add(i + 1, temp);
                }

                //因為連接埠是在畫布開始就存在的，所以反向檢查參數，可以減少尋找動作 
                for (int i = listJsonMod.Count - 1; i >= 0; i--)
                {
                    // Pairs `m_listModule[i]` with record i. This assumes list position i holds
                    // the module made or reused for that record. It holds when the canvas had only
                    // its `InitPort` ports, in the same order as the file's leading records, since
                    // new modules are appended after them.
                    CModuleBase module = this.m_listModule[i];
                    CJsonModuleObject dataModule = listJsonMod[i];
                    //針對特定模組的輸入埠解回輸出訊號Connect設置(1 => 0, 0代表模組ID，1代表來源OutputPin index)

                    for (int subi = 0; subi < module.m_ListInput.Count; subi++)
                    {
                        CModuleBase res = null;
                        int idTargetMod = dataModule.m_ListSubInPort[subi].m_ID;
                        int indexOutPin = dataModule.m_ListSubInPort[subi].m_indexTgtOutPin;
                        // An unconnected input was saved as ID 0, which never appears in `dict`,
                        // so the pin is skipped.
                        bool b = dict.TryGetValue(idTargetMod, out res);
                        if (b)
                        {
                            // An out-of-range pin index throws, which makes the whole load return
                            // -1.
                            module.m_ListInput[subi].AddInput(res.m_ListOutput[indexOutPin]);
                        }
                    }
                    //針對特定輸出訊號回解Connect => 0 1 ，0代表目標模組ID，1代表目標InputPin index
                    for (int subi = 0; subi < dataModule.m_ListSubOutPort.Count; subi++)
                    {
                        for (int j = 0; j < dataModule.m_ListSubOutPort[subi].m_ListId.Count; j++)
                        {
                            CModuleBase res = null;
                            int idTargetMod = dataModule.m_ListSubOutPort[subi].m_ListId[j].m_ID;
                            int indexInPin = dataModule.m_ListSubOutPort[subi].m_ListId[j].m_indexTgtInPin;
                            bool b = dict.TryGetValue(idTargetMod, out res);
                            if (b)
                            {
                                // Both sides of every link are stored in the file, so each module
                                // restores its own pins and the peer restores the reverse side.
                                module.m_ListOutput[subi].AddOutput(res.m_ListInput[indexInPin]);
                            }
                        }
                    }
                }
                // Renumbers function blocks and copies port data into the rebuilt wiring.
                RefreshIndexCalculate();
            }
            catch (Exception)
            {
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// 由CModCollection模組集合翻譯到Json檔
        /// </summary>
        /// <param name="listJsonMod"></param>
        /// <returns></returns>
        public int TranslateToJsonRecord(ref List<CJsonModuleObject> listJsonMod)
        {
            try
            {
                // Refreshed first so the saved modules carry current indices and port information.
                RefreshIndexCalculate();
                //先獲得各個module的ID基礎值，紀錄於ID欄位與fileName欄位
                for (int i = 0; i < m_listModule.Count; i++)
                {
                    // All IDs must be assigned before any pin reference is written, because a pin
                    // may point to a module later in the list.
                    m_listModule[i].m_ID = (i + 1);
                }
                //再檢查module中的參數
                listJsonMod.Clear();
                for (int i = 0; i < m_listModule.Count; i++)
                {
                    CJsonModuleObject temp = new CJsonModuleObject();
                    temp.m_ID = m_listModule[i].m_ID;
                    temp.m_TypeName = m_listModule[i].m_TypeName;
                    temp.m_DisplayName = m_listModule[i].m_DisplayName;//避免valuechange，改用Text(20200116)
                    // Fills the record's position fields in place through `ref`.
                    m_listModule[i].GetPosition(ref temp.m_Left, ref temp.m_Top);
                    temp.m_listParam = m_listModule[i].ParamTransToStringArray();

                    //針對特定InputPin是否有接上OutPutPin 1 => 0   0改用mod_ID     1改用pin index
                    temp.m_ListSubInPort.Clear();
                    for (int subi = 0; subi < m_listModule[i].m_ListInput.Count; subi++)
                    {
                        CJsonModuleObject.CSubInPort cVal = new CJsonModuleObject.CSubInPort();
                        if (m_listModule[i].m_ListInput[subi].m_cPinConnected != null)
                        {
                            cVal.m_ID = m_listModule[i].m_ListInput[subi].m_cPinConnected.m_Parent.m_ID;
                            cVal.m_indexTgtOutPin = m_listModule[i].m_ListInput[subi].m_cPinConnected.m_index;
                        }
                        else//無連線的情況
                        {
                            // ID 0 marks "not connected"; real IDs start at 1, so
                            // `TranslateFromJsonRecord` skips these entries.
                            cVal.m_ID = 0;
                            cVal.m_indexTgtOutPin = 0;
                        }
                        temp.m_ListSubInPort.Add(cVal);
                    }

                    //針對OutPutPin 是否有接上 F_.InputPin => 0 1 ，0改用mod_ID    1改用pin index
                    temp.m_ListSubOutPort.Clear();
                    for (int subi = 0; subi < m_listModule[i].m_ListOutput.Count; subi++)
                    {
                        CJsonModuleObject.CSubOutPort cVal = new CJsonModuleObject.CSubOutPort();
                        cVal.m_ListId.Clear();
                        // An output pin may feed several inputs, so each connection is saved as a
                        // (module ID, input pin index) pair. An unconnected output keeps an empty
                        // list.
                        for (int subj = 0; subj < m_listModule[i].m_ListOutput[subi].m_ListPinConnected.Count; subj++)
                        {
                            CJsonModuleObject.CSubOutPort.CModWithIndex temp2 = new CJsonModuleObject.CSubOutPort.CModWithIndex();
                            temp2.m_indexTgtInPin = m_listModule[i].m_ListOutput[subi].m_ListPinConnected[subj].m_index;
                            temp2.m_ID = m_listModule[i].m_ListOutput[subi].m_ListPinConnected[subj].m_Parent.m_ID;
                            cVal.m_ListId.Add(temp2);
                        }
                        temp.m_ListSubOutPort.Add(cVal);
                    }

                    listJsonMod.Add(temp);
                }

            }
            catch (Exception)
            {
                return -1;
            }
            return 1;
        }
        #endregion Json
    }
}
