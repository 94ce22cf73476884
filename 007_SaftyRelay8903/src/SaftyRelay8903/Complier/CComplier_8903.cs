/*
 * Converts an edited module diagram into the fixed-size 8903 UART configuration frame and rebuilds
 * a diagram from such a frame. ComplieToUart fills three arrays: sensor slots keyed by input-port
 * index, function-block slots in list order, and executor slots keyed by output-port bit. Links
 * are stored as addresses: input-port indices for function-block inputs, and OR-ed executor port
 * bits for outputs. DeComplieFromUart reverses this in two passes. DeComplieModules first creates
 * executors, sensors and blocks and keys them by address in a dictionary. DoConnectModules then
 * uses that dictionary to draw the lines into block inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SaftyRelay8903.Database;
using SaftyRelay8903;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.Product;

namespace SaftyRelay8903.Complier
{
    public class CComplier_8903 : IComplier
    {
        /// <summary>
        /// Slot counts of the frame arrays: 10 sensor slots, 24 function-block slots and 4 executor
        /// slots; compilation drops modules beyond these counts.
        /// </summary>
        private const int NumMaxSeneor = 10;
        private const int NumMaxLogic = 24;
        private const int NumMaxExecutor = 4;

        public CComplier_8903()
        {
            
        }


        #region private function(Complier)


        /// <summary>
        /// Fills one function-block frame. Every field is reset first, so unconnected inputs,
        /// untimed blocks and blocks without executors all stay 0.
        /// </summary>
        private void Complier_TransformFromCModToFrameLogic(CModuleBase cMod, ref CCommData_Config_8903.CStructLogicFrame cStructLogicFrame)
        {
            cStructLogicFrame.m_Function_in1_add = 0;
            cStructLogicFrame.m_Function_in2_add = 0;
            cStructLogicFrame.m_Function_in3_add = 0;
            cStructLogicFrame.m_Function_in4_add = 0;
            cStructLogicFrame.m_PositionX = 0;
            cStructLogicFrame.m_PositionY = 0;
            cStructLogicFrame.m_Function_type = cMod.m_TypeCode;
            cStructLogicFrame.m_Function_out_add = 0;
            cStructLogicFrame.m_Time_par = 0;

            {
                // Each of up to four input pins is traced two hops upstream: first to the module
                // connected to pin i, then to whatever feeds that module's first input. The
                // m_IndexCalculate of that second module becomes the input address, and an
                // unconnected pin leaves address 0.
                int nInPortCount = cMod.m_ListInput.Count();
                
                if (nInPortCount > 0)
                {
                    CModuleBase cModuleBaseSensor1 = cMod.m_ListInput[0].GetModuleConnected();
                    if (cModuleBaseSensor1 != null)
                    {
                        CModuleBase cModuleInputPort1 = cModuleBaseSensor1.m_ListInput[0].GetModuleConnected();
                        cStructLogicFrame.m_Function_in1_add = cModuleInputPort1.m_IndexCalculate;
                    }
                }
                
                if(nInPortCount > 1)
                {
                    CModuleBase cModuleBaseSensor1 = cMod.m_ListInput[1].GetModuleConnected();
                    if (cModuleBaseSensor1 != null)
                    {
                        CModuleBase cModuleInputPort1 = cModuleBaseSensor1.m_ListInput[0].GetModuleConnected();
                        cStructLogicFrame.m_Function_in2_add = cModuleInputPort1.m_IndexCalculate;
                    }
                }
                
                if(nInPortCount > 2)
                {
                    CModuleBase cModuleBaseSensor1 = cMod.m_ListInput[2].GetModuleConnected();
                    if (cModuleBaseSensor1 != null)
                    {
                        CModuleBase cModuleInputPort1 = cModuleBaseSensor1.m_ListInput[0].GetModuleConnected();
                        cStructLogicFrame.m_Function_in3_add = cModuleInputPort1.m_IndexCalculate;
                    }
                }
                
                if(nInPortCount > 3)
                {
                    CModuleBase cModuleBaseSensor1 = cMod.m_ListInput[3].GetModuleConnected();
                    if (cModuleBaseSensor1 != null)
                    {
                        CModuleBase cModuleInputPort1 = cModuleBaseSensor1.m_ListInput[0].GetModuleConnected();
                        cStructLogicFrame.m_Function_in4_add = cModuleInputPort1.m_IndexCalculate;
                    }
                }
            }

            // Timed blocks store their first parameter as a ushort time value. A delay of 2.5
            // becomes 2.5 * 1000 = 2500.
            if ((cMod is CMod_DelayOFF || cMod is CMod_DelayON || cMod is CMod_FrequencyOutput || cMod is CMod_Heartbeat_Monitor)
                    && cMod.m_Param != null)
            {
                double nParam = Convert.ToDouble((cMod.m_Param as CModuleFunctionBlockControl.CParam_FB).m_ParameterValueLsit[0].ToString());
                ushort nSec = (ushort)(nParam * 1000);
                // For frequency output and heartbeat monitor, the parameter is inverted and halved
                // instead. A value of 5 gives (1 / 5 / 2) * 1000 = 100. DeComplieModules undoes
                // this formula.
                if(cMod is CMod_FrequencyOutput || cMod is CMod_Heartbeat_Monitor)
                    nSec = (ushort)((1/nParam/2)*1000);
                cStructLogicFrame.m_Time_par = nSec;
                
            }

            // The output address is a bit mask of every executor reached from this block's output;
            // see Complier_GetOutputPortAddr.
            cStructLogicFrame.m_Function_out_add = Complier_GetOutputPortAddr(cMod);
            cStructLogicFrame.m_PositionX = (ushort)cMod.Left;
            cStructLogicFrame.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Sensor frames record the type code, the executor bit mask reached from the sensor's
        /// output and the on-screen position. The input port is not stored here; the slot index
        /// carries it.
        /// </summary>
        private void Complier_TransformFromCModToFrameSensor(CModuleBase cMod, ref CCommData_Config_8903.CStructSensorFrame cStructSensorFrame)
        {
            cStructSensorFrame.m_Sensor_type = cMod.m_TypeCode;
            cStructSensorFrame.m_Sensor_add = Complier_GetOutputPortAddr(cMod);
            cStructSensorFrame.m_PositionX = (ushort)cMod.Left;
            cStructSensorFrame.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Executor frames hold only a position; the slot index chosen in ComplieToUart identifies
        /// the output port. On reload, a slot whose position is (0,0) is treated as empty.
        /// </summary>
        private void Complier_TransformFromCModToFrameExecutor(CModuleBase cMod, ref CCommData_Config_8903.CStructExecutorFrame cStructExecutorFrame)
        {
            cStructExecutorFrame.m_PositionX = (ushort)cMod.Left;
            cStructExecutorFrame.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Each pin fed by the first output belongs to a line module. The line's first output is
        /// followed to its first connected pin, and if that pin's owner is an executor, its port
        /// number is OR-ed in. Executors with port numbers 4 and 8 give 4 | 8 = 12. With no outputs
        /// or no executors the result is 0.
        /// </summary>
        private byte Complier_GetOutputPortAddr(CModuleBase cMod)
        {
            byte nOutputPortAddr = 0;
            if (cMod.m_ListOutput.Count > 0)
            {
                foreach (CModuleBase.CSubInPin cSubInPin in cMod.m_ListOutput[0].m_ListPinConnected)
                {
                    CModuleBase cMod_lineconnected = cSubInPin.m_Parent;
                    if (cMod_lineconnected != null)
                    {
                        CModuleBase cMod_connectedWithLine = cMod_lineconnected.m_ListOutput[0].m_ListPinConnected[0].m_Parent;
                        if (cMod_connectedWithLine is CModuleExecutor)
                        {
                            nOutputPortAddr |= cMod_connectedWithLine.m_OutputPortNo;
                        }
                    }
                }
            }
            return nOutputPortAddr;
        }
        #endregion



        #region private function(DeComplier)
        /// <summary>
        /// Reverses Complier_GetOutputPortAddr. For each executor whose port bit is set in
        /// cOutputAdd, a new line runs from cMod's first output to the executor's first input. A
        /// mask of 12 connects executors with port numbers 4 and 8. Executors must already be in
        /// the collection, which is why DeComplieModules creates them first.
        /// </summary>
        private void DeComplier_ConnectToExecutor(CModuleBase cMod, byte cOutputAdd, CModCollection cModuleCollection)
        {
            List<CModuleBase> lsExecutor = cModuleCollection.GetModuleList_Executor();
            if (lsExecutor.Count() == 0)
                return;
            for (int j = 0; j < lsExecutor.Count(); j++)
            {
                if ((cOutputAdd & lsExecutor[j].m_OutputPortNo) != 0)
                {
                    CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                    CModuleBase.CSubInPin cSubPin_Executor = lsExecutor[j].m_ListInput[0];
                    CModuleBase.CSubOutPin cSubPin_FB = cMod.m_ListOutput[0];
                    cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_FB, cSubPin_Executor);
                }
            }
        }

        #endregion

        #region public function
        /// <summary>
        /// Returns null when the product's config object is not the 8903 type. Otherwise it returns
        /// that object with basic info and all three frame arrays filled from the collection.
        /// </summary>
        public ICommData_Config ComplieToUart(CModCollection cModuleCollection, CProductBase m_cProduct)
        {
            CCommData_Config_8903 cDataUartConfig = m_cProduct.New_ICommConfigData() as CCommData_Config_8903;
            if (cDataUartConfig == null)
                return null;
            cDataUartConfig.m_CStructBasicInfo.m_Type = (byte)m_cProduct.m_ModelCode;
            cDataUartConfig.m_CStructBasicInfo.m_ConfigId = m_cProduct.m_ConfigID;
            cDataUartConfig.m_CStructBasicInfo.m_Password = m_cProduct.m_CommPassword;
            cDataUartConfig.m_CStructBasicInfo.m_MbSlaveAddr = m_cProduct.m_MbSlaveAddr;

            cDataUartConfig.ClearData();

            {
                #region Sensor
                // Sensors go into the slot at their m_IndexCalculate minus 101, so index 101 lands
                // in slot 0. The counter only limits how many sensors are written; it does not
                // choose the slot.
                List<CModuleBase> lsSensor = cModuleCollection.GetModuleList_Sensor();

                int nSensorCount = 0;
                for (int i = 0; i < lsSensor.Count(); i++)
                {
                    if (nSensorCount < NumMaxSeneor)
                    {
                        Complier_TransformFromCModToFrameSensor(lsSensor[i],
                            ref (cDataUartConfig).m_CStructArrayFBFrame.m_arraySensor[lsSensor[i].m_IndexCalculate - 101]);
                        nSensorCount++;
                    }
                }
                #endregion

                #region function block

                // Function blocks take consecutive slots in list order. DoConnectModules relies on
                // this, since it rebuilds them with dictionary key slot + 1. The counter variable
                // is reused from the sensor loop.
                List<CModuleBase> lsFunctionBlock = cModuleCollection.GetModuleList_FBs();

                nSensorCount = 0;
                for (int i = 0; i < lsFunctionBlock.Count(); i++)
                {
                    if (nSensorCount < NumMaxLogic)
                    {
                        Complier_TransformFromCModToFrameLogic(lsFunctionBlock[i],
                            ref (cDataUartConfig).m_CStructArrayFBFrame.m_arrayLogic[nSensorCount]);
                        nSensorCount++;
                    }
                }
                #endregion

                #region Executor
                List<CModuleBase> lsExecutor = cModuleCollection.GetModuleList_Executor();
                nSensorCount = 0;
                for (int i = 0; i < lsExecutor.Count(); i++)
                {
                    if (nSensorCount < NumMaxExecutor)
                    {
                        // The slot is log2 of the port number shifted right by two. Port 4 gives 1
                        // and slot 0; 8 gives slot 1; 16 gives slot 2; 32 gives slot 3.
                        int n = (int)Math.Log(lsExecutor[i].m_OutputPortNo >> 2, 2);
                        Complier_TransformFromCModToFrameExecutor(lsExecutor[i], 
                            ref (cDataUartConfig).m_CStructArrayFBFrame.m_arrayExecutor[n]);
                        nSensorCount++;
                    }
                }
                #endregion
            }

            return cDataUartConfig;
        }

        
        /// <summary>
        /// Rebuilds the diagram from a frame. It returns -1 on a wrong config type, when all three
        /// array lengths differ from the slot counts, or when creating or linking a module fails,
        /// and 1 on success. Modules created before a failure stay in the collection.
        /// </summary>
        public int DeComplieFromUart(ICommData_Config cData, ref CModCollection cModuleCollection)
        {
            CCommData_Config_8903 cDataUartConfig = cData as CCommData_Config_8903;
            if (cDataUartConfig == null) return -1;

            if (cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic.Count() != NumMaxLogic &&
                cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor.Count() != NumMaxSeneor &&
                cDataUartConfig.m_CStructArrayFBFrame.m_arrayExecutor.Count() != NumMaxExecutor)
                return -1;

            // Module creation must finish before any linking, because links are resolved through
            // this address-to-module dictionary.
            Dictionary<byte, CModuleBase> dictObjModByIndexCal = DeComplieModules(ref cModuleCollection, cDataUartConfig);

            if (dictObjModByIndexCal == null)
                return -1;

            if (!DoConnectModules(dictObjModByIndexCal, ref cModuleCollection, cDataUartConfig))
                return -1;

            cModuleCollection.CheckNumOfFBs();

            return 1;
        }

        /// <summary>
        /// Links each non-empty function-block slot to the modules named by its four input
        /// addresses, then to its executors, and sets its position. It returns false as soon as an
        /// input address has no entry in the dictionary.
        /// </summary>
        private bool DoConnectModules(Dictionary<byte, CModuleBase> dictObjModByIndexCal, 
            ref CModCollection cModuleCollection, CCommData_Config_8903 cDataUartConfig)
        {
            {
                #region function block

                CModuleBase cModuleBase = null;

                // Blocks were stored under key slot + 1. nFBModuleIndex rises on every iteration,
                // empty or not, so it stays equal to iLogic + 1.
                int nFBModuleIndex = 1;
                for (int iLogic = 0; iLogic < NumMaxLogic; iLogic++)
                {
                    if (!dictObjModByIndexCal.TryGetValue((byte)nFBModuleIndex, out cModuleBase))
                    {
                        nFBModuleIndex++;
                        continue;
                    }
                    byte cSensorIndex = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_in1_add;
                    CModuleBase cMod_Sensor = null;
                    // An address of 0 means the pin is unconnected. Any other value must be a key
                    // from DeComplieModules: a sensor's input-port index, a block's slot + 1, or
                    // 200 + executor slot. The source module's first output is wired to block
                    // input pin 0; the next three checks do the same for pins 1 to 3.
                    if (cSensorIndex > 0)
                    {
                        if (!dictObjModByIndexCal.TryGetValue(cSensorIndex, out cMod_Sensor))
                            return false;
                        CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                        CModuleBase.CSubInPin cSubPin_FB = (cModuleBase).m_ListInput[0];
                        CModuleBase.CSubOutPin cSubPin_Sensor = cMod_Sensor.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_Sensor, cSubPin_FB);
                        cMod_Sensor = null;
                    }

                    cSensorIndex = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_in2_add;
                    if (cSensorIndex > 0)
                    {
                        if (!dictObjModByIndexCal.TryGetValue(cSensorIndex, out cMod_Sensor))
                            return false;
                        CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                        CModuleBase.CSubInPin cSubPin_FB = (cModuleBase).m_ListInput[1];
                        CModuleBase.CSubOutPin cSubPin_Sensor = cMod_Sensor.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_Sensor, cSubPin_FB);
                        cMod_Sensor = null;
                    }

                    cSensorIndex = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_in3_add;
                    if (cSensorIndex != 0)
                    {
                        if (!dictObjModByIndexCal.TryGetValue(cSensorIndex, out cMod_Sensor))
                            return false;
                        CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                        CModuleBase.CSubInPin cSubPin_FB = (cModuleBase).m_ListInput[2];
                        CModuleBase.CSubOutPin cSubPin_Sensor = cMod_Sensor.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_Sensor, cSubPin_FB);
                        cMod_Sensor = null;
                    }

                    cSensorIndex = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_in4_add;
                    if (cSensorIndex != 0)
                    {
                        if (!dictObjModByIndexCal.TryGetValue(cSensorIndex, out cMod_Sensor))
                            return false;
                        CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                        CModuleBase.CSubInPin cSubPin_FB = (cModuleBase).m_ListInput[3];
                        CModuleBase.CSubOutPin cSubPin_Sensor = cMod_Sensor.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_Sensor, cSubPin_FB);
                        cMod_Sensor = null;
                    }

                    // This bit mask selects which executors the block's output drives.
                    byte cOutputAdd = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_out_add;

                    DeComplier_ConnectToExecutor(cModuleBase, cOutputAdd, cModuleCollection);

                    // Block positions are set here, not when the blocks are created in
                    // DeComplieModules.
                    cModuleBase.SetPosition(cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_PositionX,
                        cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_PositionY);
                    nFBModuleIndex++;
                }

                #endregion
            }
            return true;
        }

        /// <summary>
        /// Creates all modules described by the frame and returns them keyed by the addresses used
        /// inside the frame. It returns null if any module cannot be created. Executors come first
        /// so that sensors, and later blocks, can connect to them.
        /// </summary>
        private Dictionary<byte, CModuleBase> DeComplieModules(ref CModCollection cModuleCollection, 
            CCommData_Config_8903 cDataUartConfig)
        {
            Dictionary<byte, CModuleBase> dictObjModByIndexCal = new Dictionary<byte, CModuleBase>();

            // Pre-existing input and output ports are paired with sensor and executor slots by
            // their list position: slot i uses the i-th port.
            List<CModuleBase> lsInputPort = cModuleCollection.GetAllInputPort();
            List<CModuleBase> lsOutputPort = cModuleCollection.GetAllOutputPort();
            
            #region Executor module

            for (int iExec = 0; iExec < cDataUartConfig.m_CStructArrayFBFrame.m_arrayExecutor.Count(); iExec++)
            {
                UInt16 nPositionX = cDataUartConfig.m_CStructArrayFBFrame.m_arrayExecutor[iExec].m_PositionX;
                UInt16 nPositionY = cDataUartConfig.m_CStructArrayFBFrame.m_arrayExecutor[iExec].m_PositionY;
                // Executor frames carry no type. A slot at position (0,0) is treated as empty, and
                // any other slot becomes a semiconductor executor.
                if(nPositionX == 0 && nPositionY == 0) continue;

                CModuleBase cMod = cModuleCollection.CreateNewModuleByClassName("CMod_ExecutorSemiconductor");
                if (cMod == null)
                    return null;
                CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                // The executor's output is wired into the output port for this slot. It also takes
                // that port's number, which later drives the bit-mask matching in
                // DeComplier_ConnectToExecutor.
                CModuleBase.CSubInPin cSubPin_OutputPort = lsOutputPort[iExec].m_ListInput[0];
                CModuleBase.CSubOutPin cSubPin_Executor = cMod.m_ListOutput[0];
                cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_Executor, cSubPin_OutputPort);
                cMod.m_OutputPortNo = lsOutputPort[iExec].m_OutputPortNo;
                (cMod as CModuleBase_Executor).m_cPortInformation.SetInformation(((CModuleOutputPort)lsOutputPort[iExec]).m_cPortInformation);

                cMod.SetPosition(nPositionX, nPositionY);
                // Executors are keyed 200 + slot, so slot 2 is key 202.
                dictObjModByIndexCal.Add((Byte)(200 + iExec), cMod);

                cMod.IsSelected = false; cMod.NetImageVisibility = Visibility.Visible;
                
            }
            #endregion

            #region Sensor model

            // A sensor slot with type code 0 is empty and skipped.
            for (int iSensor = 0; iSensor < cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor.Count(); iSensor++)
            {
                if (cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor[iSensor].m_Sensor_type == 0)
                    continue;

                CModuleBase cMod = cModuleCollection.CreateNewModuleByTypeCode
                    (cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor[iSensor].m_Sensor_type);
                if (cMod == null)
                    return null;
                CModuleBase cMod_line = cModuleCollection.CreateNewModuleByClassName(typeof(CMod_Line).Name);
                CModuleBase.CSubInPin cSubPin_Sensor = cMod.m_ListInput[0];
                // The i-th input port feeds the new sensor. The sensor takes that port's
                // m_IndexCalculate as its own dictionary key, which is the address that block
                // input fields refer to.
                CModuleBase.CSubOutPin cSubPin_InputPort = lsInputPort[iSensor].m_ListOutput[0];
                cModuleCollection.CreateNewRelationship(cMod_line, cSubPin_InputPort, cSubPin_Sensor);
                cMod.m_IndexCalculate = lsInputPort[iSensor].m_IndexCalculate;
                (cMod as CModuleBase_Sensor).m_cPortInformation.SetInformation((lsInputPort[iSensor] as CModuleBase_InputPort).m_cPortInformation);

                dictObjModByIndexCal.Add(cMod.m_IndexCalculate, cMod);

                // Executors already exist at this point, so the sensor's stored bit mask can be
                // resolved to lines right away.
                DeComplier_ConnectToExecutor(cMod, cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor[iSensor].m_Sensor_add, cModuleCollection);

                cMod.SetPosition(cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor[iSensor].m_PositionX,
                    cDataUartConfig.m_CStructArrayFBFrame.m_arraySensor[iSensor].m_PositionY);

                cMod.IsSelected = false; cMod.NetImageVisibility = Visibility.Visible;
            }
            #endregion

            #region function block

            {
                // nFBModuleIndex counts only non-empty slots, while the dictionary key uses the
                // raw slot number. With an empty slot 0, the block in slot 1 gets m_IndexCalculate
                // 1 but key 2.
                byte nFBModuleIndex = 1;
                for (int iLogic = 0; iLogic < cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic.Count(); iLogic++)
                {
                    byte cLogicType = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Function_type;

                    if (cLogicType == 0)
                        continue;

                    CModuleBase cMod = cModuleCollection.CreateNewModuleByTypeCode(cLogicType);

                    if (cMod == null)
                        return null;

                    // Every block receives a single parameter string built from the stored time
                    // value, including blocks that were compiled with time value 0.
                    List<string> lsParams = new List<string>();
                    {
                        double nTime = cDataUartConfig.m_CStructArrayFBFrame.m_arrayLogic[iLogic].m_Time_par;

                        // Inverts the compile formula. A stored 100 becomes 1 / ((100 * 2) / 1000)
                        // * 1000 = 5000, which is 5.0 after the division below. A stored 0 here
                        // divides by zero in double arithmetic.
                        if (cMod is CMod_FrequencyOutput || cMod is CMod_Heartbeat_Monitor)
                            nTime = 1 / ((nTime * 2 )/ 1000) * 1000;

                        // Delay values go back to one decimal place: 2500 becomes "2.5".
                        lsParams.Add((nTime/1000).ToString("f1"));
                        cMod.ParamTransFromStringArray(lsParams);
                    }

                    cMod.m_IndexCalculate = nFBModuleIndex;
                    dictObjModByIndexCal.Add((byte)(iLogic + 1), cMod);

                    nFBModuleIndex++;
                }

            }
            #endregion
            return dictObjModByIndexCal;
        }

        /// <summary>
        /// Copies the device's basic info and firmware version from a frame into the product. It
        /// returns -1 if the config type is wrong or its model type differs from the product's
        /// model code, and 1 otherwise.
        /// </summary>
        public int DeComplieFromUart(ICommData_Config cData,CProductBase m_cProduct)
        {
            CCommData_Config_8903 cDataUartConfig = cData as CCommData_Config_8903;
            if (cDataUartConfig == null) return -1;

            if (m_cProduct.m_ModelCode != cDataUartConfig.m_CStructBasicInfo.m_Type)
            {
                return -1;
            }

            m_cProduct.m_ConfigID = cDataUartConfig.m_CStructBasicInfo.m_ConfigId;
            m_cProduct.m_FirmwareVer = cDataUartConfig.m_CStructFirmwareVer.m_FirmwareVer;
            m_cProduct.m_CommPassword = cDataUartConfig.m_CStructBasicInfo.m_Password;
            m_cProduct.m_MbSlaveAddr = cDataUartConfig.m_CStructBasicInfo.m_MbSlaveAddr;

            return 1;
        }
        #endregion
    }
}
